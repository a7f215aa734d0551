/*
 * Hands out ITimer wrappers over System.Timers.Timer that repeat until stopped.
 */
using System;

namespace Playable.Common.Timers
{
    public class TimerFactory : ITimerFactory
    {
        public ITimer GetTimer(TimeSpan interval) => new Timer(interval);

        /// <summary>
        /// Elapsed is raised on a thread-pool thread.
        /// </summary>
        private sealed class Timer : ITimer
        {
            private readonly System.Timers.Timer _timer;

            public Timer(TimeSpan interval)
            {
                // AutoReset true makes the timer fire every interval rather than once.
                _timer = new System.Timers.Timer(interval.TotalMilliseconds) { AutoReset = true };
                // The sender is the wrapper, not the inner timer.
                _timer.Elapsed += (sender, args) => Elapsed?.Invoke(this, EventArgs.Empty);
            }

            public event EventHandler Elapsed;

            public void Start() => _timer.Start();
            public void Stop() => _timer.Stop();
            public void Dispose() => _timer.Dispose();
        }
    }
}
