using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Audio;
using Playable.Common;
using Playable.Domain;
using Playable.Domain.Export;
using Xunit;

namespace Playable.Tests.Audio
{
    /// <summary>
    /// The audio jobs through 005's AudioSystemFactory/AudioSystem, 008's platform audio system and
    /// the AVFoundation stand-in, on small generated 8 kHz stereo WAV files.
    /// </summary>
    public class AudioSystemTests : IDisposable
    {
        private readonly AudioTestHost _host = new AudioTestHost();

        public void Dispose() => _host.Dispose();

        [Fact]
        public void LoadingAWavGivesItsLengthChannelsAndWaveform()
        {
            using var audio = _host.Load(_host.WriteWav("half-silent.wav", 8000, silentFrameCount: 4000));

            Assert.True(audio.IsLoaded);
            Assert.Equal(1.0, audio.TimeLength, 9);
            Assert.Equal(2, audio.ChannelCount);

            // 1 s gives the minimum of 2000 windows, 4 frames each.
            var aggregates = _host.SampleAggregateProviderFactory.NewSampleAggregateProvider(audio.FrameWindowProvider)
                .GetSampleAggregates(CancellationToken.None);
            Assert.Equal(2000, aggregates[0].Length);
            Assert.Equal(AudioTestHost.Frame(40).Left, aggregates[0][10].Minimum);
            Assert.Equal(AudioTestHost.Frame(43).Left, aggregates[0][10].Maximum);
            Assert.Equal(AudioTestHost.Frame(43).Right, aggregates[1][10].Minimum);
            Assert.Equal(AudioTestHost.Frame(40).Right, aggregates[1][10].Maximum);
            Assert.All(aggregates.SelectMany(channel => channel.Skip(1000)), a => Assert.True(a.Minimum == 0 && a.Maximum == 0));
        }

        [Fact]
        public void LoadingAnMp3GivesItsLengthChannelsAndWaveform()
        {
            // tone.mp3: 2 s at 8 kHz, a 440 Hz tone (left 0.8, right 0.4) for 1 s, then silence.
            using var audio = _host.Load(Path.Combine(AppContext.BaseDirectory, "Audio", "Data", "tone.mp3"));

            Assert.True(audio.IsLoaded);
            Assert.InRange(audio.TimeLength, 1.95, 2.35);
            Assert.Equal(2, audio.ChannelCount);

            var aggregates = _host.SampleAggregateProviderFactory.NewSampleAggregateProvider(audio.FrameWindowProvider)
                .GetSampleAggregates(CancellationToken.None);
            int Window(double time) => (int)(time / audio.TimeLength * aggregates[0].Length);
            var tone = Enumerable.Range(Window(0.4), Window(0.8) - Window(0.4));
            var silence = Enumerable.Range(Window(1.5), Window(1.9) - Window(1.5));
            Assert.InRange(tone.Max(w => aggregates[0][w].Maximum), 0.6f, 1f);
            Assert.InRange(tone.Max(w => aggregates[1][w].Maximum), 0.25f, 0.55f);
            Assert.All(silence, w => Assert.InRange(aggregates[0][w].Maximum, -0.02f, 0.02f));
        }

        [Fact]
        public void AWaveformRequestThatIsCancelledGivesNothing()
        {
            using var audio = _host.Load(_host.WriteWav("cancelled-waveform.wav", 8000));
            var frameWindowProvider = audio.FrameWindowProvider;

            Assert.Null(frameWindowProvider.GetFrameWindows(0, 8000, 100, new CancellationToken(true)));
            Assert.Equal(100, frameWindowProvider.GetFrameWindows(0, 8000, 100, CancellationToken.None).FrameWindows.Count);
        }

        [Fact]
        public async Task PlayingAdvancesThePositionAndStopsAtTheEnd()
        {
            using var audio = _host.Load(_host.WriteWav("play.wav", 8000));
            var positions = new ConcurrentQueue<double>();
            audio.PlayPositionChanged += (sender, args) => positions.Enqueue(audio.PlayPosition);
            var stopwatch = Stopwatch.StartNew();

            audio.Play();
            Assert.Equal(PlayState.Playing, audio.PlayState);
            await AudioTestHost.WaitUntil(() => audio.PlayState == PlayState.Stopped);

            Assert.InRange(stopwatch.Elapsed.TotalSeconds, 0.95, 4);
            Assert.Contains(positions, p => p > 0.1 && p < 0.9);
            Assert.Equal(positions.OrderBy(p => p), positions);
            Assert.InRange(audio.PlayPosition, 1, 1.2);
        }

        [Fact]
        public async Task AtHalfTempoThePositionAdvancesHalfAsFast()
        {
            using var audio = _host.Load(_host.WriteWav("tempo.wav", 16000));
            var samples = new ConcurrentQueue<(long Time, double Position)>();
            audio.PlayPositionChanged += (sender, args) => samples.Enqueue((Stopwatch.GetTimestamp(), audio.PlayPosition));
            audio.Tempo = 0.5;

            audio.Play();
            await AudioTestHost.WaitUntil(() => samples.Count > 1 && samples.Last().Time - samples.First().Time > Stopwatch.Frequency / 2);
            audio.Pause();

            var (first, last) = (samples.First(), samples.Last());
            var rate = (last.Position - first.Position) / ((last.Time - first.Time) / (double)Stopwatch.Frequency);
            Assert.InRange(rate, 0.4, 0.6);
        }

