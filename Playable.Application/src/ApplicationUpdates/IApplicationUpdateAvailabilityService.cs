/*
 * Starts an update check whose newer version is reported later through UpdateAvailable, and can
 * open the release web page.
 */
using Playable.Application.Events;
using System;

namespace Playable.Application.ApplicationUpdates
{
    public interface IApplicationUpdateAvailabilityService
    {
        event EventHandler<EventArgs<Version>> UpdateAvailable;
        void BeginCheckForAvailableUpdate();
        void LaunchReleaseWebPage();
    }
}
