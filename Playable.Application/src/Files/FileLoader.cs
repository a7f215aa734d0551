/*
 * Loads one file through a Stateless state machine. A load request checks whether the file is on
 * disk, in the cloud or absent, then checks read access and runs the supplied processing delegate,
 * ending in Loaded, LoadFailed or NotFound. Entry handlers fire the next trigger themselves, so
 * one LoadAsync call can chain through several states, while a timer and a file watcher fire later
 * triggers from their own callbacks. Message, IsBusy and VisibleState change as states are entered
 * and exited, and each raises its change event. LoadAttemptComplete reports every attempt that
 * ends in Loaded, LoadFailed or NotFound. CancelLoad returns to Initial, and ReloadAsync restarts
 * from any Complete state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Playable.Application.Events;
using Playable.Application.Settings;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Common.Tasks;
using Stateless;
using Timer = System.Timers.Timer;

namespace Playable.Application.Files
{
    internal class FileLoader : IFileLoader
    {
        /// <summary>
        /// Cloud counterpart of the local path, computed once from the path given to the
        /// constructor; NotFound watches it alongside the local path.
        /// </summary>
        private readonly string _localFilePath;
        private readonly string _cloudFilePath;
        /// <summary>
        /// Caller-supplied work run on entering Processing; its outcome decides whether Processed,
        /// ProcessingFailed or no trigger follows.
        /// </summary>
        private readonly Func<CancellationToken, Task<FileProcessingResult>> _processFileAsync;
        private readonly IFileService _fileService;
        private readonly IPlatformFileService _platformFileService;
        private readonly ITaskRunner _taskRunner;
        private readonly IApplicationSettings _applicationSettings;
        /// <summary>
        /// Optional label for the transition debug log; null is allowed.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Non-null only from a StartWatching call until StopWatchingForFiles; used in
        /// DownloadingFromCloud and NotFound.
        /// </summary>
        private FileAppearanceWatcher _fileAppearanceWatcher;
        /// <summary>
        /// One-shot timer that delays a cloud download; created on entering AvailableInCloud and
        /// disposed on leaving it.
        /// </summary>
        private Timer _preDownloadTimer;

        private bool _isBusy;
        /// <summary>
        /// Source for the processing delegate in flight, kept so CancelLoad can cancel it; null
        /// when nothing is processing or after CancelLoad has cleared it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public event EventHandler LoadStarted;
        public event EventHandler<EventArgs<FileLoadResult>> LoadAttemptComplete;
        public event EventHandler<EventArgs<string>> MessageChanged;
        public event EventHandler<EventArgs<bool>> IsBusyChanged;
        public event EventHandler<EventArgs<FileLoaderVisibleState>> VisibleStateChanged;

        /// <summary>
        /// Starts in Initial. Nothing transitions into Loading or Complete directly; they group
        /// substates so that shared triggers and entry and exit actions apply to each of them.
        /// </summary>
        private readonly StateMachine<FileLoaderState, FileLoadTrigger> _stateMachine = new StateMachine<FileLoaderState, FileLoadTrigger>(FileLoaderState.Initial);
        
        public FileLoader(string filePath,
            Func<CancellationToken, Task<FileProcessingResult>> processFileAsync,
            IFileService fileService,
            IPlatformFileService platformFileService,
            ITaskRunner taskRunner,
            IApplicationSettings applicationSettings,
            string name = null)
        {
            _localFilePath = filePath;
            _cloudFilePath = platformFileService.GetCloudPath(_localFilePath);
            _processFileAsync = processFileAsync;
            _fileService = fileService;
            _platformFileService = platformFileService;
            _taskRunner = taskRunner;
            _applicationSettings = applicationSettings;
            _name = name;

            ConfigureStateMachine();
        }

        private void ConfigureStateMachine()
        {
            _stateMachine.OnTransitioned(StateMachineOnTransitioned);

            // A trigger that is neither permitted nor ignored in the current state is logged as an
            // error instead of throwing, e.g. Reload fired while in Initial.
            _stateMachine.OnUnhandledTrigger((state, trigger) =>
            {
                var message = $"Unhandled trigger {trigger} in state {state}.";
                Log.Instance.Error(message);
            });
            
            // Initial
            _stateMachine.Configure(FileLoaderState.Initial)
                .OnEntry(EnterInitial)
                .Permit(FileLoadTrigger.LoadRequested, FileLoaderState.CheckingExistence)
                .Ignore(FileLoadTrigger.CancelLoad) // this can be fired because of a race condition
                .Ignore(FileLoadTrigger.Processed); // this can be fired because of a race condition

            // Loading:
            _stateMachine.Configure(FileLoaderState.Loading)
                .OnEntry(EnterLoading)
                .OnExit(ExitLoading)
                .Permit(FileLoadTrigger.CancelLoad, FileLoaderState.Initial)
                .Ignore(FileLoadTrigger.LoadRequested);

            // Entering from Initial first enters Loading, which raises LoadStarted;
            // EnterCheckingExistence then fires its next trigger at once, so the machine does not
            // rest here.
            _stateMachine.Configure(FileLoaderState.CheckingExistence)
                .SubstateOf(FileLoaderState.Loading)
                .OnEntry(EnterCheckingExistence)
                .Permit(FileLoadTrigger.NotFound, FileLoaderState.NotFound)
                .Permit(FileLoadTrigger.FoundInFileSystem, FileLoaderState.CheckingAccess)
                .Permit(FileLoadTrigger.FoundInCloud, FileLoaderState.AvailableInCloud);

            // CancelLoad during the wait is permitted by Loading and disposes the timer on exit,
            // so no download is requested.
            _stateMachine.Configure(FileLoaderState.AvailableInCloud)
                .SubstateOf(FileLoaderState.Loading)
                .OnEntry(EnterAvailableInCloud)
                .OnExit(ExitAvailableInCloud)
                .Permit(FileLoadTrigger.PreDownloadTimeoutExpired, FileLoaderState.DownloadingFromCloud);

            _stateMachine.Configure(FileLoaderState.DownloadingFromCloud)
                .SubstateOf(FileLoaderState.Loading)
                .OnEntry(EnterDownloadingFromCloud)
                .OnExit(ExitDownloadingFromCloud)
                .Permit(FileLoadTrigger.Appeared, FileLoaderState.CheckingAccess);

            _stateMachine.Configure(FileLoaderState.CheckingAccess)
                .SubstateOf(FileLoaderState.Loading)
                .OnEntry(EnterCheckingAccess)
                .Permit(FileLoadTrigger.Accessible, FileLoaderState.Processing)
                .Permit(FileLoadTrigger.Inaccessible, FileLoaderState.LoadFailed);

            // Leaving by Processed, ProcessingFailed or CancelLoad runs ExitProcessing, which
            // drops any pending loading indicator.
            _stateMachine.Configure(FileLoaderState.Processing)
                .SubstateOf(FileLoaderState.Loading)
                .OnEntryAsync(EnterProcessingAsync)
                .OnExit(ExitProcessing)
                .Permit(FileLoadTrigger.Processed, FileLoaderState.Loaded)
                .Permit(FileLoadTrigger.ProcessingFailed, FileLoaderState.LoadFailed); // e.g. not recognised format

            // Complete:
            _stateMachine.Configure(FileLoaderState.Complete)
                .OnEntry(EnterComplete)
                .Permit(FileLoadTrigger.Reload, FileLoaderState.CheckingExistence)
                .Ignore(FileLoadTrigger.CancelLoad)
                .Ignore(FileLoadTrigger.LoadRequested);

            // Appeared or PathChanged restarts at CheckingExistence, which re-enters Loading and
            // raises LoadStarted again.
            _stateMachine.Configure(FileLoaderState.NotFound)
                .SubstateOf(FileLoaderState.Complete)
                .OnEntry(EnterNotFound)
                .OnExit(ExitNotFound)
                .Permit(FileLoadTrigger.Appeared, FileLoaderState.CheckingExistence)
                .Permit(FileLoadTrigger.PathChanged, FileLoaderState.CheckingExistence);

            _stateMachine.Configure(FileLoaderState.Loaded)
                .SubstateOf(FileLoaderState.Complete)
                .OnEntry(EnterLoaded);

            // Has no trigger of its own: only Reload, inherited from Complete, leaves LoadFailed.
            _stateMachine.Configure(FileLoaderState.LoadFailed)
                .SubstateOf(FileLoaderState.Complete)
                .OnEntry(EnterLoadFailed)
                .OnExit(ExitLoadFailed);
        }

        /// <summary>
        /// Logs every transition, chained ones included, under the loader's name.
        /// </summary>
        private void StateMachineOnTransitioned(StateMachine<FileLoaderState, FileLoadTrigger>.Transition transition)
        {
            Log.Instance.Debug(_name, $"Transition: Trigger = {transition.Trigger}, Source = {transition.Source}, Destination = {transition.Destination}");
        }

        #region State: Initial
        
        private void EnterInitial()
        {
        }
        #endregion

        #region State: Loading

        private void EnterLoading()
        {
            // Raised once per entry into Loading; moving between its substates does not raise it
            // again.
            LoadStarted?.Invoke(this, System.EventArgs.Empty);
        }

        private void ExitLoading()
        {
            // Runs on every way out of Loading, CancelLoad included, so the busy flag set while
            // downloading or by the loading indicator is cleared.
            IsBusy = false;
        }
        #endregion

        #region State: CheckingExistence

        private void EnterCheckingExistence()
        {
            // A file on disk goes straight to the access check; the cloud is asked only when the
            // file is absent locally.
            if (FileExists())
            {
                _stateMachine.Fire(FileLoadTrigger.FoundInFileSystem);
            }
            else if (_platformFileService.FileExistsInCloud(_localFilePath))
            {
                _stateMachine.Fire(FileLoadTrigger.FoundInCloud);
            }
            else
            {
                _stateMachine.Fire(FileLoadTrigger.NotFound);
            }
        }

        #endregion
        
        #region State: AvailableInCloud

        private void EnterAvailableInCloud()
        {
            // DownloadingFromCloud replaces this message once the timer fires.
            Message = "File found in cloud...";
            VisibleState = FileLoaderVisibleState.Cloud;

            // The timer callback fires the trigger synchronously from the timer's own thread.
            StartPreDownloadTimer(() => _stateMachine.Fire(FileLoadTrigger.PreDownloadTimeoutExpired));
        }
        
        private void ExitAvailableInCloud()
        {
            VisibleState = FileLoaderVisibleState.None;

            StopPreDownloadTimer();
        }
        #endregion

        #region State: DownloadingFromCloud

        private void EnterDownloadingFromCloud()
        {
            IsBusy = true;
            Message = "Downloading from the cloud...";
            VisibleState = FileLoaderVisibleState.Cloud;

            // Watching starts before the download is requested, so a file that lands right after
            // the request still fires Appeared.
            StartWatchingForLocalFile(async () => await _stateMachine.FireAsync(FileLoadTrigger.Appeared));
            _platformFileService.RequestDownloadFromCloud(_localFilePath);
        }

        private void ExitDownloadingFromCloud()
        {
            Message = "";
            VisibleState = FileLoaderVisibleState.None;

            // Dropping the watcher lets NotFound later build a new one with its own paths.
            StopWatchingForFiles();
        }
        #endregion

        #region State: CheckingAccess

        private void EnterCheckingAccess()
        {
            // An unreadable file reaches LoadFailed with the access advice set below; only a
            // passing read check leads to Processing.
            if (IsAccessible())
            {
                _stateMachine.Fire(FileLoadTrigger.Accessible);
            }
            else
            {
                Message = $"Cannot access {_localFilePath}{Environment.NewLine}{Environment.NewLine}{UserStrings.FileLocationAccessAdviceSentence}";
                _stateMachine.Fire(FileLoadTrigger.Inaccessible);
            }
        }
        #endregion

        #region State: Processing

        private async Task EnterProcessingAsync()
        {
            // Started before the delegate runs, so the indicator appears only if processing
            // outlasts the pause.
            StartLoadingIndicator();
            FileProcessingResult result;

            using (var cts = new CancellationTokenSource())
            {
                // Published for CancelLoad; the using block disposes the source once the delegate
                // returns.
                _cancellationTokenSource = cts;
                result = await _processFileAsync(cts.Token);

                // Clears the field only if it still holds this source; CancelLoad may already have
                // set it to null.
                if (ReferenceEquals(_cancellationTokenSource, cts))
                {
                    _cancellationTokenSource = null;
                }
            }

            // If CancelLoad ran in the meantime, the machine is already in Initial, which ignores
            // a late Processed.
            switch (result.Outcome)
            {
                case ProcessingOutcome.Succeeded:
                    await _stateMachine.FireAsync(FileLoadTrigger.Processed);
                    break;
                case ProcessingOutcome.Failed:
                    await _stateMachine.FireAsync(FileLoadTrigger.ProcessingFailed);
                    break;
                // Canceled fires nothing; leaving Processing is up to the CancelLoad trigger,
                // which CancelLoad fires itself.
                case ProcessingOutcome.Canceled:
                    // Do nothing
                    break;
            }
        }

        private void ExitProcessing()
        {
            // Dropping the pending indicator means a quick load never shows Loading...: 200 ms of
            // processing shows nothing, while 2 s shows it from 500 ms until this exit.
            CancelLoadingIndicator();
            IsBusy = false;
            Message = "";
            VisibleState = FileLoaderVisibleState.None; // This is a brief moment that we will not be visible, so hide us
        }
        #endregion

        #region State: Complete

        private void EnterComplete()
        {
        }
        #endregion

        #region State: NotFound

        private void EnterNotFound()
        {
            VisibleState = FileLoaderVisibleState.Alert;
            Message = "File not found.";

            // Watches both the local and cloud paths, so the file appearing by either route fires
            // Appeared.
            StartWatchingForLocalOrCloudFile(async () => await _stateMachine.FireAsync(FileLoadTrigger.Appeared));

            // Failure is reported while the watcher keeps running; a later Appeared restarts the
            // load without a new request.
            LoadAttemptComplete?.Invoke(this, 
                new EventArgs<FileLoadResult>(FileLoadResult.Failed(Message)));
        }

        private void ExitNotFound()
        {
            VisibleState = FileLoaderVisibleState.None;

            StopWatchingForFiles();
        }
        #endregion

        #region State: Loaded

        private void EnterLoaded()
        {
            Message = "";

            LoadAttemptComplete?.Invoke(this, 
                new EventArgs<FileLoadResult>(FileLoadResult.Succeeded()));
        }
        #endregion

        #region State: LoadFailed

        /// <summary>
        /// A file that cannot be read keeps the access advice that CheckingAccess set.
        /// </summary>
        private void EnterLoadFailed(StateMachine<FileLoaderState, FileLoadTrigger>.Transition transition)
        {
            if (transition.Trigger != FileLoadTrigger.Inaccessible)
            {
                Message = $"{_localFilePath} cannot be loaded.{Environment.NewLine}It may have an unsupported format.";
            }
            // The alert stays until Reload leaves LoadFailed and its exit resets it.
            VisibleState = FileLoaderVisibleState.Alert;
            
            LoadAttemptComplete?.Invoke(this, 
                new EventArgs<FileLoadResult>(FileLoadResult.Failed(Message)));
        }

        private void ExitLoadFailed()
        {
            VisibleState = FileLoaderVisibleState.None;
        }
        #endregion

        /// <summary>
        /// Loads that finish processing within this pause show no indicator.
        /// </summary>
        private static readonly TimeSpan _loadingIndicatorDisplayPause = TimeSpan.FromMilliseconds(500);
        
        private void StartLoadingIndicator()
        {
            // Display the "Loading..." message and indicator only if we reach a certain point in the file-loading process.
            // We don't want to display the message and indicator for a very brief time in circumstances when the load 
            // is successful and fast.

            // Cancels any earlier pending indicator, so at most one delay is in flight. The source
            // is stored before the task starts, so an ExitProcessing that comes first cancels it.
            CancelLoadingIndicator();
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            _loadingIndicatorCancellationTokenSource = cts;

            Task.Run(async () =>
            {
                using (cts)
                {
                    try
                    {
                        // Because the token is passed in, a cancel during the delay throws
                        // TaskCanceledException and ends the task without showing anything.
                        await Task.Delay(_loadingIndicatorDisplayPause, token);
                    }
                    catch (TaskCanceledException)
                    {
                        return;
                    }

                    if (token.IsCancellationRequested) // Check, in case it was cancelled from the delay then suppressed
                    {
                        return;
                    }

                    // We set these properties here, in a delay, because we don't want to flash the "Loading..."
                    // message and busy indicator if loading is very quick.
                    Message = "Loading...";
                    IsBusy = true;
                    VisibleState = FileLoaderVisibleState.Loading;

                    // Clears the field only if no newer indicator source has replaced it.
                    if (ReferenceEquals(_loadingIndicatorCancellationTokenSource, cts))
                    {
                        _loadingIndicatorCancellationTokenSource = null;
                    }
                }
            }).FireAndForget();
        }

        /// <summary>
        /// Runs from the state machine; the indicator task only clears the field when it is done
        /// with it. The field is not locked.
        /// </summary>
        void CancelLoadingIndicator()
        {
            _loadingIndicatorCancellationTokenSource?.Cancel();
            _loadingIndicatorCancellationTokenSource?.Dispose();
            _loadingIndicatorCancellationTokenSource = null;
        }

        /// <summary>
        /// Acts only from Initial; Loading and Complete both ignore LoadRequested, so a second call
        /// does nothing.
        /// </summary>
        public async Task LoadAsync()
        {
            await _stateMachine.FireAsync(FileLoadTrigger.LoadRequested);
        }

        public void CancelLoad()
        {
            // We do not use `await`, because we don't need to wait for the load to cancel. We've been asked to
            // go back to the start state, which we will do synchronously upon trigger below. We may receive a
            // "Processed" trigger afterwards, which we will ignore.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = null;
            // From a Loading substate this runs the substate's exit, then ExitLoading, then lands
            // in Initial; Initial and Complete ignore it.
            _stateMachine.Fire(FileLoadTrigger.CancelLoad);
        }

        /// <summary>
        /// Permitted only in Complete states; it returns to CheckingExistence through Loading,
        /// raising LoadStarted again. From Initial or Loading it is unhandled and only logged.
        /// </summary>
        public async Task ReloadAsync()
        {
            await _stateMachine.FireAsync(FileLoadTrigger.Reload);
        }

        #region Properties displayed for indicating the state

        private string _message = "";
        public string Message
        {
            get => _message;
            private set
            {
                // Events fire only on a real change, e.g. setting "" when the message is already
                // empty raises nothing.
                if (_message == value) return;
                _message = value;
                MessageChanged?.Invoke(this, new EventArgs<string>(_message));
            }
        }
        
        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                IsBusyChanged?.Invoke(this, new EventArgs<bool>(_isBusy));
            }

        }

        private FileLoaderVisibleState _visibleState;
        public FileLoaderVisibleState VisibleState
        {
            get => _visibleState;
            private set
            {
                if (_visibleState == value) return;
                _visibleState = value;
                VisibleStateChanged?.Invoke(this, new EventArgs<FileLoaderVisibleState>(_visibleState));
            }
        }
        #endregion

        /// <summary>
        /// Pending indicator source; set by StartLoadingIndicator, and cleared by
        /// CancelLoadingIndicator or by the indicator task after it shows the indicator.
        /// </summary>
        private CancellationTokenSource _loadingIndicatorCancellationTokenSource;

        private bool FileExists() => 
            _fileService.FileExists(_localFilePath);

        private void StartPreDownloadTimer(Action action)
        {
            // Allow some time before downloading from the cloud, in case the user has selected "Keep Downloaded"
            _preDownloadTimer = new Timer
            {
                Interval = _applicationSettings.PreCloudFileDownloadInterval.TotalMilliseconds,
                AutoReset = false
            };
            // AutoReset is false, so Elapsed runs the action once after the configured interval,
            // on a thread-pool thread.
            _preDownloadTimer.Elapsed += (s, e) => { action(); };
            _preDownloadTimer.Start();
        }

        private void StopPreDownloadTimer()
        {
            // Disposing stops the timer; the null lets the next AvailableInCloud entry create a
            // fresh one.
            _preDownloadTimer?.Dispose();
            _preDownloadTimer = null;
        }

        private void StartWatchingForLocalFile(Action onComplete)
        {
            StartWatchingForFiles(onComplete, _localFilePath);
        }

        private void StartWatchingForLocalOrCloudFile(Action onComplete)
        {
            StartWatchingForFiles(onComplete, _localFilePath, _cloudFilePath);
        }

        /// <summary>
        /// An existing watcher is reused as is, keeping the paths and callback it was built with;
        /// the given ones take effect only when none exists.
        /// </summary>
        private void StartWatchingForFiles(Action onComplete, params string[] filePaths)
        {
            if (_fileAppearanceWatcher == null)
            {
                _fileAppearanceWatcher = FileAppearanceWatcher.Any(filePaths);
                _fileAppearanceWatcher.Exists += (s, e) =>
                {
                    onComplete();
                };
            }

            _fileAppearanceWatcher.Start();
        }

        private void StopWatchingForFiles()
        {
            _fileAppearanceWatcher?.Stop();
            _fileAppearanceWatcher?.Dispose();
            _fileAppearanceWatcher = null;
        }

        private bool IsAccessible()
        {
            return _fileService.HasReadAccess(_localFilePath);
        }
    }
}
