/*
 * The tests register services on a new DependencyContainer and resolve them. Singletons resolve to
 * the same instance every time, and internal classes are built through their constructors from
 * registered services. A later registration of another implementation wins, while repeating a pair
 * changes nothing. A missing dependency throws InvalidOperationException naming the service and
 * the class that needs it.
 */
using System;
using Playable.Common.DependencyInjection;
using Playable.Common.Serialization;
using Playable.Common.Timers;
using Playable.Messaging;
using Xunit;

namespace Playable.Tests.Common
{
    public class DependencyContainerTests
    {
        public interface IGreeter { string Greet(); }
        public interface IName { string Value { get; } }

        internal class Name : IName
        {
            public string Value => "Ann";
        }

        internal class OtherName : IName
        {
            public string Value => "Bob";
        }

        /// <summary>
        /// Its only constructor takes an IName, so resolving IGreeter needs IName registered.
        /// </summary>
        internal class Greeter : IGreeter
        {
            private readonly IName _name;

            public Greeter(IName name)
            {
                _name = name;
            }

            public string Greet() => "Hello " + _name.Value;
        }

        [Fact]
        public void Common_and_messaging_registrars_provide_one_instance_per_service()
        {
            var container = new DependencyContainer();
            Playable.Common.DependencyRegistrar.RegisterDependencies(container);
            Playable.Messaging.DependencyRegistrar.RegisterDependencies(container);
            // Running the Common registrar a second time shows that repeated registration still
            // leaves one instance per service.
            Playable.Common.DependencyRegistrar.RegisterDependencies(container);

            Assert.IsType<NewtonsoftJsonSerializer>(container.Resolve<IJsonSerializer>());
            Assert.Same(container.Resolve<ITimerFactory>(), container.Resolve<ITimerFactory>());
            Assert.Same(container.Resolve<IMessageService>(), container.Resolve<IMessageService>());
        }

        [Fact]
        public void Internal_implementations_get_their_registered_dependencies_through_the_constructor()
        {
            var container = new DependencyContainer();
            // IGreeter is registered before IName, so dependencies are looked up when resolving,
            // not when registering.
            container.RegisterSingleton<IGreeter, Greeter>();
            container.RegisterSingleton<IName, Name>();
            // A repeated pair, as in the application registrar, changes nothing.
            container.RegisterSingleton<IName, Name>();

            Assert.Equal("Hello Ann", container.Resolve<IGreeter>().Greet());
            // As a singleton, the greeter built once is returned on every later Resolve.
            Assert.Same(container.Resolve<IGreeter>(), container.Resolve<IGreeter>());
        }

        [Fact]
        public void Another_implementation_replaces_the_earlier_one()
        {
            var container = new DependencyContainer();
            container.RegisterSingleton<IName, Name>();
            Assert.Equal("Ann", container.Resolve<IName>().Value);

            // This replaces Name even though Name was already resolved above.
            container.RegisterSingleton<IName, OtherName>();

            Assert.Equal("Bob", container.Resolve<IName>().Value);
        }

        [Fact]
        public void A_missing_dependency_names_the_service_and_who_needs_it()
        {
            var container = new DependencyContainer();
            // IName is left unregistered, so building Greeter's constructor argument fails.
            container.RegisterSingleton<IGreeter, Greeter>();

            var e = Assert.Throws<InvalidOperationException>(() => container.Resolve<IGreeter>());

            // The message must name both the missing service and the class that needs it.
            Assert.Contains(nameof(IName), e.Message);
            Assert.Contains(nameof(Greeter), e.Message);
        }
    }
}
