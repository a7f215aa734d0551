using System;

using AppKit;

using Foundation;

namespace Playable.Mac.Views.Preferences
{
    /// <summary>
    /// The preferences window. Selecting a tab performs the storyboard segue named after the tab,
    /// a ReplaceViewSegue that swaps that tab's pane into the window.
    /// </summary>
    [Register("PreferencesWindowController")]
    public class PreferencesWindowController
        : NSWindowController
    {
        private PreferencesWindowTab _selectedTab;

        public PreferencesWindowController(IntPtr handle) : base(handle)
        {
        }

        public PreferencesWindowTab SelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                _selectedTab = value;
                PerformSegue(value.ToString(), this);
            }
        }

        /// <summary>
        /// The toolbar's items are named after the tabs, so a click selects the item's tab.
        /// </summary>
        [Export("selectTab:")]
        private void SelectTab(NSToolbarItem sender)
        {
            SelectedTab = Enum.Parse<PreferencesWindowTab>(sender.Identifier);
        }
    }
}
