/*
 * Checks a web service for a newer release and raises UpdateAvailable when one is found.
 * BeginCheckForAvailableUpdate hands the check to the task runner to run in the background. The
 * check sends the current version to the web API and stores the reply in LatestUpdateVersion,
 * whose setter compares it with the current version. A failed web call is logged and leaves the
 * stored version unchanged. LaunchReleaseWebPage separately opens the configured release page
 * tagged with the current version.
 */
using System;
using Flurl;
using Playable.Application.Events;
using Playable.Application.Licensing;
using Playable.Application.Settings;
using Playable.Application.Web;
using Playable.Common.Logging;
using Playable.Common.Tasks;

namespace Playable.Application.ApplicationUpdates
{
    internal class ApplicationUpdateAvailabilityService : IApplicationUpdateAvailabilityService
    {
        private readonly ITaskRunner _taskRunner;
        private readonly IVersionProvider _versionProvider;
        private readonly IPlayableWebApi _playableWebApi;
        private readonly IApplicationSettings _applicationSettings;
        private readonly IUrlLauncher _urlLauncher;
        public event EventHandler<EventArgs<Version>> UpdateAvailable;

        public ApplicationUpdateAvailabilityService(ITaskRunner taskRunner, IVersionProvider versionProvider,
            IPlayableWebApi playableWebApi, IApplicationSettings applicationSettings, IUrlLauncher urlLauncher)
        {
            _taskRunner = taskRunner;
            _versionProvider = versionProvider;
            _playableWebApi = playableWebApi;
            _applicationSettings = applicationSettings;
            _urlLauncher = urlLauncher;
        }

        public void BeginCheckForAvailableUpdate()
        {
            _taskRunner.StartInvokeOnBackground(CheckForAvailableUpdate);
        }

        public void LaunchReleaseWebPage()
        {
            // Flurl appends a version parameter holding the current version string.
            // NullValueHandling.Remove omits that parameter if the string is null.
            var url = _applicationSettings.PlayableReleaseUrl.SetQueryParams(new { version = _versionProvider.VersionString },
                    NullValueHandling.Remove);
            _urlLauncher.Launch(url);
        }

        /// <summary>
        /// This is async void, so nothing awaits it; a failure is caught and logged here, as it
        /// would otherwise end the application.
        /// </summary>
        private async void CheckForAvailableUpdate()
        {
            try
            {
                LatestUpdateVersion = await _playableWebApi.GetLatestUpdateVersion(_versionProvider.Version);
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }
        }

        private Version _latestUpdateVersion;
        private Version LatestUpdateVersion
        {
            get => _latestUpdateVersion;
            set
            {
                // Version's == compares by value, so a later check that returns the same version
                // raises no second UpdateAvailable.
                if (_latestUpdateVersion == value)
                {
                    return;
                }
                _latestUpdateVersion = value;
                CheckUpdateAvailable();
            }
        }

        private void CheckUpdateAvailable()
        {
            var currentVersion = _versionProvider.Version;
            // Only a strictly newer version notifies. With current 2.1, a latest of 2.2 fires the
            // event, while 2.1, 2.0 or null do not.
            if (_latestUpdateVersion != null && currentVersion < LatestUpdateVersion)
            {
                UpdateAvailable?.Invoke(this, new EventArgs<Version>(LatestUpdateVersion));
            }
        }
    }
}
