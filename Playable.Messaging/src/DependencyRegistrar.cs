/*
 * Registers MessageService as the singleton IMessageService in a dependency container, at most
 * once per container, by remembering configured containers in a static set and skipping any
 * already in it.
 */
using System.Collections.Generic;
using Playable.Common.DependencyInjection;

namespace Playable.Messaging
{
    public static class DependencyRegistrar
    {
        private static readonly HashSet<DependencyContainer> _configuredContainers = new HashSet<DependencyContainer>();

        public static void RegisterDependencies()
        {
            RegisterDependencies(DependencyContainer.Instance);
        }

        public static void RegisterDependencies(DependencyContainer dependencyContainer)
        {
            if (_configuredContainers.Contains(dependencyContainer))
                return;

            dependencyContainer.RegisterSingleton<IMessageService, MessageService>();

            // Recorded only after registration returns, so if registration throws, a later call
            // tries the same container again.
            _configuredContainers.Add(dependencyContainer);
        }
    }
}
