/*
 * Remembers, in one static set, each dependency container passed in. The parameterless overload
 * uses the shared instance, and a container already seen returns at once.
 */
using System;
using System.Collections.Generic;
using Playable.Common.DependencyInjection;

namespace Playable.Application.Audio
{
    public static class DependencyRegistrar
    {
        private static HashSet<DependencyContainer> _configuredContainers = new HashSet<DependencyContainer>();

        public static void RegisterDependencies()
        {
            RegisterDependencies(DependencyContainer.Instance);
        }

        public static void RegisterDependencies(DependencyContainer dependencyContainer)
        {
            if (_configuredContainers.Contains(dependencyContainer))
            {
                return;
            }
            _configuredContainers.Add(dependencyContainer);
        }
    }
}
