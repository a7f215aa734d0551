/*
 * Records which dependency containers have been configured. The parameterless overload uses the
 * shared DependencyContainer.Instance, and each container is marked only once.
 */
using Playable.Common.DependencyInjection;
using System.Collections.Generic;

namespace Playable.Domain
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
            // A repeat call for the same container returns here, leaving the set unchanged.
            if (_configuredContainers.Contains(dependencyContainer)) return;

            _configuredContainers.Add(dependencyContainer);
        }
    }
}
