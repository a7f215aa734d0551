using System;
using System.IO;
using System.Linq;
using System.Threading;
using AppKit;
using Playable.Application.Audio;
using Playable.Domain.Export;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.Audio
{
    /// <summary>
    /// The audio jobs through the program: 005's track and audio system over 008's platform audio
    /// and the AVFoundation stand-in, on small generated 8 kHz stereo WAV files.
    /// </summary>
    public class AudioTests
    {
        private static string[] AudioErrorsShown() =>
            HeadlessAnswers.Questions.Where(q => q.Contains("An audio error occurred")).ToArray();

        /// <summary>An audio system of a new WAV, built and loaded as the track view model loads a track.</summary>
        private static IAudioSystem LoadAudio(double seconds)
        {
            var audio = Program.Resolve<IAudioPlayerFactory>().GetAudioSystem(WriteWav(seconds));
            audio.LoadFile();
            audio.EqBands = Enumerable.Range(0, 15).Select(_ => new Playable.Domain.EqBand()).ToArray();
            return audio;
        }

        [Fact]
        public void OpeningAWavShowsItsLengthChannelsAndWaveform()
        {
            var track = Open(WriteWav(1, silentSeconds: 0.5));
            var waves = Program.App.WavesViewModel;

            Assert.Equal(1.0, track.TimeLength, 9);
            Assert.Equal(2, track.ChannelCount);
            WaitUntil(() => waves.IsProcessingComplete, "the waveform is drawn");
            var aggregates = waves.WaveViewModels.Select(x => x.SampleAggregates).ToArray();
            // 1 s gives the minimum of 2000 windows, 4 frames each.
            Assert.Equal(2, aggregates.Length);
            Assert.Equal(2000, aggregates[0].Length);
            Assert.Equal((Frame(40).Left, Frame(43).Left), (aggregates[0][10].Minimum, aggregates[0][10].Maximum));
            Assert.Equal((Frame(43).Right, Frame(40).Right), (aggregates[1][10].Minimum, aggregates[1][10].Maximum));
            Assert.All(aggregates.SelectMany(channel => channel.Skip(1000)), a => Assert.True(a.Minimum == 0 && a.Maximum == 0));
        }

        [Fact]
        public void OpeningAnMp3ShowsItsLengthChannelsAndWaveform()
        {
            // tone.mp3: 2 s at 8 kHz, a 440 Hz tone (left 0.8, right 0.4) for 1 s, then silence.
            var path = Path.Combine(Program.Input, $"{Guid.NewGuid():N}.mp3");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Audio", "Data", "tone.mp3"), path);
            var track = Open(path);
            var waves = Program.App.WavesViewModel;

            Assert.InRange(track.TimeLength, 1.95, 2.35);
            Assert.Equal(2, track.ChannelCount);
            WaitUntil(() => waves.IsProcessingComplete, "the waveform is drawn");
            var left = waves.WaveViewModels[0].SampleAggregates;
            var right = waves.WaveViewModels[1].SampleAggregates;
            int Window(double time) => (int)(time / track.TimeLength * left.Length);
            var tone = Enumerable.Range(Window(0.4), Window(0.8) - Window(0.4)).ToArray();
            Assert.InRange(tone.Max(w => left[w].Maximum), 0.6f, 1f);
            Assert.InRange(tone.Max(w => right[w].Maximum), 0.25f, 0.55f);
            Assert.All(Enumerable.Range(Window(1.5), Window(1.9) - Window(1.5)), w => Assert.InRange(left[w].Maximum, -0.02f, 0.02f));
        }

        [Fact]
        public void AWaveformRequestThatIsCancelledGivesNothing()
        {
            var frameWindowProvider = OpenWav(1).FrameWindowProvider;

            Assert.Null(frameWindowProvider.GetFrameWindows(0, 8000, 100, new CancellationToken(true)));
            Assert.Equal(100, frameWindowProvider.GetFrameWindows(0, 8000, 100, CancellationToken.None).FrameWindows.Count);
        }

        [Fact]
        public void PitchVolumePanGainAndEqAreSetWithoutError()
        {
            var track = OpenWav(1);
            var errorsBefore = AudioErrorsShown().Length;

            Program.OnMain(() =>
            {
                track.Pitch = 3;
                track.Gain = 0.8m;
                track.Pan = -0.5m;
                track.EqIsActive = true;
                track.EqBands[3].Gain = 6;
                Program.App.Volume = 0.5m;
            });
            Program.Execute(Program.App.PlayCommand);
            Program.OnMain(() => { track.Pitch = -2; track.EqBands[0].Gain = -3; });
            WaitUntil(() => track.PlayPosition > 0.1, "the track plays");
            Program.Execute(Program.App.PauseCommand);
            Program.OnMain(() => Program.App.Volume = 1m);

            Assert.Equal(errorsBefore, AudioErrorsShown().Length);
        }

        /// <summary>
        /// Position ticks queued on the main thread while it was busy run after the Pause that
        /// followed them; they read nothing from the stopped player.
        /// </summary>
        [Fact]
        public void ATickQueuedBeforePauseShowsNoErrorAndKeepsThePosition()
        {
            using var audio = LoadAudio(2);
            var errorsBefore = AudioErrorsShown().Length;
            var pausedAt = 0d;

            Program.OnMain(audio.Play);
            WaitUntil(() => audio.PlayPosition > 0.1, "the audio plays");
            Program.OnMain(() =>
            {
                // The 20 ms timer queues its work behind this.
                Thread.Sleep(100);
                audio.Pause();
                pausedAt = audio.PlayPosition;
            });
            Program.OnMain(() => { });

            Assert.Equal(errorsBefore, AudioErrorsShown().Length);
            Assert.Equal(pausedAt, audio.PlayPosition);
        }

        /// <summary>An audio system plays before the track has given it its EQ bands: its EQ unit's bands stay at 0 dB.</summary>
        [Fact]
        public void AnAudioSystemPlaysBeforeItsEqBandsAreAssigned()
        {
            using var audio = Program.Resolve<IAudioPlayerFactory>().GetAudioSystem(WriteWav(1));
            audio.LoadFile();

            Program.OnMain(audio.Play);

            Assert.Equal(PlayState.Playing, audio.PlayState);
            Program.OnMain(audio.Pause);
        }

        /// <summary>
        /// The length is that of the file as loaded: a read before the load fails and is not kept,
        /// and a file changed on disk, invalidated and loaded again gives its new length.
        /// </summary>
        [Fact]
        public void TheLengthIsReadAgainAfterAFailedReadAndAfterTheFileIsInvalidated()
        {
            var path = WriteWav(1);
            using var audio = Program.Resolve<IAudioPlayerFactory>().GetAudioSystem(path);

            Assert.Equal(0, audio.TimeLength);
            audio.LoadFile();
            Assert.Equal(1, audio.TimeLength, 9);

            WriteWav(2, path: path);
            audio.InvalidateFile();
            audio.LoadFile();
            audio.PlayPosition = 1.5;

            Assert.Equal(2, audio.TimeLength, 9);
            Assert.Equal(1.5, audio.PlayPosition);
        }

        [Fact]
        public void RecordingASessionSavesWhatPlays()
        {
            var track = OpenWav(0.5);
            var savePath = Path.Combine(Program.Input, $"{Guid.NewGuid():N} session.wav");
            // The intro's OK, the format dialog's OK (WAV), then the file name in the save panel.
            HeadlessAnswers.Enqueue("OkButtonAction:");
            HeadlessAnswers.Enqueue("okButtonAction:");
            HeadlessAnswers.Enqueue(savePath);

            Program.Execute(Program.App.RecordSessionCommand);
            WaitUntil(() => HeadlessAnswers.Count == 1, "the record session dialogs are answered");
            Program.OnMain(() => { });
            Program.Execute(Program.App.PlayCommand);
            WaitUntil(() => File.Exists(savePath), "the recorded session is saved");

            // The tap starts just after play starts, so the capture begins at a frame near the start.
            var captured = ReadWav(savePath);
            var firstFrame = (int)Math.Round(captured[0][0] * 32768) + 16000;
            Assert.InRange(firstFrame, 0, 2000);
            Assert.True(captured[0].Length >= 4000 - firstFrame);
            Assert.All(Enumerable.Range(0, 4000 - firstFrame), i => Assert.Equal(Frame(firstFrame + i), (captured[0][i], captured[1][i])));
        }

        [Fact]
        public void ATextFileNamedWavIsReportedAsUnloadable()
        {
            var path = Path.Combine(Program.Input, $"{Guid.NewGuid():N}.wav");
            File.WriteAllText(path, "These are notes, not audio.");
            var errorsBefore = AudioErrorsShown().Length;

            Program.OnMain(() => Program.App.OpenFiles(new[] { path }));

            WaitUntil(() => AudioErrorsShown().Length > errorsBefore, "an audio error is shown");
            var track = Program.App.SelectedTrackViewModel;
            Assert.Equal(path, track.FilePath);
            Assert.False(track.IsLoaded);
        }

        /// <summary>
        /// Export renders block by block; a cancel stops it after the block being rendered, and what
        /// was rendered is written.
        /// </summary>
        [Fact]
        public void CancelExportEndsItAfterTheBlockBeingRendered()
        {
            using var audio = LoadAudio(2);
            var exportPath = Path.Combine(Program.Input, $"{Guid.NewGuid():N} cancelled.wav");
            using var complete = new ManualResetEventSlim();
            audio.ExportComplete += (s, e) => complete.Set();

            audio.StartExport(new ExportArguments { ExportFilePath = exportPath }, null, new CancellingProgress(audio));

            Assert.True(complete.Wait(5000));
            Assert.Equal(4096, ReadWav(exportPath)[0].Length);
        }

        private class CancellingProgress : IProgress<float>
        {
            private readonly IAudioSystem _audio;

            public CancellingProgress(IAudioSystem audio) => _audio = audio;

            public void Report(float value)
            {
                if (value > 0) _audio.CancelExport();
            }
        }
    }
}
