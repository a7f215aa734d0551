/*
 * Marks dependency containers as configured, at most once each: the parameterless overload passes
 * the shared DependencyContainer.Instance, and a container already in the static set returns
 * early.
 */
using Playable.Common.DependencyInjection;
using System.Collections.Generic;

namespace Playable.Infrastructure
{
    public static class DependencyRegistrar
    {
        private static readonly HashSet<DependencyContainer> _configuredContainers = new HashSet<DependencyContainer> ();

        public static void RegisterDependencies()
        {
            RegisterDependencies(DependencyContainer.Instance);
        }

        public static void RegisterDependencies(DependencyContainer dependencyContainer)
        {
            // Repeat calls with the same container do nothing.
            if (_configuredContainers.Contains(dependencyContainer))
            {
                return;
            }

            _configuredContainers.Add(dependencyContainer);
        }
    }
}
