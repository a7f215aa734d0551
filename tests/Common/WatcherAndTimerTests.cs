/*
 * Checks that a timer from TimerFactory keeps firing until it is stopped, and that a watcher made
 * by FileAppearanceWatcher.Any raises Exists once one of its paths is created.
 */
using System;
using System.IO;
using System.Threading;
using Playable.Common;
using Playable.Common.Timers;
using Xunit;

namespace Playable.Tests.Common
{
    public class WatcherAndTimerTests
    {
        [Fact]
        public void Timer_repeats_until_stopped()
        {
            var count = 0;
            // Three signals prove at least three ticks; the IsSet check stops later ticks from
            // calling Signal on a count already at zero, which would throw.
            using var ticked = new CountdownEvent(3);
            using var timer = new TimerFactory().GetTimer(TimeSpan.FromMilliseconds(5));
            timer.Elapsed += (s, e) =>
            {
                Interlocked.Increment(ref count);
                if (!ticked.IsSet) ticked.Signal();
            };

            timer.Start();
            Assert.True(ticked.Wait(TimeSpan.FromSeconds(5)));
            timer.Stop();
            // The first wait lets any tick already under way finish before the count is sampled;
            // the second, ten timer periods long, would show any tick still arriving.
            Thread.Sleep(50);
            var countAfterStop = count;
            Thread.Sleep(50);

            Assert.Equal(countAfterStop, count);
        }

        [Fact]
        public void Watcher_reports_when_any_of_its_files_appears()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            using var exists = new ManualResetEventSlim();
            using var watcher = FileAppearanceWatcher.Any(Path.Combine(folder, "local.wav"), Path.Combine(folder, ".cloud.wav.icloud"));
            watcher.Exists += (s, e) => exists.Set();

            watcher.Start();
            // Only the second path is created, and an empty file is enough.
            File.WriteAllText(Path.Combine(folder, ".cloud.wav.icloud"), "");

            Assert.True(exists.Wait(TimeSpan.FromSeconds(5)));
            Directory.Delete(folder, true);
        }
    }
}
