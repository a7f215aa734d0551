using System;
using System.IO;
using System.Linq;
using AppKit;
using Playable.Application.Settings;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.Mac
{
    /// <summary>
    /// The Preferences window, opened from its menu item (and the About window, opened from its own).
    /// </summary>
    public class PreferencesTests
    {
        [Fact]
        public void Unticking_automatic_saving_in_the_general_pane_saves_it_in_the_settings()
        {
            var settingsPath = Path.Combine(Program.Resolve<IFolderPathProvider>().ApplicationSupportAppFolder, ApplicationSettings.UserSettingsFileName);
            string settings = null;

            Program.OnMain(() =>
            {
                Choose("Playable", "Preferences…");
                var window = NSApplication.SharedApplication.KeyWindow;
                // The window may show the pane it showed last, as the shortcuts list leaves it.
                window.Toolbar.Items.Single(item => item.Label == "General").PerformClick();
                var checkbox = Find<NSButton>(window.ContentView, button => button.Title == "Save changes automatically");
                checkbox.PerformClick(null);
                settings = File.ReadAllText(settingsPath);
                // The person ticks it again and closes the window.
                checkbox.PerformClick(null);
                window.PerformClose(null);
            });

            Assert.Contains("\"AutomaticallySaveChanges\": false", settings);
        }

        [Fact]
        public void Preferences_and_About_show_while_no_window_is_main()
        {
            foreach (var title in new[] { "Preferences…", "About Playable" })
            {
                NSWindow shown = null;
                Program.OnMain(() =>
                {
                    // The person has put the main window away (as when minimized), so no window is main.
                    var main = NSApplication.SharedApplication.MainWindow;
                    main.OrderOut(null);
                    try
                    {
                        Choose("Playable", title);
                        shown = NSApplication.SharedApplication.KeyWindow;
                    }
                    finally
                    {
                        main.MakeKeyAndOrderFront(null);
                        shown?.PerformClose(null);
                    }
                });
                Assert.True(shown != null, title);
            }
        }
    }
}
