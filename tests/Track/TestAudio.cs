// Stands in for the host audio (the macOS player of 008): plays a 16-bit mono WAV written by the
// tests, on a clock the test advances, and ticks the polling timers as time passes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Playable.Application.Audio;
using Playable.Common;
using Playable.Common.Timers;
using Playable.Domain;
using Playable.Domain.Export;
using ITimer = Playable.Common.Timers.ITimer;

namespace Playable.Tests.TrackTests
{
    public class TestAudioFactory : INativeAudioPlayerFactory, ITimerFactory
    {
        public const int SampleRate = 8000;
        // Shared by the two registrations (player factory and timer factory) of one test.
        private static readonly List<TestAudio> _players = new List<TestAudio>();
        private static readonly List<TestTimer> _timers = new List<TestTimer>();

        public static void Reset()
        {
            _players.Clear();
            _timers.Clear();
        }

        public IPlatformAudioSystem GetNativeAudioPlayer(string filePath)
        {
            var player = new TestAudio(filePath);
            _players.Add(player);
            return player;
        }

        public ITimer GetTimer(TimeSpan interval)
        {
            var timer = new TestTimer();
            _timers.Add(timer);
            return timer;
        }

        /// <summary>Lets the given seconds of real time pass, in 20 ms polling steps.</summary>
        public static void Advance(double seconds)
        {
            for (var t = 0.0; t < seconds - 1e-9; t += 0.02)
            {
                foreach (var player in _players.ToArray()) player.Advance(Math.Min(0.02, seconds - t));
                foreach (var timer in _timers.Where(x => x.IsRunning).ToArray()) timer.Tick();
            }
        }

        public static void WriteWav(string path, double seconds)
        {
            var samples = (int)(seconds * SampleRate);
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write("RIFF"u8.ToArray()); writer.Write(36 + samples * 2); writer.Write("WAVEfmt "u8.ToArray());
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(SampleRate);
            writer.Write(SampleRate * 2); writer.Write((short)2); writer.Write((short)16);
            writer.Write("data"u8.ToArray()); writer.Write(samples * 2);
            for (var i = 0; i < samples; i++) writer.Write((short)(Math.Sin(i * 0.1) * 10000));
        }
    }

    public class TestTimer : ITimer
    {
        public event EventHandler Elapsed;
        public bool IsRunning { get; private set; }
        public void Start() => IsRunning = true;
        public void Stop() => IsRunning = false;
        public void Tick() => Elapsed?.Invoke(this, EventArgs.Empty);
        public void Dispose() => IsRunning = false;
    }

    public class TestAudio : IPlatformAudioSystem
    {
        private readonly string _filePath;
        private float[] _samples;
        private double _position;
        private bool _isPlaying;

        public TestAudio(string filePath) => _filePath = filePath;

        public void Advance(double seconds)
        {
            if (_isPlaying) _position += seconds * Tempo;
        }

        public bool IsFileLoaded => _samples != null;
        public double TimeLength => FrameCount / SampleRate;
        public int ChannelCount => 1;
        public long FrameCount => _samples.Length;
        public double SampleRate => TestAudioFactory.SampleRate;
        public bool EqIsActive { set { } }
        public EqBand[] EqBands { set { } }
        public double Tempo { get; set; } = 1;
        public double Pitch { get; set; }
        public double Gain { set { } }
        public double Volume { set { } }
        public double Pan { set { } }

        public void LoadFile()
        {
            var bytes = File.ReadAllBytes(_filePath);
            _samples = Enumerable.Range(0, (bytes.Length - 44) / 2)
                .Select(i => BitConverter.ToInt16(bytes, 44 + i * 2) / 32768f).ToArray();
        }

        public void InvalidateFile() => _samples = null;
        public void PlayAudioFromPosition(double playPosition) { _position = playPosition; _isPlaying = true; }
        public double GetPlayPosition() => Math.Min(_position, TimeLength);
        public void Stop() => _isPlaying = false;
        public void StartCapture(string outputFilePath) { }
        public void EndCapture() { }
        public static (string FilePath, DoubleRange? TimeRange) LastExport { get; private set; }

        public void Export(ExportArguments exportArguments, DoubleRange? timeRange, IProgress<float> progress) =>
            LastExport = (exportArguments.ExportFilePath, timeRange);
        public void CancelExport() { }
        public void Dispose() => _isPlaying = false;

        public FrameWindowCollection GetFrameWindows(long startFrameIndex, long frameCount, int frameWindowCount,
            CancellationToken cancellationToken)
        {
            var windows = new FrameWindow[frameWindowCount];
            for (var i = 0; i < frameWindowCount; i++)
            {
                var start = startFrameIndex + frameCount * i / frameWindowCount;
                var count = (uint)(startFrameIndex + frameCount * (i + 1) / frameWindowCount - start);
                var window = _samples.Skip((int)start).Take((int)count).DefaultIfEmpty().ToArray();
                windows[i] = new FrameWindow(start, count, 1,
                    new[] { new SampleAggregate { Minimum = window.Min(), Maximum = window.Max() } });
            }

            return new FrameWindowCollection(1, windows);
        }
    }
}
