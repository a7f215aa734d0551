/*
 * Builds and keeps one object per registered service type. A service is created on its first
 * Resolve through the implementation's public constructor with the most parameters, and each
 * parameter type is resolved the same way first. One lock guards the registration map, the
 * instance cache and the set of types being built; C# locks are re-entrant, so nested Resolve
 * calls on the same thread pass it. Registering a different implementation drops any cached
 * instance, so the next Resolve builds the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Playable.Common.DependencyInjection
{
    /// <summary>
    /// Holds singleton registrations. Each service is created once, on its first Resolve, through
    /// the implementation's public constructor, whose parameters are resolved the same way.
    /// </summary>
    public class DependencyContainer
    {
        public static DependencyContainer Instance { get; } = new DependencyContainer();

        private readonly Dictionary<Type, Type> _implementationTypes = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly HashSet<Type> _typesBeingCreated = new HashSet<Type>();
        private readonly object _lock = new object();

        /// <summary>
        /// Registering the same pair again changes nothing. Another implementation for the same
        /// service replaces the earlier one.
        /// </summary>
        public void RegisterSingleton<TService, TImplementation>() where TImplementation : TService
        {
            lock (_lock)
            {
                // Registering the same pair again returns here, so the cached instance is kept.
                if (_implementationTypes.TryGetValue(typeof(TService), out var registered) && registered == typeof(TImplementation))
                    return;

                _implementationTypes[typeof(TService)] = typeof(TImplementation);
                // Objects that already hold the old instance keep it.
                _instances.Remove(typeof(TService));
            }
        }

        public T Resolve<T>() => (T)Resolve(typeof(T), null);

        private object Resolve(Type serviceType, Type dependentType)
        {
            lock (_lock)
            {
                if (_instances.TryGetValue(serviceType, out var instance))
                    return instance;

                if (!_implementationTypes.TryGetValue(serviceType, out var implementationType))
                    throw new InvalidOperationException($"{serviceType} is not registered" +
                        (dependentType == null ? "." : $", but {dependentType} needs it."));

                // Catches cycles: if A needs B and B needs A, resolving A adds A, resolving B adds
                // B, and the second request for A fails here with "A depends on itself through B".
                if (!_typesBeingCreated.Add(serviceType))
                    throw new InvalidOperationException($"{serviceType} depends on itself through {dependentType}.");

                try
                {
                    // First throws when the type has no public constructor.
                    var constructor = implementationType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                    var arguments = constructor.GetParameters()
                        .Select(p => Resolve(p.ParameterType, implementationType))
                        .ToArray();
                    // DoNotWrapExceptions lets a constructor's exception reach the caller as it is
                    // rather than inside a TargetInvocationException.
                    instance = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
                finally
                {
                    // Runs even when creation fails, so a later Resolve can try again rather than
                    // report a false cycle.
                    _typesBeingCreated.Remove(serviceType);
                }

                // Only a successful creation is cached.
                _instances[serviceType] = instance;
                return instance;
            }
        }
    }
}
