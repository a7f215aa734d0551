/*
 * Records which dependency containers have been configured so each one is handled at most once;
 * the parameterless overload uses the shared DependencyContainer.Instance.
 */
using System.Collections.Generic;
using Playable.Common.DependencyInjection;

namespace Playable.ViewModels {
    public static class DependencyRegistrar {
        private static readonly HashSet<DependencyContainer> _configuredContainers = new HashSet<DependencyContainer>();
        public static void RegisterDependencies() {
            RegisterDependencies(DependencyContainer.Instance);
        }

        public static void RegisterDependencies(DependencyContainer dependencyContainer) {
            // A container already in the set returns early, so repeated calls for it do nothing.
            if (_configuredContainers.Contains(dependencyContainer)) {
                return;
            }

            _configuredContainers.Add(dependencyContainer);
        }
    }
}
