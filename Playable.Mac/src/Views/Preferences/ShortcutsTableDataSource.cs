/*
 * Holds the shortcuts table's rows as a list of read-only items. The row count reported to the
 * table is simply the list's length, so items added to the list count from the next time the table
 * asks.
 */
using System;
using System.Collections.Generic;

using AppKit;

namespace Playable.Mac.Views.Preferences
{
    public class ShortcutsTableDataSource : NSTableViewDataSource 
    {
        public override nint GetRowCount(NSTableView tableView)
        {
            return ShortcutsItems.Count;
        }

        /// <summary>
        /// Created once per data source, and callers add items to it directly.
        /// </summary>
        public List<ShortcutsItem> ShortcutsItems { get; } = new List<ShortcutsItem>();
    }

    public class ShortcutsItem
    {
        public ShortcutsItem(string name, string description, string shortcuts)
        {
            Name = name;
            Description = description;
            Shortcuts = shortcuts;
        }

        public string Name { get; }
        public string Description { get; }
        public string Shortcuts { get; }
    }
}
