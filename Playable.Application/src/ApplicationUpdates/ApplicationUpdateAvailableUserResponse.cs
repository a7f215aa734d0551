/*
 * Carries the user's answer to an update prompt: the offered version and the chosen action, fixed
 * at construction so handlers act on that exact version.
 */
using System;

namespace Playable.Application.ApplicationUpdates
{
    public class ApplicationUpdateAvailableUserResponse
    {
        public ApplicationUpdateAvailableUserResponse(Version availableVersion,
            ApplicationUpdateAvailableUserAction userAction)
        {
            AvailableVersion = availableVersion;
            UserAction = userAction;
        }

        public Version AvailableVersion { get; }
        public ApplicationUpdateAvailableUserAction UserAction { get; }
    }
}
