using System;
using System.Collections.Generic;
using System.Linq;
using DryIoc;
using EvviRel.AppBase.PluginManager;

namespace EvviRel.AppBase.ServiceManager
{
    public class ServiceContainer2 : IServiceContainer, IServiceRegistry, IServiceFactory
    {
        readonly IContainer container;

        /// <summary>
        /// The constructor is private, so instances come only from Configure, which runs the
        /// registrations before returning the container.
        /// </summary>
        ServiceContainer2()
        {
            // Interpretation lets DryIoc evaluate resolution expressions instead of compiling them
            // into delegates.
            container = new Container(r => r.WithUseInterpretation());
        }

        /// <summary>
        /// Configures the service container using the as lambda function specified config
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static ServiceContainer2 Configure(Action<IServiceRegistry> config)
        {
            var sw = new ServiceContainer2();
            config(sw);
            return sw;
        }

        /// <inheritdoc />
        /// <summary>
        /// Registers a custom type of service
        /// </summary>
        public void Register<TService, TImplementation>()
            where TImplementation : TService
        {
            container.Register<TService, TImplementation>();
        }

        public void Register<TService, TImplementation>(string name) where TImplementation : TService
        {
            container.Register<TService, TImplementation>(serviceKey: name);
        }

        public void Register<TImplementation>()
        {
            container.Register<TImplementation>();
        }

        /// <summary>
        /// Registers a custom service factory method
        /// </summary>
        /// <param name="factory">Factory method lambda function</param>
        public void Register<TService>(Func<IServiceFactory, TService> factory)
        {
            // The factory receives this wrapper as its IServiceFactory, not the DryIoc resolver,
            // so factories only see the members of this class.
            container.Register(typeof(TService),
                DelegateFactory.Of((FactoryDelegate)(r => factory(this))));
        }

        /// <inheritdoc />
        /// <summary>
        /// Register a custom service instance
        /// </summary>
        /// <param name="instance">Service instance</param>
        public void RegisterInstance<TService>(TService instance)
        {
            container.Use(instance);
        }

        /// <inheritdoc />
        /// <summary>
        /// Enumerates all registerd service by its service type
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Type> EnumerateRegisteredServices<TService>()
        {
            // Registrations are matched by service type, so each implementation shows up once for
            // every matching service type it is registered under.
            return container.GetServiceRegistrations()
                .Where(a => typeof(TService).IsAssignableFrom(a.ServiceType))
                .Select(a => a.ImplementationType);
        }

        public T CreateInstance<T>() where T : class
        {
            return container.Resolve<T>();
        }

        public object CreateInstance(Type type)
        {
            return container.Resolve(type);
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets core service instances by base type
        /// </summary>
        public TService Get<TService>()
        {
            return container.Resolve<TService>();
        }

        /// <summary>
        /// Gets service by name
        /// </summary>
        public TService Get<TService>(string name)
        {
            // The cast to object selects the overload that takes a service key, so the name
            // matches the key given to the named Register overload rather than being passed as an
            // argument.
            return container.Resolve<TService>((object)name);
        }

        /// <summary>
        /// Get service by argument
        /// </summary>
        /// <typeparam name="TService">Service type to obtain</typeparam>
        /// <typeparam name="TArg">Service constructor argument</typeparam>
        /// <param name="arg">Service constructor argument</param>
        /// <returns>Created service result</returns>
        public TService Get<TService, TArg>(TArg arg)
        {
            // Wrapping the argument in an array passes it as a constructor argument for this
            // resolution instead of using it as a service key.
            return container.Resolve<TService>(new object[] { arg });
        }

        public bool CanResolve<TService>(string name=null)
        {
            // With a null name, only registrations made without a key are checked.
            return container.IsRegistered(typeof(TService),name);
        }

        public TPlugin GetPluginByInterface<TPlugin>() where TPlugin : class, IPlugin
        {
            var attribute = PluginUtility.FindPluginAttribute<TPlugin>();

            // This returns null when the plugin type has no attribute, or when the service
            // registered under that name is not a TPlugin.
            return attribute != null ? Get<IPlugin>(attribute.Name) as TPlugin : null;
        }
    }
}
