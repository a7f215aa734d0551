using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.TimePoint;
using Playable.Application.Track;
using Playable.Common;
using Xunit;

namespace Playable.Tests.TrackTests
{
    /// <summary>
    /// The messages travel through one static message service, so these tests run alone.
    /// </summary>
    [CollectionDefinition("Track", DisableParallelization = true)]
    public class TrackCollection : ICollectionFixture<TrackFixture>
    {
    }

    /// <summary>
    /// One application, as the container joins it; each test opens its own WAV as a new project.
    /// </summary>
    public class TrackFixture
    {
        public TrackFixture()
        {
            // The update check at start-up goes to a closed local port.
            Environment.SetEnvironmentVariable("PLAYABLE_API_URL", "http://127.0.0.1:9/");
            App = TestPlatform.NewContainer().Resolve<IApplicationViewModel>();
            App.PerformStartup();
            App.MainWindowIsKey = true;
            App.LoadInitialProject();
        }

        public IApplicationViewModel App { get; }

        public ITrackViewModel Open(double seconds)
        {
            var path = Path.Combine(TestPlatform.Folder, $"{Guid.NewGuid()}.wav");
            TestAudioFactory.WriteWav(path, seconds);
            var loaded = new TaskCompletionSource<ITrackViewModel>();
            EventHandler<EventArgs<ITrackViewModel>> handler = (s, e) =>
            {
                if (e.Value?.FilePath == path) loaded.TrySetResult(e.Value);
            };
            App.LoadedTrackChanged += handler;
            App.OpenFiles(new[] { path });
            Assert.True(loaded.Task.Wait(5000), "The track did not load.");
            App.LoadedTrackChanged -= handler;
            return loaded.Task.Result;
        }
    }

    [Collection("Track")]
    public class TrackViewModelTests
    {
        private readonly IApplicationViewModel _app;
        private readonly TrackFixture _fixture;

        public TrackViewModelTests(TrackFixture fixture)
        {
            _fixture = fixture;
            _app = fixture.App;
        }

        private static void AddPoints(ITrackViewModel track, params double[] positions)
        {
            foreach (var position in positions)
            {
                track.TimePointsViewModel.Add(new TimePointViewModel(track.CreateTimePoint(position), track));
            }
        }

        private static double[] Points(ITrackViewModel track) => track.TimePoints.Select(x => x.Position).OrderBy(x => x).ToArray();

        [Fact]
        public void OpenWav_ShowsItsWaveform()
        {
            var track = _fixture.Open(2);

            Assert.Equal(2, track.TimeLength, 6);
            Assert.Equal(new DoubleRange(0, 2), track.ViewTimeRange);
            Assert.True(_app.WavesViewModel.IsProcessingComplete);
            var aggregates = _app.WavesViewModel.WaveViewModels.Single().SampleAggregates;
            Assert.Contains(aggregates, x => x.Maximum > 0.2f);
            Assert.Contains(aggregates, x => x.Minimum < -0.2f);
        }

        [Fact]
        public void Play_MovesThePositionToTheEnd()
        {
            var track = _fixture.Open(1);

            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.5);
            Assert.Equal(0.5, track.PlayPosition, 6);
            Assert.Equal(PlayState.Playing, track.PlayState);

            TestAudioFactory.Advance(1);
            Assert.Equal(1, track.PlayPosition, 6);
            Assert.Equal(PlayState.Stopped, track.PlayState);
        }

        [Fact]
        public void Pause_KeepsThePosition()
        {
            var track = _fixture.Open(2);

            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.4);
            _app.PauseCommand.Execute();
            TestAudioFactory.Advance(0.4);

