using System;
using System.IO;
using System.Linq;
using AppKit;
using Newtonsoft.Json;
using Playable.Application;
using Playable.Domain;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.Mac
{
    /// <summary>File ▸ Open Recent, as the program feeds it and a person chooses from it.</summary>
    public class OpenRecentTests
    {
        private readonly IApplicationViewModel _app = Program.App;

        private static NSMenu FileMenu => NSApplication.SharedApplication.MainMenu.ItemWithTitle("File").Submenu;

        private static void Choose(NSMenu menu, string title) => menu.PerformActionForItemAt(Array.IndexOf(menu.Items, menu.ItemWithTitle(title)));

        [Fact]
        public void An_opened_project_is_listed_in_Open_Recent_and_choosing_it_opens_it()
        {
            var wavPath = WriteWav(1);
            var project = new Project();
            project.Tracks.Add(new Track { AbsolutePath = wavPath });
            var projectPath = Path.ChangeExtension(wavPath, "playable");
            File.WriteAllText(projectPath, JsonConvert.SerializeObject(project));
            OpenWav(1);
            HeadlessAnswers.Enqueue(projectPath);
            HeadlessAnswers.Enqueue("Don't Save");
            Program.OnMain(() => Choose(FileMenu, "Open…"));
            OpenWav(1);
            HeadlessAnswers.Enqueue("Don't Save");

            Program.OnMain(() =>
            {
                var recent = FileMenu.ItemWithTitle("Open Recent").Submenu;
                Assert.Equal(Path.GetFileName(projectPath), recent.Items[0].Title);
                Choose(recent, Path.GetFileName(projectPath));
            });

            Assert.Equal(projectPath, _app.ProjectViewModel.Project.FilePath);
            Assert.Equal(wavPath, Assert.Single(_app.ProjectViewModel.Project.Tracks).AbsolutePath);
        }
    }
}
