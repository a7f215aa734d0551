/*
 * Enumerates the responses a user can give to an update-available prompt.
 */
namespace Playable.Application.ApplicationUpdates
{
    public enum ApplicationUpdateAvailableUserAction
    {
        None,
        Dismiss,
        Download,
        SkipUpdate
    }
}
