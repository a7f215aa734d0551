/*
 * Checks the track list against the open project by driving the main window with synthesized mouse
 * and key events and menu choices. Each test first opens a project, either a saved one of three
 * one-second WAVs or a new empty one, and waits until the program shows it. All window and model
 * calls go through Program.OnMain. Rows are hit by converting a row-height offset into window
 * coordinates. Tests that click or type into the list clear the first responder at the end.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Newtonsoft.Json;
using Playable.Application;
using Playable.Domain;
using Playable.Mac;
using Playable.Mac.Views.Tracks;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.Mac
{
    /// <summary>
    /// The track list beside the wave area, used with the mouse and keys on a saved project opened
    /// through File ▸ Open….
    /// </summary>
    public class TrackListTests
    {
        private static IApplicationViewModel App => Program.App;

        private static NSWindow MainWindow => NSApplication.SharedApplication.Windows.OfType<Window>().First();

        /// <summary>The point in the window at the height of the row (0 its top, 1 its bottom).</summary>
        private static CGPoint RowPoint(int row, double height = 0.5)
        {
            var table = Find<TracksTableView>(MainWindow.ContentView);
            // X is a fixed 10 points in; Y is (row + height) row heights, so with a row height of
            // 20, row 1 at 0.5 gives Y 30 in the table's coordinates before InWindow maps it.
            return InWindow(table, new CGPoint(10, (row + height) * (double)table.RowHeight));
        }

        /// <summary>
        /// Sends one event straight to the main window with no modifiers, click count 1 and
        /// pressure 1.
        /// </summary>
        private static void Mouse(NSEventType type, CGPoint point) =>
            Program.OnMain(() => MainWindow.SendEvent(NSEvent.MouseEvent(type, point, 0, 0, MainWindow.WindowNumber, null, 0, 1, 1)));

        /// <summary>Three new WAVs in a saved project, opened with File ▸ Open….</summary>
        private static string[] OpenProjectOfThreeTracks(out string projectPath)
        {
            var wavs = new[] { WriteWav(1), WriteWav(1), WriteWav(1) };
            var path = projectPath = WriteProject(wavs);
            // The project path is queued as the open panel's answer, plus "Don't Save" when the
            // current project has unsaved changes, so no prompt waits for a person.
            HeadlessAnswers.Enqueue(path);
            if (App.ProjectViewModel?.ProjectChanged == true) HeadlessAnswers.Enqueue("Don't Save");
            Choose("File", "Open…");
            // The open is done once the loaded project reports this file path.
            WaitUntil(() => App.ProjectViewModel?.Project.FilePath == path, "the project is open");
            return wavs;
        }

        /// <summary>
        /// Reads the file from disk, so asserts check what Save wrote rather than the model in
        /// memory.
        /// </summary>
        private static string[] SavedTracks(string projectPath) =>
            JsonConvert.DeserializeObject<Project>(File.ReadAllText(projectPath)).Tracks.Select(track => track.AbsolutePath).ToArray();

        [Fact]
        public void Clicking_the_second_row_loads_its_track()
        {
            var wavs = OpenProjectOfThreeTracks(out _);
            // Nothing is selected after opening, so any selection afterwards comes from the click.
            Assert.Null(App.SelectedTrackViewModel);

            Mouse(NSEventType.LeftMouseDown, RowPoint(1));
            Mouse(NSEventType.LeftMouseUp, RowPoint(1));

            WaitUntilLoaded(wavs[1]);
            Program.OnMain(() => MainWindow.MakeFirstResponder(null));
        }

        [Fact]
        public void Moving_a_track_in_the_project_moves_its_row()
        {
            var wavs = OpenProjectOfThreeTracks(out _);

            // Moving index 2 to 0 turns [0, 1, 2] into [2, 0, 1], which the list's view models
            // must follow.
            Program.OnMain(() => App.ProjectViewModel.Project.Tracks.Move(2, 0));

            Assert.Equal(new[] { wavs[2], wavs[0], wavs[1] }, App.TracksViewModel.TrackViewModels.Select(x => x.FilePath));
        }

        private static void Key(ushort keyCode) =>
            Program.OnMain(() => MainWindow.SendEvent(NSEvent.KeyEvent(NSEventType.KeyDown, CGPoint.Empty, 0, 0, MainWindow.WindowNumber, null, "", "", false, keyCode)));

        [Fact]
        public void Up_and_Down_in_the_list_of_a_new_empty_project_select_no_track()
        {
            if (App.ProjectViewModel?.ProjectChanged == true) HeadlessAnswers.Enqueue("Don't Save");
            Choose("File", "New Project");
            // Waiting for zero tracks and no selection makes the click below only focus the empty
            // list.
            WaitUntil(() => App.TracksViewModel?.TrackCount == 0 && App.SelectedTrackViewModel == null, "the new project is open");
            Mouse(NSEventType.LeftMouseDown, RowPoint(0));
            Mouse(NSEventType.LeftMouseUp, RowPoint(0));

            // ↑ and ↓ (key codes 126 and 125) in the focused track list; the random pick (its
            // command is off with fewer than two tracks) has nothing to pick either.
            Key(126);
            Key(125);
            Program.OnMain(App.TracksViewModel.SelectRandomTrack);

            Assert.Null(App.SelectedTrackViewModel);
            Program.OnMain(() => MainWindow.MakeFirstResponder(null));
        }

        [Fact]
        public void Dragging_the_last_row_to_the_top_and_Delete_change_the_saved_project()
        {
            var wavs = OpenProjectOfThreeTracks(out var projectPath);

            Mouse(NSEventType.LeftMouseDown, RowPoint(2));
            // Mouse-down alone selects the last row; the load must finish before the drag begins.
            WaitUntilLoaded(wavs[2]);
            Mouse(NSEventType.LeftMouseDragged, RowPoint(1));
            // Releasing at a tenth of row 0's height drops above it, giving [2, 0, 1].
            Mouse(NSEventType.LeftMouseUp, RowPoint(0, 0.1));
            Choose("File", "Save");
            Assert.Equal(new[] { wavs[2], wavs[0], wavs[1] }, SavedTracks(projectPath));

            // Delete (⌫) removes the selected, now first, track; the next one is selected.
            Key(51);
            Choose("File", "Save");
            Assert.Equal(new[] { wavs[0], wavs[1] }, SavedTracks(projectPath));
            // After Delete the next track, now wavs[0], becomes selected and loads.
            WaitUntilLoaded(wavs[0]);
            Program.OnMain(() => MainWindow.MakeFirstResponder(null));
        }
    }
}
