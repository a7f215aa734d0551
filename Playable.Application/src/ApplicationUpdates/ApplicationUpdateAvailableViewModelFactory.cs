/*
 * Builds a new update prompt view model for each available version. It passes along the timer
 * factory and settings received once at construction, so every prompt gets its own timer and
 * state.
 */
using System;
using Playable.Application.Settings;
using Playable.Common.Timers;

namespace Playable.Application.ApplicationUpdates
{
    internal class ApplicationUpdateAvailableViewModelFactory : IApplicationUpdateAvailableViewModelFactory
    {
        private readonly ITimerFactory _timerFactory;
        private readonly IApplicationSettings _applicationSettings;

        public ApplicationUpdateAvailableViewModelFactory(ITimerFactory timerFactory, IApplicationSettings applicationSettings)
        {
            _timerFactory = timerFactory;
            _applicationSettings = applicationSettings;
        }

        public IApplicationUpdateAvailableViewModel GetViewModel(Version availableVersion)
        {
            return new ApplicationUpdateAvailableViewModel(_timerFactory, _applicationSettings, availableVersion);
        }
    }
}
