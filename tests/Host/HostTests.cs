/*
 * Starts the program through ProgramHost with two WAV files. It then checks on the main queue that
 * the delegate, the key main window and the menus match the commands and their key equivalents,
 * and waits for both files to become loaded tracks. The second test queues the dialog answers
 * before choosing the menu item and waits until the queue is empty and the email is cleared.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Playable.Application;
using Playable.Common.DependencyInjection;
using Playable.Mac;
using Playable.Mac.Events;
using Xunit;

namespace Playable.Tests.Host
{
    /// <summary>The program started as `dotnet run` starts it, through the stand-in host.</summary>
    public class HostTests
    {
        /// <summary>
        /// Resolved on each use from the process-wide container that the running program fills.
        /// </summary>
        private static IApplicationViewModel ApplicationViewModel => DependencyContainer.Instance.Resolve<IApplicationViewModel>();

        private static NSMenu Submenu(string title) => NSApplication.SharedApplication.MainMenu.ItemWithTitle(title).Submenu;

        [Fact]
        public void The_program_starts_to_ready_with_its_menus_main_window_and_the_files_it_was_given()
        {
            var files = new[] { TestInput.WriteWav(1), TestInput.WriteWav(1) };

            ProgramHost.Start(files);

            var app = NSApplication.SharedApplication;
            Assert.IsType<AppDelegate>(app.Delegate);
            // The window and menu checks run on the main queue, where AppKit objects are read.
            MainQueue.Invoke(() =>
            {
                Assert.IsType<Window>(app.MainWindow);
                Assert.True(app.MainWindow.IsKeyWindow);
                Assert.True(ApplicationViewModel.MainWindowIsKeyCondition.IsSatisfied);
                var commands = ApplicationViewModel.AllCommands;
                // Separator items are skipped; the three menus together must hold 18 command
                // items.
                var commandItems = new[] { "Track", "Transport", "View" }.SelectMany(title => Submenu(title).Items).Where(item => !item.IsSeparatorItem).ToList();
                Assert.Equal(18, commandItems.Count);
                foreach (var item in commandItems)
                {
                    // Single requires each item's title to match exactly one command title.
                    var command = commands.Single(c => c.Title == item.Title);
                    var gesture = command.KeyGestures.FirstOrDefault();
                    // A command with no gesture yields the default KeyGesture from FirstOrDefault,
                    // and its item must then have an empty key equivalent.
                    Assert.Equal(gesture.Equals(default(Playable.Application.Input.KeyGesture)) ? "" : KeyGestureExtensions.GetKeyEquivalent(gesture), item.KeyEquivalent);
                }
                Assert.Contains(Submenu("File").Items, item => item.Title == ApplicationViewModel.RecordSessionCommand.Title);
            });
            // Each written path must show up as the AbsolutePath of some track before the second
            // file is awaited as loaded.
            TestInput.WaitUntil(() => files.All(file => ApplicationViewModel.ProjectViewModel.Project.Tracks.Any(track => track.AbsolutePath == file)), "the files are in the project", 10000);
            TestInput.WaitUntilLoaded(files[1], 10000);
        }

        [Fact]
        public void Queued_answers_reach_the_trial_and_licence_details_dialogs_view_models()
        {
            // When the program already runs, Start with no files only waits for launch.
            ProgramHost.Start();
            var licenseDetails = ApplicationViewModel.LicenseDetailsViewModel;
            // The email is set first; the wait below relies on the Cancel answer leaving it empty.
            licenseDetails.Email = "typed@example.com";
            // The trial reminder's "Enter Licence…", then the licence details dialog's Cancel.
            HeadlessAnswers.Enqueue("enterLicense:");
            HeadlessAnswers.Enqueue("cancelAction:");

            TestInput.Choose("Playable", "Licence Details…");

            // An empty queue shows that both dialogs took their answers.
            TestInput.WaitUntil(() => HeadlessAnswers.Count == 0 && string.IsNullOrEmpty(licenseDetails.Email), "the dialogs are answered", 10000);
        }
    }
}
