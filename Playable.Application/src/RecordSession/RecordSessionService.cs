/*
 * Turns the record-session view model's state changes into dialogs and overlays. Each state name
 * maps to one entry and one exit action, and on every StateChanged the previous state's exit
 * action runs before the new state's entry action. Entry actions open the intro dialog, the format
 * dialog or a capture overlay. The user's answers call Continue or Cancel on the view model, which
 * moves its state machine and raises StateChanged again. Overlays are kept in fields so that a
 * later state can close them.
 */
using Playable.Application.Users;

namespace Playable.Application.RecordSession
{
    using Playable.Application.Events;
    using Settings;
    using System;
    using System.Collections.Generic;

    public class RecordSessionService : IRecordSessionService
    {
        public RecordSessionService(IRecordSessionViewFactory recordSessionViewFactory, IRecordSessionViewModel recordSessionViewModel, IUserSettingsProvider userSettingsProvider)
        {
            _recordSessionViewModel = recordSessionViewModel;
            _recordSessionViewFactory = recordSessionViewFactory;
            _userSettingsProvider = userSettingsProvider;

            // The action tables are built before subscribing, so they exist when the first
            // StateChanged arrives.
            InitializeStateActions();

            _recordSessionViewModel.StateChanged += RecordSessionViewModelOnStateChanged;
        }

        private void InitializeStateActions()
        {
            // Every state name needs a key in both tables, because the indexer lookups in the
            // state-change handler throw KeyNotFoundException for a missing one.
            _stateEntryActions = new Dictionary<string, Action>
            {
                { RecordSessionStates.Idle, HandleIdleStateEntry },
                { RecordSessionStates.ShowingIntro, HandleShowingIntroStateEntry },
                { RecordSessionStates.GettingFormat, HandleGettingFormatStateEntry },
                { RecordSessionStates.AwaitingCapture, HandleAwaitingCaptureStateEntry },
                { RecordSessionStates.Capturing, HandleCapturingStateEntry },
                { RecordSessionStates.Saving, HandleSavingStateEntry },
            };
            _stateExitActions = new Dictionary<string, Action>
            {
                { RecordSessionStates.Idle, HandleIdleStateExit },
                { RecordSessionStates.ShowingIntro, HandleShowingIntroStateExit },
                { RecordSessionStates.GettingFormat, HandleGettingFormatStateExit },
                { RecordSessionStates.AwaitingCapture, HandleAwaitingCaptureStateExit },
                { RecordSessionStates.Capturing, HandleCapturingStateExit },
                { RecordSessionStates.Saving, HandleSavingStateExit },
            };
        }

        private void HandleIdleStateEntry()
        {
        }

        private void HandleIdleStateExit()
        {
        }

        private void HandleShowingIntroStateEntry()
        {
            ShowIntro();
        }

        private void HandleShowingIntroStateExit()
        {
        }

        private void HandleGettingFormatStateEntry()
        {
            ShowGetFormat();
        }

        private void HandleGettingFormatStateExit()
        {
        }

        private void HandleAwaitingCaptureStateEntry()
        {
            ShowAwaitCapture();
        }

        private void HandleAwaitingCaptureStateExit()
        {
            // Closed on every exit, so a cancel (as when the track changes) does not leave it up.
            _awaitingCaptureOverlay?.Close();
        }

        private void HandleCapturingStateEntry()
        {
            ShowCapturing();
        }

        private void HandleCapturingStateExit()
        {
        }

        private void HandleSavingStateEntry()
        {
            HideCapturing();
        }

        private void HandleSavingStateExit()
        {
        }

        private void ShowIntro()
        {
            // Matches the view model, whose Initiate goes straight to GettingFormat while this
            // setting is on.
            if (_userSettingsProvider.Settings.SkipRecordSessionIntro)
                return;

            _introDialog = _recordSessionViewFactory.CreateNewIntroDialog();

            _introDialog.ShowModal(response =>
            {
                if (response != UserDialogResponse.Ok)
                {
                    _recordSessionViewModel.Cancel();
                    return;
                }

                // The skip choice is stored only on Ok; a cancelled intro leaves the setting as it
                // was.
                _userSettingsProvider.Settings.SkipRecordSessionIntro = _introDialog.SkipIntro;

                _recordSessionViewModel.Continue();
            });
        }

        private void ShowGetFormat()
        {
            _getAudioFormatDialog = _recordSessionViewFactory.CreateNewGetAudioFormatDialog(
                _recordSessionViewModel.FilenameExtensions,
                _recordSessionViewModel.SelectedFileTypeExtension);

            _getAudioFormatDialog.ShowModal(response =>
            {
                if (response != UserDialogResponse.Ok)
                {
                    _recordSessionViewModel.Cancel();
                    return;
                }

                // Written back before Continue so the choice is in place when later states use it,
                // such as for the temporary capture file's extension. The view model's setter also
                // records it as the last-used export format.
                _recordSessionViewModel.SelectedFileTypeExtension = _getAudioFormatDialog.SelectedFilenameExtension;

                _recordSessionViewModel.Continue();
            });
        }

        private void ShowAwaitCapture()
        {
            _awaitingCaptureOverlay = _recordSessionViewFactory.CreateNewAwaitingCaptureOverlay();
            // Cancelling the overlay sends Cancel, which from AwaitingCapture returns to Idle;
            // that state's exit action then closes the overlay.
            _awaitingCaptureOverlay.Cancelled += (s, e) => _recordSessionViewModel.Cancel();
            _awaitingCaptureOverlay.Show();
        }

        private void ShowCapturing()
        {
            // Playback has started, so the waiting overlay is closed before the capturing one
            // opens.
            _awaitingCaptureOverlay?.Close();

            _capturingOverlay = _recordSessionViewFactory.CreateNewCapturingOverlay();
            _capturingOverlay.Cancelled += (s, e) => _recordSessionViewModel.Cancel();
            _capturingOverlay.Show();
        }

        private void HideCapturing()
        {
            // Closed on entering Saving, once playback has stopped.
            _capturingOverlay?.Close();
        }

        private void RecordSessionViewModelOnStateChanged(object sender, EventArgs<string> e)
        {
            // _currentState stays null until this handler first runs. The view model sets Idle in
            // its own constructor, before this subscription, so the first change seen here has no
            // exit action to run.
            if (_currentState != null)
            {
                _stateExitActions[_currentState]?.Invoke();
            }
            _currentState = e.Value;
            _stateEntryActions[_currentState]?.Invoke();
        }

        public void StartInteraction()
        {
            // Without a selected track neither Initiate transition in the view model applies.
            _recordSessionViewModel.Initiate();
        }

        private readonly IRecordSessionViewFactory _recordSessionViewFactory;
        private readonly IRecordSessionViewModel _recordSessionViewModel;
        private readonly IUserSettingsProvider _userSettingsProvider;

        private Dictionary<string, Action> _stateEntryActions;
        private Dictionary<string, Action> _stateExitActions;

        private string _currentState;
        private IAwaitingCaptureOverlay _awaitingCaptureOverlay;
        private ICapturingOverlay _capturingOverlay;
        private IRecordSessionIntroDialog _introDialog;
        private IGetAudioFormatDialog _getAudioFormatDialog;
    }
}
