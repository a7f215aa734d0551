/*
 * Runs a record session as a state machine and re-raises each new state name as StateChanged for
 * the view side. From Idle, Initiate with a track selected goes to ShowingIntro, or straight to
 * GettingFormat when the intro is skipped. Continue leads on to AwaitingCapture; the track
 * starting to play moves to Capturing and stopping moves to Saving, which returns to Idle once the
 * file is handled. Cancel returns to Idle from the intro, format, awaiting and capturing states.
 * Capturing records into a timestamped temporary file, and Saving asks for a destination, moves
 * the file there and then deletes the temporary one.
 */
using Playable.Application.Files;
using Playable.Application.States;
using Playable.Application.Track;
using Playable.Application.Users;
using System;
using System.Linq;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.Export;
using Playable.Application.Settings;
using Playable.Domain;
using Playable.Common.Logging;

namespace Playable.Application.RecordSession
{
    using System.IO;

    internal class RecordSessionViewModel : IRecordSessionViewModel
    {
        public event EventHandler<EventArgs<string>> StateChanged;

        public RecordSessionViewModel(
            IFileService fileService,
            IUserSettingsProvider userSettingsProvider,
            IUserDialogService userDialogService,
            IExportFormatProvider exportFormatProvider,
            IExportSettings exportSettings)
        {
            // The machine is built and set to Idle before this constructor returns, so no handler
            // is attached yet to StateChanged when that first state is entered.
            InitializeStateMachine();

            _fileService = fileService;
            _userSettingsProvider = userSettingsProvider;
            _userDialogService = userDialogService;
            _exportFormatProvider = exportFormatProvider;

            // Assigned after _userSettingsProvider because the setter writes the value into the
            // user settings.
            SelectedFileTypeExtension = exportSettings.LastUsedExportFileTypeExtensionOrDefault;
        }

        public ITrackViewModel TrackViewModel
        {
            private get => _trackViewModel;
            set
            {
                // Reassigning the same track leaves a session in progress untouched.
                if (_trackViewModel == value)
                {
                    return;
                }
                // Detached before the cancel, so play-state changes from the track being left no
                // longer reach the state machine.
                RemoveEventHandlers(_trackViewModel);
                // Switching tracks cancels the session in progress. From Capturing this also
                // ends the capture on the track being left and deletes the temporary capture file.
                _stateMachine.ProcessEvent(Events.Cancel, null);
                // Replaced only after the cancel, which therefore acts on the old track.
                _trackViewModel = value;
                AddEventHandlers(_trackViewModel);
            }
        }

        private void RemoveEventHandlers(ITrackViewModel trackViewModel)
        {
            if (trackViewModel == null)
            {
                return;
            }
            trackViewModel.PlayStateChanged -= TrackViewModelOnPlayStateChanged;
        }

        private void AddEventHandlers(ITrackViewModel trackViewModel)
        {
            if (trackViewModel == null)
            {
                return;
            }
            trackViewModel.PlayStateChanged += TrackViewModelOnPlayStateChanged;
        }

        private bool TrackIsSelected => TrackViewModel != null;
        private bool SkipIntro => _userSettingsProvider.Settings.SkipRecordSessionIntro;

        public void Initiate()
        {
            _stateMachine.ProcessEvent(Events.Initiate, null);
        }

        public void Continue()
        {
            _stateMachine.ProcessEvent(Events.Continue, null);
        }

        public void Cancel()
        {
            _stateMachine.ProcessEvent(Events.Cancel, null);
        }

        public string[] FilenameExtensions => _exportFormatProvider.FileTypeExtensions;

        public string SelectedFileTypeExtension
        {
            get => _selectedFileTypeExtension;
            set
            {
                // An unchanged value does not rewrite the settings.
                if (_selectedFileTypeExtension == value)
                {
                    return;
                }
                _selectedFileTypeExtension = value;
                // The stored format is replaced by a new one carrying only the extension.
                _userSettingsProvider.Settings.LastUsedExportAudioFormat = new AudioFormat
                {
                    FileTypeExtension = _selectedFileTypeExtension
                };
            }
        }

        private void TrackViewModelOnPlayStateChanged(object sender, PlayStateChangedEventArgs e)
        {
            // Any play state other than Playing counts as stopped.
            _stateMachine.ProcessEvent(e.PlayState == PlayState.Playing ? Events.PlayStarted : Events.PlayStopped, null);
        }

        private void SaveCapturedFile()
        {
            // Nothing was captured, so there is no dialog and no file to delete.
            if (_capturedTempFilePath == null)
                return;

            bool done = false;

            try
            {
                var defaultFilePath = GetDefaultExportFilePath();

                string savedFilePath = null;

                // A failed move warns and asks again with the same default path. The loop ends on
                // a successful move, or when the dialog returns null, which skips the directory
                // update below but still cleans up.
                while (!done)
                {
                    savedFilePath = _fileService.GetSaveAsFilePathOrNull(SelectedFileType, defaultFilePath);
                    if (savedFilePath == null)
                    {
                        return;
                    }
                    done = MoveCapturedFile(savedFilePath);
                }

                // Reached only after a successful move; this folder becomes the default for the
                // next export.
                _userSettingsProvider.Settings.LastUsedExportDirectory = Path.GetDirectoryName(savedFilePath);
            }
            finally
            {
                // Deletes the temporary file whether it was saved, the dialog was cancelled or an
                // exception escaped.
                CleanupCapture();
            }
        }

        private void CleanupCapture()
        {
            _fileService.DeleteFile(_capturedTempFilePath);
            // Cleared so a later SaveCapturedFile returns at once.
            _capturedTempFilePath = null;
        }

