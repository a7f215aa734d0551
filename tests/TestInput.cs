using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AppKit;
using CoreGraphics;
using NAudio.Wave;
using Newtonsoft.Json;
using Playable.Application.Events;
using Playable.Application.Track;
using Playable.Domain;
using Xunit;

namespace Playable.Tests
{
    /// <summary>
    /// What a person brings and does: small WAV files and projects to open, reading a written WAV
    /// back, opening a file in the program, choosing menu items, pointing at views, and waiting (with
    /// a timeout) for what they would see.
    /// </summary>
    internal static class TestInput
    {
        public const int SampleRate = 8000;

        /// <summary>
        /// A new 16-bit stereo WAV whose frames all differ until the silent tail: frame i is left
        /// i - 16000, right -i / 2 (up to 4 s).
        /// </summary>
        public static string WriteWav(double seconds, double silentSeconds = 0, string path = null)
        {
            path ??= Path.Combine(Program.Input, $"{Guid.NewGuid():N}.wav");
            int frameCount = (int)(seconds * SampleRate), soundCount = frameCount - (int)(silentSeconds * SampleRate);
            using var writer = new WaveFileWriter(path, new WaveFormat(SampleRate, 16, 2));
            var samples = Enumerable.Range(0, frameCount)
                .SelectMany(i => i < soundCount ? new[] { (short)(i - 16000), (short)(-i / 2) } : new short[2]).ToArray();
            writer.WriteSamples(samples, 0, samples.Length);
            return path;
        }

        /// <summary>A new project file of these tracks, beside the first of them.</summary>
        public static string WriteProject(params string[] trackPaths)
        {
            var project = new Project();
            foreach (var trackPath in trackPaths) project.Tracks.Add(new Domain.Track { AbsolutePath = trackPath });
            var path = Path.ChangeExtension(trackPaths[0], "playable");
            File.WriteAllText(path, JsonConvert.SerializeObject(project));
            return path;
        }

        /// <summary>WriteWav's frame i as it is read back.</summary>
        public static (float Left, float Right) Frame(int i) => ((i - 16000) / 32768f, -i / 2 / 32768f);

        /// <summary>The samples of each channel.</summary>
        public static float[][] ReadWav(string path)
        {
            using var reader = new WaveFileReader(path);
            var provider = reader.ToSampleProvider();
            var channels = reader.WaveFormat.Channels;
            var interleaved = new List<float>();
            var buffer = new float[4096];
            int count;
            while ((count = provider.Read(buffer.AsSpan())) > 0) interleaved.AddRange(buffer.Take(count));
            return Enumerable.Range(0, channels).Select(c => interleaved.Where((_, k) => k % channels == c).ToArray()).ToArray();
        }

        public static void WaitUntil(Func<bool> condition, string what, int timeoutMilliseconds = 5000)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.ElapsedMilliseconds < timeoutMilliseconds, $"Timed out waiting until {what}.");
                Thread.Sleep(10);
            }
        }

        /// <summary>Opens the file in the program (as from Finder) and waits until its track is loaded.</summary>
        public static ITrackViewModel Open(string path)
        {
            ITrackViewModel loaded = null;
            EventHandler<EventArgs<ITrackViewModel>> handler = (s, e) =>
            {
                if (e.Value?.FilePath == path) loaded = e.Value;
            };
            Program.App.LoadedTrackChanged += handler;
            try
            {
                Program.OnMain(() => Program.App.OpenFiles(new[] { path }));
                WaitUntil(() => loaded != null, $"{Path.GetFileName(path)} is loaded");
            }
            finally
            {
                Program.App.LoadedTrackChanged -= handler;
            }
            return loaded;
        }

        /// <summary>
        /// Waits until the file's track is selected and the program has taken it as loaded (the
        /// track-is-loaded condition follows LoadedTrackChanged), so no load is left running.
        /// </summary>
        public static void WaitUntilLoaded(string path, int timeoutMilliseconds = 5000) =>
            WaitUntil(() => Program.App.SelectedTrackViewModel?.FilePath == path && Program.App.TrackIsLoadedCondition.IsSatisfied, $"{Path.GetFileName(path)} is loaded", timeoutMilliseconds);

        /// <summary>Chooses a menu item as a person would, by its menu titles from the menu bar down.</summary>
        public static void Choose(params string[] titles) => Program.OnMain(() =>
        {
            var menu = NSApplication.SharedApplication.MainMenu;
            foreach (var title in titles.SkipLast(1)) menu = menu.ItemWithTitle(title).Submenu;
            menu.PerformActionForItemAt(Array.IndexOf(menu.Items, menu.ItemWithTitle(titles.Last())));
        });

        /// <summary>The first view of that class in the view's tree (that matches, if a match is given).</summary>
        public static T Find<T>(NSView view, Func<T, bool> match = null) where T : NSView =>
            view is T found && (match == null || match(found)) ? found : view.Subviews.Select(subview => Find(subview, match)).FirstOrDefault(found => found != null);

        /// <summary>The window point of a point in the view's own coordinates (flipped or not).</summary>
        public static CGPoint InWindow(NSView view, CGPoint point)
        {
            CGPoint zero = view.ConvertPointFromView(new CGPoint(0, 0), null), one = view.ConvertPointFromView(new CGPoint(1, 1), null);
            return new CGPoint((point.X - zero.X) / (one.X - zero.X), (point.Y - zero.Y) / (one.Y - zero.Y));
        }

        /// <summary>Opens a new WAV of that length.</summary>
        public static ITrackViewModel OpenWav(double seconds) => Open(WriteWav(seconds));
    }
}
