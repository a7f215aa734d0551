/*
 * Builds an update-available view model for a given newer version.
 */
using System;

namespace Playable.Application.ApplicationUpdates
{
    public interface IApplicationUpdateAvailableViewModelFactory
    {
        IApplicationUpdateAvailableViewModel GetViewModel(Version availableVersion);
    }
}
