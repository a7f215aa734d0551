/*
 * Opens a saved project through File ▸ Open… with the path and a Don't Save answer queued, then
 * replaces it with a new WAV. The project must head Open Recent, and choosing it there must reopen
 * it with its one track.
 */
using System;
using System.IO;
using AppKit;
using Playable.Application;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.Mac
{
    /// <summary>File ▸ Open Recent, as the program feeds it and a person chooses from it.</summary>
    public class OpenRecentTests
    {
        private readonly IApplicationViewModel _app = Program.App;

        [Fact]
        public void An_opened_project_is_listed_in_Open_Recent_and_choosing_it_opens_it()
        {
            var wavPath = WriteWav(1);
            var projectPath = WriteProject(wavPath);
            OpenWav(1);
            HeadlessAnswers.Enqueue(projectPath);
            HeadlessAnswers.Enqueue("Don't Save");
            Choose("File", "Open…");
            // Replacing the project means choosing it from Open Recent has to switch back; its own
            // Don't Save answer is queued for that switch.
            OpenWav(1);
            HeadlessAnswers.Enqueue("Don't Save");

            // The most recent entry is at index 0 of the submenu.
            Program.OnMain(() => Assert.Equal(Path.GetFileName(projectPath), NSApplication.SharedApplication.MainMenu.ItemWithTitle("File").Submenu.ItemWithTitle("Open Recent").Submenu.Items[0].Title));
            Choose("File", "Open Recent", Path.GetFileName(projectPath));

            Assert.Equal(projectPath, _app.ProjectViewModel.Project.FilePath);
            // The reopened project holds exactly one track, pointing at the WAV written for it.
            Assert.Equal(wavPath, Assert.Single(_app.ProjectViewModel.Project.Tracks).AbsolutePath);
        }
    }
}
