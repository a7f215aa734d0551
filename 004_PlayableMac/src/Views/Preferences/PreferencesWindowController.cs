using System;

using AppKit;

using Foundation;

namespace Playable.Mac.Views.Preferences
{
    /// <summary>
    /// The preferences window. Each tab's pane is the storyboard scene "Preferences" + tab +
    /// "ViewController"; selecting a tab swaps it into the window with ReplaceViewSegue.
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
                var pane = NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("Preferences" + value + "ViewController");
                new ReplaceViewSegue(value.ToString(), this, pane).Perform();
            }
        }
    }
}
