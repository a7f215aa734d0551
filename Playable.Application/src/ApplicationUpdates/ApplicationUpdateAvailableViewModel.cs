/*
 * Backs a short-lived prompt announcing one available version. The constructor sets the message,
 * and Shown starts a timeout timer taken from the settings. Either the timer elapsing or a change
 * to UserAction ends in Close, which disposes the timer and raises Closed. A user choice also
 * raises UserResponded with the version and action before closing.
 */
using System;
using Playable.Application.Events;
using Playable.Application.Settings;
using Playable.Common.Timers;

namespace Playable.Application.ApplicationUpdates
{
    public class ApplicationUpdateAvailableViewModel : IApplicationUpdateAvailableViewModel
    {
        private readonly ITimerFactory _timerFactory;
        private readonly IApplicationSettings _applicationSettings;
        private ITimer _timer;
        private readonly Version _availableVersion;
        public event EventHandler<EventArgs<string>> MessageChanged;
        public event EventHandler<EventArgs<ApplicationUpdateAvailableUserResponse>> UserResponded;
        public event EventHandler Closed;

        public ApplicationUpdateAvailableViewModel(ITimerFactory timerFactory, IApplicationSettings applicationSettings,
            Version availableVersion)
        {
            _timerFactory = timerFactory;
            _applicationSettings = applicationSettings;
            _availableVersion = availableVersion;
            // This sets Message during construction, before anyone can subscribe. A view must
            // therefore read Message itself instead of waiting for MessageChanged.
            UpdateMessage();
        }

        private void UpdateMessage()
        {
            Message = $"Playable {_availableVersion} is available";
        }

        private string _message;

        public string Message
        {
            get => _message;
            set
            {
                if (_message == value)
                {
                    return;
                }
                _message = value;
                MessageChanged?.Invoke(this, new EventArgs<string>(_message));
            }
        }

        private ApplicationUpdateAvailableUserAction _userAction;

        public ApplicationUpdateAvailableUserAction UserAction
        {
            get => _userAction;
            set
            {
                // The field starts at the enum's default value, so assigning that value reports
                // nothing and does not close the prompt.
                if (_userAction == value)
                {
                    return;
                }
                _userAction = value;
                var response =
                    new ApplicationUpdateAvailableUserResponse(_availableVersion, _userAction);
                UserResponded?.Invoke(this, new EventArgs<ApplicationUpdateAvailableUserResponse>(response));
                Close();
            }
        }

        public void Shown()
        {
            StartDisplayTimer();
        }

        private void StartDisplayTimer()
        {
            // Calling Shown again disposes any running timer first, so only one timeout is ever
            // pending.
            _timer?.Dispose();
            _timer = _timerFactory.GetTimer(_applicationSettings.UpdateAvailableNotificationTimeout);
            _timer.Elapsed += (s, e) =>
            {
                // Clearing the field here leaves Close no timer to dispose a second time.
                _timer?.Dispose();
                _timer = null;
                Close();
            };
            _timer.Start();
        }

        private void Close()
        {
            // A choice made before the timeout ends the timer, so the prompt closes only once.
            _timer?.Dispose();
            _timer = null;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
