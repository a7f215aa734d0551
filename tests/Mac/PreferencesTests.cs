using System;
using System.IO;
using System.Linq;
using AppKit;
using Playable.Application.Files;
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

        /// <summary>
        /// A settings file left empty, as an interrupted write leaves it, is read at start as the
        /// default settings, through the program's settings provider made as its container makes it.
        /// </summary>
        [Fact]
        public void An_empty_settings_file_is_read_at_start_as_the_default_settings()
        {
            var folders = Program.Resolve<IFolderPathProvider>();
            var settingsPath = Path.Combine(Directory.CreateDirectory(folders.ApplicationSupportAppFolder).FullName, ApplicationSettings.UserSettingsFileName);
            var saved = File.Exists(settingsPath) ? File.ReadAllText(settingsPath) : null;
            File.WriteAllText(settingsPath, "");
            try
            {
                var providerType = typeof(IUserSettingsProvider).Assembly.GetType("Playable.Application.Settings.UserSettingsProvider");
                var provider = (IUserSettingsProvider)Activator.CreateInstance(providerType, Program.Resolve<IFileService>(), folders);

                Assert.Equal(0, provider.Settings.Latency);
                Assert.True(provider.Settings.AutomaticallySaveChanges);
            }
            finally
            {
                if (saved == null) File.Delete(settingsPath);
                else File.WriteAllText(settingsPath, saved);
            }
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
