/*
 * Maps the timer factory and the JSON serializer into a container as singletons, once per
 * container. A static set records the container only after both mappings succeed.
 */
using System.Collections.Generic;
using Playable.Common.DependencyInjection;
using Playable.Common.Serialization;
using Playable.Common.Timers;

namespace Playable.Common
{
    public static class DependencyRegistrar
    {
        /// <summary>
        /// One entry per container, so a repeated call on a configured container does nothing.
        /// </summary>
        private static readonly HashSet<DependencyContainer> _configuredContainers = new HashSet<DependencyContainer>();

        public static void RegisterDependencies(DependencyContainer dependencyContainer)
        {
            if (_configuredContainers.Contains(dependencyContainer))
                return;

            dependencyContainer.RegisterSingleton<ITimerFactory, TimerFactory>();
            dependencyContainer.RegisterSingleton<IJsonSerializer, NewtonsoftJsonSerializer>();

            // Because the container is recorded last, a throw from either mapping leaves it
            // unrecorded, and the next call tries both mappings again.
            _configuredContainers.Add(dependencyContainer);
        }
    }
}
