/*
 * Tells the user that a newer version, passed in, is available.
 */
using System;

namespace Playable.Application.ApplicationUpdates
{
    public interface IApplicationUpdateNotificationService
    {
        void NotifyUpdateAvailable(Version availableVersion);
    }
}
