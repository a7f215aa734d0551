/*
 * Drives the started program through its application commands on the main thread and checks the
 * track view model that results: play position and state, selections, view range, tempo and time
 * points. Each test opens its own WAV from TestInput, so a length in seconds is also the track's
 * end position. Positions and tempos that change during playback go into concurrent queues, so
 * handlers can add to them while the test thread reads. Tests that start playback end with a
 * pause, because every test shares one running program and its selected track.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AppKit;
using Playable.Application;
using Playable.Application.Audio;
using Playable.Application.Settings;
using Playable.Application.TimePoint;
using Playable.Application.Track;
using Playable.Common;
using Playable.Mac.Views.TrackControl.TempoControl;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.TrackTests
{
    /// <summary>
    /// The track jobs through the application's commands, as the program joins it, on the macOS audio
    /// over the AVFoundation stand-in (whose clock runs in real time). Each test opens its own WAV.
    /// </summary>
    public class TrackTests
    {
        /// <summary>
        /// Program.App starts the program lazily on first use, so the first test to run waits for
        /// the whole start-up. Every later test gets the same view model and its state.
        /// </summary>
        private readonly IApplicationViewModel _app = Program.App;

        /// <summary>
        /// Each position becomes a domain time point wrapped in a view model, added on the main
        /// thread as the program's own code would add it. The order of the positions does not
        /// matter, because Points sorts.
        /// </summary>
        private static void AddPoints(ITrackViewModel track, params double[] positions) => Program.OnMain(() =>
        {
            foreach (var position in positions)
            {
                track.TimePointsViewModel.Add(new TimePointViewModel(track.CreateTimePoint(position), track));
            }
        });

        /// <summary>
        /// Sorting makes the result independent of the order in which points were added, for
        /// example 1.0 then 0.5 reads back as 0.5, 1.0.
        /// </summary>
        private static double[] Points(ITrackViewModel track) => track.TimePoints.Select(x => x.Position).OrderBy(x => x).ToArray();

        /// <summary>
        /// Picks one command off the application view model and runs it on the main thread,
        /// returning only once it has run.
        /// </summary>
        private void Run(Func<IApplicationViewModel, Playable.Application.Commands.ApplicationCommand> command) => Program.Execute(command(_app));

        [Fact]
        public void Play_MovesThePositionAndStopsAtTheEnd()
        {
            var track = OpenWav(1);
            var positions = new ConcurrentQueue<double>();
            // Records every tick of the play position, so the order and range of the values can be
            // checked after playback stops.
            track.PlayPositionChanged += (s, e) => positions.Enqueue(track.PlayPosition);
            var stopwatch = Stopwatch.StartNew();

            Run(x => x.PlayCommand);
            Assert.Equal(PlayState.Playing, track.PlayState);
            WaitUntil(() => track.PlayState == PlayState.Stopped, "the track has played to its end");

            // The clock runs in real time, so playing 1 s of audio takes at least about 0.9 s. The
            // upper bound leaves room for a slow machine.
            Assert.InRange(stopwatch.Elapsed.TotalSeconds, 0.9, 4);
            Assert.Contains(positions, p => p > 0.2 && p < 0.8);
            // Comparing the queue with its sorted copy shows that the position never moved
            // backwards.
            Assert.Equal(positions.OrderBy(p => p), positions);
            // The last ticks must come close to the track's 1 s end without passing it.
            Assert.InRange(positions.Max(), 0.95, 1);
        }

        [Fact]
        public void Pause_KeepsThePosition()
        {
            var track = OpenWav(2);
            Run(x => x.PlayCommand);
            WaitUntil(() => track.PlayPosition > 0.2, "the track plays");

            Run(x => x.PauseCommand);
            var paused = track.PlayPosition;
            // If anything still advanced the position after the pause, the 200 ms wait would show
            // it.
            Thread.Sleep(200);

            Assert.NotEqual(PlayState.Playing, track.PlayState);
            Assert.Equal(paused, track.PlayPosition);
            Assert.InRange(paused, 0.2, 2);
        }

        [Fact]
        public void Replay_StartsAgainAtThePlayStart()
        {
            var track = OpenWav(2);
            // Jumping before playing sets the play start, so replay has 0.5 s to return to.
            Program.OnMain(() => track.JumpToPosition(0.5));
            Run(x => x.PlayCommand);
            WaitUntil(() => track.PlayPosition > 0.8, "the track plays");

            Run(x => x.ReplayCommand);

            // After the position has passed 0.8, a value from 0.5 to 0.8 means replay went back to
            // the start rather than carrying on.
            Assert.InRange(track.PlayPosition, 0.5, 0.8);
            Assert.Equal(0.5, track.PlayStartPosition);
            WaitUntil(() => track.PlayPosition > 0.6, "the replay plays");
            Run(x => x.PauseCommand);
        }

        [Fact]
        public void Mark_AddsOneTimePointAtThePlayPosition()
        {
            var track = OpenWav(2);
            Run(x => x.PlayCommand);
            WaitUntil(() => track.PlayPosition > 0.2, "the track plays");
            Run(x => x.PauseCommand);

            // Marking twice at the same paused position must still leave only one point.
            Run(x => x.MarkCommand);
            Run(x => x.MarkCommand);

            Assert.Equal(new[] { track.PlayPosition }, Points(track));
            // The application-wide list of point view models follows the selected track, so it
            // must also show exactly one point.
            Assert.Single(_app.TimePointsViewModel.TimePointViewModels);
        }

        [Fact]
        public void NextAndPreviousPoint_JumpBetweenPointsAndStopAtTheEnds()
        {
            var track = OpenWav(2);
            AddPoints(track, 1.0, 0.5);

            // The commands run in order, and the position is read after each one. Starting at 0
            // with points at 0.5 and 1.0, the steps go 0.5, 1.0, then 2.0 at the track end where
            // there is no point after. Going back gives 1.0, 0.5 and then 0.0 at the start.
            var positions = new[]
            {
                _app.NextPointCommand, _app.NextPointCommand, _app.NextPointCommand,
                _app.PreviousPointCommand, _app.PreviousPointCommand, _app.PreviousPointCommand
            }.Select(command =>
            {
                Program.Execute(command);
                return track.PlayPosition;
            }).ToArray();

            Assert.Equal(new[] { 0.5, 1.0, 2.0, 1.0, 0.5, 0.0 }, positions);
            Assert.Equal(0, track.PlayStartPosition);
        }

        [Fact]
        public void PreviousPoint_WhilePlaying_SkipsAPointJustPassed()
        {
            var track = OpenWav(2);
            AddPoints(track, 0.5, 1.0);
            Program.OnMain(() => track.JumpToPosition(1.0));
            Run(x => x.PlayCommand);
            WaitUntil(() => track.PlayPosition > 1.1, "the track has passed the point at 1 s");

            Run(x => x.PreviousPointCommand);

            // Playback started at 1.0 and has passed 1.1, so going to the previous point lands at
            // 0.5 rather than on the point just passed. The upper bound allows for playback
            // running on after the jump.
            Assert.InRange(track.PlayPosition, 0.5, 0.9);
            Run(x => x.PauseCommand);
        }

        [Fact]
        public void SelectToNextAndPreviousPoint_SelectUpToThePointsAndTheTrackEnd()
        {
            var track = OpenWav(2);
            AddPoints(track, 0.5);

            // With one point at 0.5 the selection grows from 0 to 0.5, then to the 2 s track end.
            // There it can grow no further, so the command is disabled. Going back reverses the
            // steps until no selection is left.
            Run(x => x.SelectToNextPointCommand);
            Assert.Equal(new DoubleRange(0, 0.5), track.TimeSelection);

            Run(x => x.SelectToNextPointCommand);
            Assert.Equal(new DoubleRange(0, 2), track.TimeSelection);
            Assert.False(_app.SelectToNextPointCommand.CanExecute);

            Run(x => x.SelectToPreviousPointCommand);
            Assert.Equal(new DoubleRange(0, 0.5), track.TimeSelection);
            Run(x => x.SelectToPreviousPointCommand);
            Assert.Null(track.TimeSelection);
        }

        [Fact]
        public void Zoom_ChangesTheViewRangeDownToItsMinimum()
        {
            var track = OpenWav(4);
            Assert.Equal(new DoubleRange(0, 4), track.ViewTimeRange);

            // The whole 4 s track is in view at first. Zooming in shortens the range, and zooming
            // out again restores the 4 s length to six decimal places.
            Run(x => x.ViewZoomInCommand);
            Assert.True(track.ViewTimeRange.Length < 4);
            Run(x => x.ViewZoomOutCommand);
            Assert.Equal(4, track.ViewTimeRange.Length, 6);

            Program.OnMain(() => track.TimeSelection = new DoubleRange(2, 3.5));
            Run(x => x.ViewZoomToSelectionCommand);
            Assert.Equal(new DoubleRange(2, 3.5), track.ViewTimeRange);

            // A view of the minimum length (1 s) can't be zoomed in further.
            Program.OnMain(() => track.TimeSelection = new DoubleRange(0, 0.4));
            // The selection is only 0.4 s long, but the view range stops at its 1 s minimum, and
            // zooming in is then disabled.
            Run(x => x.ViewZoomToSelectionCommand);
            Assert.Equal(1, track.ViewTimeRange.Length, 6);
            Assert.False(_app.ViewZoomInCommand.CanExecute);
        }

        [Fact]
        public void Tempo50Percent_HalvesTheSpeedThePositionAdvances()
        {
            var track = OpenWav(2);
            var samples = new ConcurrentQueue<(long Time, double Position)>();
            // Each tick is stored with a timestamp, so the speed can be measured against real time
            // rather than counted in ticks.
            track.PlayPositionChanged += (s, e) => samples.Enqueue((Stopwatch.GetTimestamp(), track.PlayPosition));

            Run(x => x.Tempo50Command);
            Run(x => x.PlayCommand);
            // Playback goes on until the recorded ticks cover more than half a second
            // (Stopwatch.Frequency / 2 timestamp units).
            WaitUntil(() => samples.Count > 1 && samples.Last().Time - samples.First().Time > Stopwatch.Frequency / 2, "the track has played for 0.5 s");
            Run(x => x.PauseCommand);

            Assert.Equal(50m, track.Tempo.Percentage);
            var (first, last) = (samples.First(), samples.Last());
            // The rate is seconds of track per second of real time. For example, going from 0.10
            // to 0.35 in 0.5 s gives 0.5, which is the expected value at 50 %.
            var rate = (last.Position - first.Position) / ((last.Time - first.Time) / (double)Stopwatch.Frequency);
            Assert.InRange(rate, 0.4, 0.6);
        }

        [Fact]
        public void TempoRamp_RaisesTheTempoEachLoopWithinTheSelection()
        {
            var track = OpenWav(2);
            var positions = new ConcurrentQueue<double>();
            track.PlayPositionChanged += (s, e) => positions.Enqueue(track.PlayPosition);
            Program.OnMain(() => track.TimeSelection = new DoubleRange(0, 0.25));
            Run(x => x.ToggleTempoRampCommand);

            Run(x => x.PlayCommand);
            // With the ramp on and a 0.25 s selection, the test waits until the tempo reads 102 %.
            WaitUntil(() => track.Tempo.Percentage == 102m, "two loops have raised the tempo");
            Run(x => x.PauseCommand);
            Run(x => x.ToggleTempoRampCommand);

            // Every position must stay in the looped range; the bound of 0.5 leaves room for ticks
            // just past the 0.25 s end.
            Assert.All(positions, p => Assert.InRange(p, 0, 0.5));
        }

        [Fact]
        public void TempoRamp_WaitsForItsLoopCountAndStopsAtTheMaximum()
        {
            var track = OpenWav(2);
            var tempos = new ConcurrentQueue<decimal>();
            track.TempoChanged += (s, e) => tempos.Enqueue(track.Tempo.Percentage);
            Program.OnMain(() =>
            {
                track.TimeSelection = new DoubleRange(0, 0.25);
                track.Tempo = Domain.Tempo.FromPercentage(497);
                track.TempoIncrementLoopCount = 2;
                track.TempoIncrementEnabled = true;
            });
            // The setup itself raised TempoChanged, so clearing the queue leaves only the changes
            // made by the ramp.
            tempos.Clear();

            Run(x => x.PlayCommand);
            WaitUntil(() => track.Tempo.Percentage == 500m, "the ramp has reached 500 %");
            // At about five times speed a 0.25 s loop lasts about 0.05 s, so waiting 300 ms covers
            // several more loops in which the tempo must stay at 500 %.
            Thread.Sleep(300);
            Run(x => x.PauseCommand);
            Program.OnMain(() => track.TempoIncrementEnabled = false);

            // Starting from 497 %, the ramp adds one percent at a time and stops at 500 %.
            Assert.Equal(new[] { 498m, 499m, 500m }, tempos);
            Assert.Equal(500m, track.Tempo.Percentage);
        }

        [Fact]
        public void TempoRamp_TheTempoPanelsBarShowsTheSelectedTracksRemainingLoops()
        {
            var ramped = OpenWav(2);
            var bar = -1;
            // Looks up the tempo view in the main window's view tree on the main thread and reads
            // the value its bar shows.
            void ReadBar() => Program.OnMain(() => bar = Find<TempoView>(NSApplication.SharedApplication.MainWindow.ContentView).IncrementBarValue);
            Program.OnMain(() =>
            {
                ramped.TimeSelection = new DoubleRange(0, 1.5);
                ramped.TempoIncrementLoopCount = 3;
            });
            Run(x => x.ToggleTempoRampCommand);
            Run(x => x.PlayCommand);
            // A 1.5 s selection with a loop count of 3 makes the ramp count its loops; the test
            // waits until the remaining count reads 3.
            WaitUntil(() => ramped.TempoRemainingIncrementLoopCount == 3, "the ramp counts down its loops");
            Run(x => x.PauseCommand);
            Run(x => x.ToggleTempoRampCommand);
            ReadBar();
            Assert.Equal(3, bar);

            // A track opened after it has counted no loops.
            OpenWav(1);

            // Opening another track selects it, and the bar must then show that track's count of
            // 0, not the count of the ramped track.
            ReadBar();
            Assert.Equal(0, bar);
        }

        [Fact]
        public void StartOrStopSelection_WhilePlaying_SelectsThePlayedRange()
        {
            var track = OpenWav(2);
            var command = _app.StartOrStopSelectionCommand;
            Run(x => x.PlayCommand);
            WaitUntil(() => track.PlayPosition > 0.2, "the track plays");

            var start = track.PlayPosition;
            Program.Execute(command);
            // The command takes turns: its first run starts a selection at the play position, and
            // its second run ends it.
            Assert.Equal("AwaitingStopSelection", command.CurrentState);
            WaitUntil(() => track.PlayPosition > start + 0.3, "the track plays on");
            var end = track.PlayPosition;
            Program.Execute(command);
            Run(x => x.PauseCommand);

            Assert.Equal("AwaitingStartSelection", command.CurrentState);
            Assert.False(track.IsPlayPositionSelecting);
            // Each edge may come up to 0.2 s after the position read just before the command ran,
            // because playback keeps moving.
            Assert.InRange(track.TimeSelection.Value.Start, start, start + 0.2);
            Assert.InRange(track.TimeSelection.Value.End, end, end + 0.2);
        }

        [Fact]
        public void DeleteSelectedMarkers_RemovesTheMarkersInTheSelection()
        {
            var track = OpenWav(2);
            AddPoints(track, 0.5, 1.0, 1.5);
            Program.OnMain(() => track.TimeSelection = new DoubleRange(0.5, 1.1));

            // The selection from 0.5 to 1.1 covers the points at 0.5 and 1.0, including the one on
            // its start, and leaves 1.5.
            Run(x => x.DeleteSelectedMarkersCommand);

            Assert.Equal(new[] { 1.5 }, Points(track));
            Assert.Equal(1.5, _app.TimePointsViewModel.TimePointViewModels.Single().Position);
        }

        [Fact]
        public void TimePointViewModels_AddOnceMoveWithinTheTrackAndRemoveTheirPoint()
        {
            var track = OpenWav(2);
            var timePoints = track.TimePointsViewModel;
            Program.OnMain(() =>
            {
                var timePointViewModel = new TimePointViewModel(track.CreateTimePoint(0.7), track);
                timePoints.Add(timePointViewModel);
                // Adding the same view model a second time must not add a second point.
                timePoints.Add(timePointViewModel);
            });
            Assert.Single(track.TimePoints);

            // Moving the point to 5 s on a 2 s track leaves it at the track end, 2.0.
            Program.OnMain(() => timePoints.TimePointViewModels.Single().SetPosition(5, true));
            Assert.Equal(new[] { 2.0 }, Points(track));

            // Removing the view model also removes its point from the track.
            Program.OnMain(() => timePoints.TimePointViewModels.RemoveAt(0));
            Assert.Empty(track.TimePoints);
        }

        [Fact]
        public void TimePointViewModels_FollowTheTracksPointsClearedAndAddedAgain()
        {
            var track = OpenWav(2);
            AddPoints(track, 0.5, 1.0);
            // The domain points are copied before clearing, so that one of them can be added back
            // afterwards.
            var points = track.Track.TimePoints.ToArray();
            var timePoints = track.TimePointsViewModel.TimePointViewModels;

            Program.OnMain(() => track.Track.TimePoints.Clear());
            Assert.Empty(timePoints);

            Program.OnMain(() => track.Track.TimePoints.Add(points[1]));
            // Adding the domain point directly must create exactly one view model, and that view
            // model must wrap the same point instance.
            Assert.Same(points[1], Assert.Single(timePoints).TimePoint);
        }

        [Fact]
        public void ReloadTrack_ReadsTheFileAgain()
        {
            var track = OpenWav(1);
            // The file is overwritten with a 2 s WAV under the same path, so only a reload can
            // show the new length.
            WriteWav(2, path: track.FilePath);
            var reloaded = false;
            // The handler is attached before the reload starts, so a load that completes quickly
            // is still seen.
            track.FileLoadAttemptComplete += (s, e) => reloaded = track.IsLoaded;

            Run(x => x.ReloadSelectedTrackCommand);

            WaitUntil(() => reloaded, "the track is reloaded");
            Assert.Equal(2, track.TimeLength, 6);
        }

        [Fact]
        public void OpeningAFileThatCannotBeRead_ShowsTheAccessAdvice()
        {
            // A file that even the super-user may not read: the write-only uevent file of the platform bus.
            var path = Path.Combine(Program.Input, $"{Guid.NewGuid():N}.wav");
            // The link points at a file that cannot be read, so opening it must fail.
            File.CreateSymbolicLink(path, "/sys/bus/platform/uevent");

            Program.OnMain(() => _app.OpenFiles(new[] { path }));

            // The test waits until the failing file is the selected track and its load view shows
            // the alert image.
            WaitUntil(() => _app.SelectedTrackViewModel?.FilePath == path && _app.SelectedTrackViewModel.TrackLoadViewModel.ImageName == "AlertCircle", "the load has failed");
            var trackLoad = _app.SelectedTrackViewModel.TrackLoadViewModel;
            Assert.False(trackLoad.IsLoaded);
            // The message gives the path, a blank line and then the advice sentence, joined with
            // the platform's newline.
            Assert.Equal($"Cannot access {path}{Environment.NewLine}{Environment.NewLine}{UserStrings.FileLocationAccessAdviceSentence}", trackLoad.Message);
        }
    }
}