        private string GetDefaultExportFilePath()
        {
            var directoryPath = _userSettingsProvider.Settings.LastUsedExportDirectory;
            if (directoryPath == null)
            {
                // With no remembered export folder, the default is the track's own folder.
                directoryPath = Path.GetDirectoryName(TrackViewModel.FilePath);
            }
            // For a track named song.mp3 and a selected type with extension wav this gives "song
            // recorded session.wav".
            var recordedFilename = $"{Path.GetFileNameWithoutExtension(TrackViewModel.Filename)} recorded session.{SelectedFileType.Extension}";
            return Path.Combine(directoryPath, recordedFilename);
        }

        private bool MoveCapturedFile(string targetFilePath)
        {
            try
            {
                _fileService.MoveFile(_capturedTempFilePath, targetFilePath, true);
            }
            catch (Exception e)
            {
                // Failures are logged and shown, then reported as false so SaveCapturedFile asks
                // again.
                Log.Instance.Error(e);
                _userDialogService.WarnModal($"Unable to save the file at {targetFilePath}.");
                return false;
            }
            return true;
        }

        private void InitializeStateMachine()
        {
            _stateMachine = new StateMachine();

            // The two Initiate transitions exclude each other through SkipIntro, and neither
            // applies without a selected track.
            _stateMachine.Add(new State(RecordSessionStates.Idle)
                .AddTransition(Events.Initiate, condition: x => TrackIsSelected && !SkipIntro, destinationState: RecordSessionStates.ShowingIntro)
                .AddTransition(Events.Initiate, condition: x => TrackIsSelected && SkipIntro, destinationState: RecordSessionStates.GettingFormat));

            _stateMachine.Add(new State(RecordSessionStates.ShowingIntro)
                .AddTransition(Events.Continue, RecordSessionStates.GettingFormat)
                .AddTransition(Events.Cancel, RecordSessionStates.Idle));

            _stateMachine.Add(new State(RecordSessionStates.GettingFormat)
                .AddTransition(Events.Continue, RecordSessionStates.AwaitingCapture)
                .AddTransition(Events.Cancel, RecordSessionStates.Idle));

            _stateMachine.Add(new State(RecordSessionStates.AwaitingCapture)
                .AddTransition(Events.PlayStarted, RecordSessionStates.Capturing)
                .AddTransition(Events.Cancel, RecordSessionStates.Idle));

            // Cancel here first runs CancelCaptureInstruction, which stops the capture and deletes
            // its temporary file, then returns to Idle.
            _stateMachine.Add(new State(RecordSessionStates.Capturing).AddEntryAction(CapturingStateEntry)
                .AddTransition(Events.PlayStopped, RecordSessionStates.Saving)
                .AddTransition(Events.Cancel, CancelCaptureInstruction, RecordSessionStates.Idle));

            // Saving has only SavingDone, which its own entry action raises once the save dialog
            // has finished.
            _stateMachine.Add(new State(RecordSessionStates.Saving).AddEntryAction(SavingStateEntry)
                .AddTransition(Events.SavingDone, RecordSessionStates.Idle));

            _stateMachine.StateChanged += StateMachineOnStateChanged;
            _stateMachine.SetState(RecordSessionStates.Idle);
        }

        private void StateMachineOnStateChanged(object sender, EventArgs<string> e)
        {
            StateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Single throws InvalidOperationException unless exactly one export file type has the
        /// selected extension.
        /// </summary>
        private FileType SelectedFileType => _exportFormatProvider.FileTypes.Single(x => x.Extension == SelectedFileTypeExtension);

        private void StartCapture()
        {
            // The path is stored before capture starts so that Saving or a cancel can find the
            // file.
            _capturedTempFilePath = GetTempFilePath();
            TrackViewModel.StartCapture(_capturedTempFilePath);
        }

        private void EndCapture()
        {
            TrackViewModel.EndCapture();
            TrackViewModel.Stop();
        }

        private string GetTempFilePath()
        {
            var path = Path.GetTempPath();
            // A UTC timestamp down to milliseconds keeps successive capture files apart, and the
            // extension follows the current selection.
            var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss_fff");
            var filename = $"PlayableCapture_{timestamp}.{SelectedFileTypeExtension}";
            return Path.Combine(path, filename);
        }

        private void CapturingStateEntry(object data)
        {
            StartCapture();
        }

        private void SavingStateEntry(object data)
        {
            EndCapture();
            SaveCapturedFile();

            // Raised from inside the entry action, after the save has finished, to leave Saving
            // for Idle.
            _stateMachine.ProcessEvent(Events.SavingDone, null);
        }

        private void CancelCaptureInstruction(object data)
        {
            // Capture ends before the temporary file is deleted, so nothing goes on writing to it.
            TrackViewModel.EndCapture();
            CleanupCapture();
        }

        private readonly IFileService _fileService;
        private readonly IUserSettingsProvider _userSettingsProvider;
        private readonly IUserDialogService _userDialogService;
        private readonly IExportFormatProvider _exportFormatProvider;

        private StateMachine _stateMachine;
        private ITrackViewModel _trackViewModel;
        private string _capturedTempFilePath;
        private string _selectedFileTypeExtension;

        private static class Events
        {
            /// <summary>
            /// nameof makes each event string equal to its member name, so Initiate is "Initiate".
            /// </summary>
            public const string Initiate = nameof(Events.Initiate);
            public const string Continue = nameof(Events.Continue);
            public const string Cancel = nameof(Events.Cancel);
            public const string PlayStarted = nameof(Events.PlayStarted);
            public const string PlayStopped = nameof(Events.PlayStopped);
            public const string SavingDone = nameof(Events.SavingDone);
        }
    }
}
