using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Playable.Common
{
    /// <summary>
    /// Polls for files that are not there yet and raises Exists once when any of them appears;
    /// the watcher then stops until Start is called again.
    /// </summary>
    public sealed class FileAppearanceWatcher : IDisposable
    {
        private static readonly TimeSpan _pollingInterval = TimeSpan.FromMilliseconds(500);

        private readonly string[] _filePaths;
        private readonly Timer _timer;
        private readonly object _lock = new object();
        private bool _isRunning;

        private FileAppearanceWatcher(string[] filePaths)
        {
            _filePaths = filePaths;
            _timer = new Timer(_ => Poll());
        }

        public event EventHandler Exists;

        public static FileAppearanceWatcher Any(params string[] filePaths) => new FileAppearanceWatcher(filePaths);

        public void Start()
        {
            lock (_lock)
            {
                _isRunning = true;
                _timer.Change(TimeSpan.Zero, _pollingInterval);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _isRunning = false;
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _isRunning = false;
                _timer.Dispose();
            }
        }

        private void Poll()
        {
            lock (_lock)
            {
                // A tick already queued when Stop or Dispose ran finds the watcher stopped.
                if (!_isRunning || !_filePaths.Any(File.Exists)) return;

                _isRunning = false;
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            Exists?.Invoke(this, EventArgs.Empty);
        }
    }
}
