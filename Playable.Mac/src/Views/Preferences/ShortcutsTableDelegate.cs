/*
 * Builds the text cell for each row and column of the shortcuts table from the data source's list
 * of items. The column identifier picks which property of the row's item is shown. Cells are
 * reused through MakeView when the table has one with that identifier; otherwise a plain
 * non-editable label is built.
 */
using System;

using AppKit;

namespace Playable.Mac.Views.Preferences
{
    /// <summary>
    /// Gives the shortcuts table its cells: the text of the row's item for the column, chosen by
    /// column identifier (Name, Description or Shortcuts).
    /// </summary>
    public class ShortcutsTableDelegate : NSTableViewDelegate
    {
        private readonly ShortcutsTableDataSource _dataSource;

        public ShortcutsTableDelegate(ShortcutsTableDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var identifier = tableColumn.Identifier;
            // The row indexes the data source's list directly, so the table's row count must match
            // that list.
            var shortcutsItem = _dataSource.ShortcutsItems[(int) row];

            string text;
            switch (identifier)
            {
                case "Name":
                    text = shortcutsItem.Name;
                    break;

                case "Description":
                    text = shortcutsItem.Description;
                    break;

                case "Shortcuts":
                    text = shortcutsItem.Shortcuts;
                    break;

                default:
                    // A column with any other identifier throws, so a new column in the storyboard
                    // needs its own case here.
                    throw new Exception("Unknown identifier " + identifier);
            }

            var cell = (NSTextField) tableView.MakeView(identifier, this);
            if (cell == null)
            {
                // The new label keeps the column identifier, so the table can hand it back to
                // MakeView for later rows of that column.
                cell = new NSTextField
                {
                    Identifier = identifier,
                    BackgroundColor = NSColor.Clear,
                    Bordered = false,
                    Selectable = false,
                    Editable = false,
                };
            }

            // Set on every call, because a reused cell still holds the text of an earlier row.
            cell.StringValue = text;
            return cell;
        }
    }
}
