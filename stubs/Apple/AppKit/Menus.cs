// Stands in for AppKit's menus, toolbars and toolbar items: they keep their items and state (a
// window's toolbar, the items its storyboard shows). A menu item is used with
// PerformActionForItemAt (validation, then Activated or its action); a context menu waits for a
// person, so PopUpContextMenu takes the title of the item to choose from HeadlessAnswers (none:
// the menu is dismissed).
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public partial class NSMenu : NSObject
    {
        readonly List<NSMenuItem> _items = new List<NSMenuItem>();
        public NSMenu() { }
        public NSMenu(string title) { Title = title; }
        public string Title { get; set; } = "";
        public bool AllowsContextMenuPlugIns { get; set; } = true;
        public NSMenuItem[] Items => _items.ToArray();
        public nint Count => _items.Count;
        public NSMenuItem ItemWithTitle(string title) => _items.FirstOrDefault(i => i.Title == title);
        public void AddItem(NSMenuItem newItem) { newItem.Menu?.RemoveItem(newItem); _items.Add(newItem); newItem.Menu = this; }
        public void RemoveItem(NSMenuItem item) { if (_items.Remove(item)) item.Menu = null; }
        public void RemoveAllItems() { foreach (var item in Items) RemoveItem(item); }

        /// <summary>Chooses the item as a person would: nothing happens unless it is enabled and validates.</summary>
        public void PerformActionForItemAt(nint index) => _items[(int)index].Perform();

        public static void PopUpContextMenu(NSMenu menu, NSEvent theEvent, NSView view)
        {
            if (!HeadlessAnswers.TryTake($"context menu [{string.Join(", ", menu._items.Select(i => i.Title))}]", out var answer)) return;
            var item = menu.ItemWithTitle(answer as string) ?? throw new ArgumentException($"The menu has no item \"{answer}\".");
            item.Perform();
        }
    }

    public partial class NSMenuItem : NSObject
    {
        public NSMenuItem() { }
        public NSMenuItem(string title) { Title = title; }
        public NSMenuItem(string title, EventHandler handler) { Title = title; Activated += handler; }
        public NSMenuItem(string title, Selector selectorAction, string charCode) { Title = title; Action = selectorAction; KeyEquivalent = charCode; }
        public static NSMenuItem SeparatorItem => new NSMenuItem { IsSeparatorItem = true, Enabled = false };
        public bool IsSeparatorItem { get; internal set; }
        public string Title { get; set; } = "";
        public NSMenu Menu { get; internal set; }
        public NSMenu Submenu { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Hidden { get; set; }
        public NSCellStateValue State { get; set; }
        public string KeyEquivalent { get; set; } = "";
        public NSEventModifierMask KeyEquivalentModifierMask { get; set; } = NSEventModifierMask.CommandKeyMask;
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public nint Tag { get; set; }
        public event EventHandler Activated;
        public Func<NSMenuItem, bool> ValidateMenuItem { get; set; }

        internal void Perform()
        {
            if (!Enabled || IsSeparatorItem || (ValidateMenuItem != null && !ValidateMenuItem(this))) return;
            if (Activated != null) Activated(this, EventArgs.Empty);
            else if (Action != null) NSApplication.SharedApplication.SendAction(Action, Target, this);
        }
    }

    public partial class NSToolbar : NSObject
    {
        public NSToolbarItem[] Items { get; internal set; } = new NSToolbarItem[0];
    }

    public partial class NSToolbarItem : NSObject
    {
        public NSToolbarItem() { }
        public NSToolbarItem(IntPtr handle) : base(handle) { }
        public NSToolbarItem(NSObjectFlag t) : base(t) { }
        public NSToolbarItem(string itemIdentifier) { Identifier = itemIdentifier; }
        public string Identifier { get; internal set; }
        public string Label { get; set; }
        public NSImage Image { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public virtual void Validate() { }

        /// <summary>A click on the item: sends its action (to its target or along the responder chain) when enabled.</summary>
        public bool PerformClick() => Enabled && Action != null && NSApplication.SharedApplication.SendAction(Action, Target, this);
    }
}
