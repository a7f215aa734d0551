/*
 * Connects a track view model to a file loader: activation starts a load, deactivation cancels it,
 * and a reload request reloads. The loader does the actual work by calling ProcessFileAsync, which
 * forwards to the track and turns exceptions into a failed result. Load start and attempt results
 * are relayed as this class's own events. Message, busy, loaded and icon changes go through
 * private setters that raise an event only when the value differs. All wiring happens in the
 * constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Events;
using Playable.Application.Files;
using Playable.Application.Track;
using Playable.Common.Logging;

namespace Playable.Application.TrackLoad
{
    /// <summary>
    /// Runs a track's file loading through a file loader and mirrors its message, busy, loaded and
    /// icon state as events.
    /// </summary>
    internal class TrackLoadViewModel : ITrackLoadViewModel
    {
        public event EventHandler FileLoadStarted;
        public event EventHandler<EventArgs<FileLoadResult>> FileLoadAttemptComplete;
        public event EventHandler<EventArgs<string>> MessageChanged;
        public event EventHandler<EventArgs<bool>> IsBusyChanged;
        public event EventHandler<EventArgs<bool>> IsLoadedChanged;
        public event EventHandler<EventArgs<string>> ImageNameChanged;

        /// <summary>
        /// Created once per view model, so every activation and reload reuses the same loader for
        /// the file path captured at construction.
        /// </summary>
        private readonly IFileLoader _fileLoader;
        private readonly ITrackViewModel _trackViewModel;
        /// <summary>
        /// Starts as an empty string, so a first message of "" from the loader raises no
        /// MessageChanged.
        /// </summary>
        private string _message = "";
        private bool _isBusy;
        private bool _isLoaded;
        /// <summary>
        /// Starts null, the same value the default icon case sets, so a first state with no icon
        /// raises nothing.
        /// </summary>
        private string _imageName;

        public TrackLoadViewModel(ITrackViewModel trackViewModel,
                                  IFileLoaderFactory fileLoaderFactory)
        {
            _trackViewModel = trackViewModel;
            // Activation and reload start async loads from event handlers; their tasks are awaited
            // only inside the lambdas, so callers do not wait.
            _trackViewModel.Activated += async (s, e) => await HandleTrackViewModelActivated(s, e);
            _trackViewModel.Deactivated += HandleTrackViewModelDeactivated;
            _trackViewModel.ReloadRequested += async (s, e) => await HandleTrackViewModelReloadRequested(s, e);

            // The loader calls back into ProcessFileAsync below, which forwards to the track view
            // model with cancellation and logging.
            _fileLoader = fileLoaderFactory.NewFileLoader(
                trackViewModel.FilePath,
                async cancellationToken => await ProcessFileAsync(cancellationToken), 
                _trackViewModel.Name);
            _fileLoader.LoadStarted += FileLoaderLoadStarted;
            _fileLoader.LoadAttemptComplete += FileLoaderLoadAttemptComplete;
            _fileLoader.MessageChanged += FileLoaderMessageChanged;
            _fileLoader.IsBusyChanged += FileLoaderIsBusyChanged;
            _fileLoader.VisibleStateChanged += FileLoaderVisibleStateChanged;
        }

        private async Task HandleTrackViewModelActivated(object sender, EventArgs e)
        {
            await _fileLoader.LoadAsync();
        }

        private void HandleTrackViewModelDeactivated(object sender, EventArgs e)
        {
            // Deactivation only cancels; Message, IsLoaded and ImageName keep their values until
            // the loader reports a change.
            _fileLoader.CancelLoad();
        }

        private async Task HandleTrackViewModelReloadRequested(object sender, EventArgs e)
        {
            await _fileLoader.ReloadAsync();
        }

        private void FileLoaderMessageChanged(object sender, EventArgs<string> e)
        {
            Message = e.Value;
        }

        private void FileLoaderIsBusyChanged(object sender, EventArgs<bool> e)
        {
            IsBusy = e.Value;
        }

        private void FileLoaderVisibleStateChanged(object sender, EventArgs<FileLoaderVisibleState> e)
        {
            // Any state without an icon, including ones added later, clears ImageName to null.
            switch (e.Value)
            {
                case FileLoaderVisibleState.Cloud:
                    ImageName = "DownloadCloud";
                    break;
                case FileLoaderVisibleState.Alert:
                    ImageName = "AlertCircle";
                    break;
                case FileLoaderVisibleState.Loading:
                    ImageName = "Download";
                    break;
                default:
                    ImageName = null;
                    break;
            }
        }

        private void FileLoaderLoadStarted(object sender, EventArgs e)
        {
            // The loader's arguments are dropped, and subscribers see this view model as the
            // sender.
            FileLoadStarted?.Invoke(this, EventArgs.Empty);
        }

        private void FileLoaderLoadAttemptComplete(object sender, EventArgs<FileLoadResult> e)
        {
            // IsLoaded follows only the last attempt, so a failed reload sets it back to false.
            IsLoaded = e.Value.Success;
            // The loader's event arguments are passed on unchanged, so subscribers receive the
            // same result object after IsLoaded is updated.
            FileLoadAttemptComplete?.Invoke(this, e);
        }

        private async Task<FileProcessingResult> ProcessFileAsync(CancellationToken cancellationToken)
        {
            // A token already cancelled returns Canceled without touching the track.
            if (cancellationToken.IsCancellationRequested)
            {
                return FileProcessingResult.Canceled();
            }

            try
            {
                // Any exception thrown while awaiting, including one raised by cancellation, is
                // caught below and reported as Failed rather than Canceled.
                return await _trackViewModel.ProcessFileAsync(cancellationToken);
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
                // The exception goes only to the log; the result carries a fixed message, whatever
                // the error was.
                return FileProcessingResult.Failed($"There was a problem processing this file.");
            }
        }

        public string Message
        {
            get => _message;
            private set
            {
                // Strings compare by value here, so an equal message from a later event raises
                // nothing.
                if (_message == value)
                {
                    return;
                }

                _message = value;
                MessageChanged?.Invoke(this, new EventArgs<string>(_message));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                IsBusyChanged?.Invoke(this, new EventArgs<bool>(_isBusy));
            }
        }

        public bool IsLoaded
        {
            get => _isLoaded;
            private set
            {
                // Two successful attempts in a row raise IsLoadedChanged only for the first.
                if (_isLoaded == value)
                {
                    return;
                }

                _isLoaded = value;
                IsLoadedChanged?.Invoke(this, new EventArgs<bool>(_isLoaded));
            }
        }

        public string ImageName
        {
            get => _imageName;
            private set
            {
                // Going from null to null raises nothing, while a change between an icon name and
                // null raises the event with that value.
                if (_imageName == value)
                {
                    return;
                }

                _imageName = value;
                ImageNameChanged?.Invoke(this, new EventArgs<string>(_imageName));
            }
        }
    }
}