        [Fact]
        public async Task PitchVolumePanGainAndEqAreSetWithoutError()
        {
            var warningCount = _host.UserDialogService.Warnings.Count;
            using var audio = _host.Load(_host.WriteWav("settings.wav", 8000));
            var eqBands = Enumerable.Range(0, 15).Select(_ => new EqBand()).ToArray();

            audio.Pitch = 3;
            audio.Volume = 0.5;
            audio.Pan = -0.5;
            audio.Gain = 0.8;
            audio.EqBands = eqBands;
            audio.EqIsActive = true;
            audio.Play();
            eqBands[3].Gain = 6;
            audio.Pitch = -2;
            await AudioTestHost.WaitUntil(() => audio.PlayPosition > 0.05);
            audio.Pause();

            Assert.Equal(warningCount, _host.UserDialogService.Warnings.Count);
        }

        [Fact]
        public void ExportWritesTheWholeTrackOrTheSelectionToWav()
        {
            using var audio = _host.Load(_host.WriteWav("export.wav", 8000));

            var whole = Export(audio, "whole.wav", null);
            var selection = Export(audio, "selection.wav", new DoubleRange(0.25, 0.5));

            Assert.Equal(8000, whole.Samples[0].Length);
            Assert.All(Enumerable.Range(0, 8000), i => Assert.Equal(AudioTestHost.Frame(i), (whole.Samples[0][i], whole.Samples[1][i])));
            Assert.Equal(2000, selection.Samples[0].Length);
            Assert.All(Enumerable.Range(0, 2000), i => Assert.Equal(AudioTestHost.Frame(2000 + i), (selection.Samples[0][i], selection.Samples[1][i])));
            Assert.Equal(0f, whole.Progress.First());
            Assert.Equal(1f, whole.Progress.Last());
            Assert.Equal(whole.Progress.OrderBy(p => p), whole.Progress);
        }

        [Fact]
        public void CancelExportEndsItAfterTheBlockBeingRendered()
        {
            using var audio = _host.Load(_host.WriteWav("cancel.wav", 16000));
            var progress = new CancellingProgress(audio);

            var result = Export(audio, "cancelled.wav", null, progress);

            // One render block of 4096 frames, then the cancel seen before the next one.
            Assert.Equal(4096, result.Samples[0].Length);
        }

        [Fact]
        public async Task RecordingASessionCapturesWhatPlays()
        {
            using var audio = _host.Load(_host.WriteWav("session.wav", 4000));
            var capturePath = Path.Combine(_host.Folder, "captured.wav");

            audio.Play();
            audio.StartCapture(capturePath);
            await AudioTestHost.WaitUntil(() => audio.PlayState == PlayState.Stopped);
            audio.EndCapture();

            // The tap starts just after play starts, so the capture begins at a frame near the start.
            var captured = AudioTestHost.ReadWav(capturePath);
            var firstFrame = (int)Math.Round(captured[0][0] * 32768) + 16000;
            Assert.InRange(firstFrame, 0, 2000);
            Assert.True(captured[0].Length >= 4000 - firstFrame);
            Assert.All(Enumerable.Range(0, 4000 - firstFrame),
                i => Assert.Equal(AudioTestHost.Frame(firstFrame + i), (captured[0][i], captured[1][i])));
        }

        [Fact]
        public void ATextFileNamedWavIsReportedAsUnloadable()
        {
            var path = Path.Combine(_host.Folder, "notes.wav");
            File.WriteAllText(path, "These are notes, not audio.");
            var warningCount = _host.UserDialogService.Warnings.Count;

            using var audio = _host.Load(path);

            Assert.False(audio.IsLoaded);
            Assert.Equal(warningCount + 1, _host.UserDialogService.Warnings.Count);
        }

        private (float[][] Samples, float[] Progress) Export(IAudioSystem audio, string fileName, DoubleRange? timeRange, ProgressRecorder progress = null)
        {
            progress ??= new ProgressRecorder();
            var path = Path.Combine(_host.Folder, fileName);
            using var complete = new ManualResetEventSlim();
            EventHandler handler = (sender, args) => complete.Set();
            audio.ExportComplete += handler;

            audio.StartExport(new ExportArguments { ExportFilePath = path }, timeRange, progress);

            Assert.True(complete.Wait(5000));
            audio.ExportComplete -= handler;
            return (AudioTestHost.ReadWav(path), progress.Values.ToArray());
        }

        private class CancellingProgress : ProgressRecorder, IProgress<float>
        {
            private readonly IAudioSystem _audio;

            public CancellingProgress(IAudioSystem audio) => _audio = audio;

            void IProgress<float>.Report(float value)
            {
                Report(value);
                if (value > 0)
                {
                    _audio.CancelExport();
                }
            }
        }
    }
}
