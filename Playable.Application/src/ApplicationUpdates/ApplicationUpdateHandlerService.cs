/*
 * Reacts to a found update by showing a prompt, unless the user chose to skip that exact version.
 * It asks the view model factory for a prompt, subscribes to its UserResponded event, and has the
 * view provider build and show the view. The answer decides what follows. Download opens the
 * release web page. SkipUpdate stores the version in user settings and saves them, so later
 * notifications of that version are dropped. None and Dismiss do nothing.
 */
using System;
using Flurl;
using Playable.Application.Events;
using Playable.Application.Licensing;
using Playable.Application.Settings;
using Playable.Common.Logging;

namespace Playable.Application.ApplicationUpdates
{
    public class ApplicationUpdateHandlerService : IApplicationUpdateNotificationService
    {
        private readonly IApplicationUpdateAvailableViewModelFactory _applicationUpdateAvailableViewModelFactory;
        private readonly IApplicationUpdateAvailableViewProvider _applicationUpdateAvailableViewProvider;
        private readonly IApplicationSettings _applicationSettings;
        private readonly IVersionProvider _versionProvider;
        private readonly IUrlLauncher _urlLauncher;
        private readonly IUserSettingsProvider _userSettingsProvider;

        public ApplicationUpdateHandlerService(IApplicationUpdateAvailableViewModelFactory applicationUpdateAvailableViewModelFactory,
            IApplicationUpdateAvailableViewProvider applicationUpdateAvailableViewProvider,
            IApplicationSettings applicationSettings, IVersionProvider versionProvider, IUrlLauncher urlLauncher,
            IUserSettingsProvider userSettingsProvider)
        {
            _applicationUpdateAvailableViewModelFactory = applicationUpdateAvailableViewModelFactory;
            _applicationUpdateAvailableViewProvider = applicationUpdateAvailableViewProvider;
            _applicationSettings = applicationSettings;
            _versionProvider = versionProvider;
            _urlLauncher = urlLauncher;
            _userSettingsProvider = userSettingsProvider;
        }

        public void NotifyUpdateAvailable(Version availableVersion)
        {
            if (SkipVersion(availableVersion))
            {
                return;
            }
            var applicationUpdateAvailableViewModel =
                _applicationUpdateAvailableViewModelFactory.GetViewModel(availableVersion);
            applicationUpdateAvailableViewModel.UserResponded += ApplicationUpdateAvailableViewModelOnUserResponded;
            _applicationUpdateAvailableViewProvider.GetUpdateAvailableView(applicationUpdateAvailableViewModel).Show();
        }

        private bool SkipVersion(Version availableVersion)
        {
            // The check compares version text. A skipped 2.1 therefore does not suppress 2.1.0,
            // and a newer release such as 2.2 is shown again.
            return availableVersion.ToString() == _userSettingsProvider.Settings.SkipApplicationUpdateVersion;
        }

        private void ApplicationUpdateAvailableViewModelOnUserResponded(object sender,
            EventArgs<ApplicationUpdateAvailableUserResponse> e)
        {
            var userAction = e.Value.UserAction;
            // Any action outside the four handled values throws. The exception propagates out of
            // the prompt's UserAction setter before the prompt closes.
            switch (userAction)
            {
                case ApplicationUpdateAvailableUserAction.Download:
                    LaunchReleaseWebPage();
                    break;
                case ApplicationUpdateAvailableUserAction.SkipUpdate:
                    SkipUpdate(e.Value.AvailableVersion);
                    break;
                case ApplicationUpdateAvailableUserAction.None:
                case ApplicationUpdateAvailableUserAction.Dismiss:
                    break;
                default:
                    // ReSharper disable once NotResolvedInText
                    throw new ArgumentOutOfRangeException("userAction", userAction, null);
            }
        }

        private void LaunchReleaseWebPage()
        {
            // The page is tagged with the running version, not the offered one; a null version
            // string drops the parameter.
            var url = _applicationSettings.PlayableReleaseUrl.SetQueryParams(new { version = _versionProvider.VersionString },
                NullValueHandling.Remove);
            _urlLauncher.Launch(url);
        }

        private void SkipUpdate(Version availableVersion)
        {
            // Save runs straight after the change. Only one skipped version is held, so skipping a
            // newer one replaces it.
            _userSettingsProvider.Settings.SkipApplicationUpdateVersion = availableVersion.ToString();
            _userSettingsProvider.Save();
        }
    }
}