            Assert.Equal(0.4, track.PlayPosition, 6);
            Assert.NotEqual(PlayState.Playing, track.PlayState);
        }

        [Fact]
        public void Replay_StartsAtThePlayStart()
        {
            var track = _fixture.Open(2);
            track.JumpToPosition(0.5);

            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.5);
            _app.ReplayCommand.Execute();
            Assert.Equal(0.5, track.PlayPosition, 6);
            TestAudioFactory.Advance(0.2);

            Assert.Equal(0.7, track.PlayPosition, 6);
            Assert.Equal(0.5, track.PlayStartPosition, 6);
        }

        [Fact]
        public void Mark_AddsOneTimePointAtThePlayPosition()
        {
            var track = _fixture.Open(2);
            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.3);
            _app.PauseCommand.Execute();

            _app.MarkCommand.Execute();
            _app.MarkCommand.Execute();

            Assert.Equal(new[] { 0.3 }, Points(track).Select(x => Math.Round(x, 6)));
            Assert.Single(_app.TimePointsViewModel.TimePointViewModels);
        }

        [Fact]
        public void NextAndPreviousPoint_JumpBetweenPointsAndStopAtTheEnds()
        {
            var track = _fixture.Open(2);
            AddPoints(track, 1.0, 0.5);

            var positions = new[]
            {
                _app.NextPointCommand, _app.NextPointCommand, _app.NextPointCommand,
                _app.PreviousPointCommand, _app.PreviousPointCommand, _app.PreviousPointCommand
            }.Select(command =>
            {
                command.Execute();
                return track.PlayPosition;
            }).ToArray();

            Assert.Equal(new[] { 0.5, 1.0, 2.0, 1.0, 0.5, 0.0 }, positions);
            Assert.Equal(0, track.PlayStartPosition);
        }

        [Fact]
        public void PreviousPoint_WhilePlaying_SkipsAPointJustPassed()
        {
            var track = _fixture.Open(2);
            AddPoints(track, 0.5, 1.0);
            track.JumpToPosition(1.0);
            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.2);

            _app.PreviousPointCommand.Execute();

            Assert.Equal(0.5, track.PlayPosition, 6);
        }

        [Fact]
        public void SelectToNextPoint_SelectsUpToThePointAndThenTheTrackEnd()
        {
            var track = _fixture.Open(2);
            AddPoints(track, 0.5);

            _app.SelectToNextPointCommand.Execute();
            Assert.Equal(new DoubleRange(0, 0.5), track.TimeSelection);

            _app.SelectToNextPointCommand.Execute();
            Assert.Equal(new DoubleRange(0, 2), track.TimeSelection);
            Assert.False(_app.SelectToNextPointCommand.CanExecute);

            _app.SelectToPreviousPointCommand.Execute();
            Assert.Equal(new DoubleRange(0, 0.5), track.TimeSelection);
            _app.SelectToPreviousPointCommand.Execute();
            Assert.Null(track.TimeSelection);
        }

        [Fact]
        public void Zoom_ChangesTheViewRange()
        {
            var track = _fixture.Open(8);

            _app.ViewZoomInCommand.Execute();
            Assert.True(track.ViewTimeRange.Length < 6);
            _app.ViewZoomOutCommand.Execute();
            Assert.Equal(8, track.ViewTimeRange.Length, 6);

            track.TimeSelection = new DoubleRange(2, 4);
            _app.ViewZoomToSelectionCommand.Execute();
            Assert.Equal(new DoubleRange(2, 4), track.ViewTimeRange);

            // A view of the minimum length (1 s) can't be zoomed in further.
            track.TimeSelection = new DoubleRange(0, 0.4);
            _app.ViewZoomToSelectionCommand.Execute();
            Assert.Equal(1, track.ViewTimeRange.Length, 6);
            Assert.False(_app.ViewZoomInCommand.CanExecute);
        }

        [Fact]
        public void Tempo50Percent_HalvesTheSpeed()
        {
            var track = _fixture.Open(2);

            _app.Tempo50Command.Execute();
            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.4);

            Assert.Equal(50m, track.Tempo.Percentage);
            Assert.Equal(0.2, track.PlayPosition, 6);
        }

        [Fact]
        public void TempoRamp_RaisesTheTempoEachLoop()
        {
            var track = _fixture.Open(2);
            track.TimeSelection = new DoubleRange(0, 0.5);
            _app.ToggleTempoRampCommand.Execute();

            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.51);
            Assert.Equal(101m, track.Tempo.Percentage);
            Assert.True(track.IsTempoIncrementing);
            TestAudioFactory.Advance(0.5);

            Assert.Equal(102m, track.Tempo.Percentage);
            Assert.InRange(track.PlayPosition, 0, 0.5);
        }

        [Fact]
        public void TempoRamp_WaitsForItsLoopCountAndStopsAtTheMaximum()
        {
            var track = _fixture.Open(2);
            track.TimeSelection = new DoubleRange(0, 0.5);
            track.Tempo = Domain.Tempo.FromPercentage(497);
            track.TempoIncrementLoopCount = 2;
            track.TempoIncrementEnabled = true;

            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.11);
            Assert.Equal(497m, track.Tempo.Percentage);
            Assert.Equal(1, track.TempoRemainingIncrementLoopCount);
            TestAudioFactory.Advance(0.12);
            Assert.Equal(498m, track.Tempo.Percentage);

            TestAudioFactory.Advance(0.6);
            Assert.Equal(500m, track.Tempo.Percentage);
        }

        [Fact]
        public void DeleteSelectedMarkers_RemovesTheMarkersInTheSelection()
        {
            var track = _fixture.Open(2);
            AddPoints(track, 0.5, 1.0, 1.5);
            track.TimeSelection = new DoubleRange(0.5, 1.1);

            _app.DeleteSelectedMarkersCommand.Execute();

            Assert.Equal(new[] { 1.5 }, Points(track));
            Assert.Equal(1.5, _app.TimePointsViewModel.TimePointViewModels.Single().Position);
        }

        [Fact]
        public void TimePoints_FollowTheTrack()
        {
            var track = _fixture.Open(2);
            var timePoints = track.TimePointsViewModel;
            var timePointViewModel = new TimePointViewModel(track.CreateTimePoint(0.7), track);

            timePoints.Add(timePointViewModel);
            timePoints.Add(timePointViewModel);
            Assert.Single(track.TimePoints);
            timePoints.TimePointViewModels.Single().SetPosition(5, true);
            Assert.Equal(new[] { 2.0 }, Points(track));

            timePoints.TimePointViewModels.RemoveAt(0);
            Assert.Empty(track.TimePoints);
        }

        [Fact]
        public void StartOrStopSelection_WhilePlaying_SelectsThePlayedRange()
        {
            var track = _fixture.Open(2);
            var command = _app.StartOrStopSelectionCommand;
            _app.PlayCommand.Execute();
            TestAudioFactory.Advance(0.2);

            command.Execute();
            Assert.Equal("AwaitingStopSelection", command.CurrentState);
            TestAudioFactory.Advance(0.3);
            command.Execute();
            TestAudioFactory.Advance(0.3);

            Assert.Equal("AwaitingStartSelection", command.CurrentState);
            Assert.False(track.IsPlayPositionSelecting);
            Assert.Equal(0.2, track.TimeSelection.Value.Start, 6);
            Assert.Equal(0.5, track.TimeSelection.Value.End, 6);
        }

        [Fact]
        public void Export_WritesTheSelection()
        {
            var track = _fixture.Open(2);
            track.TimeSelection = new DoubleRange(0.5, 1);

            _app.ExportCommand.Execute();

            Assert.True(SpinWait.SpinUntil(() => TestAudio.LastExport.FilePath?.StartsWith(
                Path.ChangeExtension(track.FilePath, null)) == true, 5000));
            Assert.Equal(new DoubleRange(0.5, 1), TestAudio.LastExport.TimeRange);
        }

        [Fact]
        public void ReloadTrack_ReadsTheFileAgain()
        {
            var track = _fixture.Open(1);
            TestAudioFactory.WriteWav(track.FilePath, 2);

            var reloaded = new TaskCompletionSource<bool>();
            track.FileLoadAttemptComplete += (s, e) => reloaded.TrySetResult(track.IsLoaded);
            _app.ReloadSelectedTrackCommand.Execute();

            Assert.True(reloaded.Task.Wait(5000) && reloaded.Task.Result);
            Assert.Equal(2, track.TimeLength, 6);
        }
    }
}
