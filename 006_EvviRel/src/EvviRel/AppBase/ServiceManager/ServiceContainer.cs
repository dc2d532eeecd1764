/*
 * Wraps a LightInject container behind the application's IServiceContainer, IServiceRegistry and
 * IServiceFactory interfaces, and the explicit interface members all forward to the inner
 * container. Callers build one with Configure, which runs a registration callback against a fresh
 * instance before returning it. They then resolve through the factory interface, or fetch plugins
 * with GetPluginByInterface, which looks them up as IPlugin under the name from the interface's
 * plugin attribute.
 */
using LightInject;
using EvviRel.AppBase.PluginManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRel.AppBase.ServiceManager
{
    public class ServiceContainer : IServiceContainer, IServiceRegistry, IServiceFactory
    {
        private readonly LightInject.ServiceContainer sc;

        /// <summary>
        /// Returns null when TPlugin has no plugin attribute. It also returns null when the
        /// resolved IPlugin is not a TPlugin, because the as cast yields null.
        /// </summary>
        public TPlugin GetPluginByInterface<TPlugin>() where TPlugin : class, IPlugin
        {
            var pluginAttr = PluginUtility.FindPluginAttribute<TPlugin>();
            if (pluginAttr != null)
            {
                return ((IServiceFactory)this).Get<IPlugin>(pluginAttr.Name) as TPlugin;
            }
            return null;
        }

        public static ServiceContainer Configure(Action<IServiceRegistry> config)
        {
            var instance = new ServiceContainer();
            config(instance);
            return instance;
        }

        /// <summary>
        /// A null name checks the registration without a name; any other string, an empty one
        /// included, goes to the named lookup.
        /// </summary>
        bool IServiceFactory.CanResolve<T>(string name)
        {
            if (name == null)
            {
                return this.sc.TryGetInstance<T>() != null;
            }
            return this.sc.TryGetInstance<T>(name) != null;
        }

        T IServiceFactory.CreateInstance<T>()
        {
            return ((IServiceFactory)this).CreateInstance(typeof(T)) as T;
        }

        object IServiceFactory.CreateInstance(Type serviceType)
        {
            return this.sc.Create(serviceType);
        }

        TService IServiceFactory.Get<TService>()
        {
            return this.sc.GetInstance<TService>();
        }

        TService IServiceFactory.Get<TService>(string name)
        {
            return this.sc.GetInstance<TService>(name);
        }

        /// <summary>
        /// The type arguments are swapped: this interface lists the service first and the argument
        /// second, while LightInject's GetInstance takes the argument type first.
        /// </summary>
        TService IServiceFactory.Get<TService, TArg>(TArg arg)
        {
            return this.sc.GetInstance<TArg, TService>(arg);
        }

        void IServiceRegistry.Register<TService, TImplementation>()
        {
            this.sc.Register<TService, TImplementation>();
        }

        void IServiceRegistry.Register<TService, TImplementation>(string name)
        {
            this.sc.Register<TService, TImplementation>(name);
        }

        void IServiceRegistry.Register<TImplementation>()
        {
            this.sc.Register<TImplementation>();
        }

        void IServiceRegistry.RegisterInstance<TService>(TService instance)
        {
            this.sc.RegisterInstance<TService>(instance);
        }

        void IServiceRegistry.Register<TService>(Func<IServiceFactory, TService> factory)
        {
            // The factory lambda receives this wrapper rather than LightInject's own factory, so
            // registered factories resolve through the same interface as the rest of the code.
            this.sc.Register(_ => factory(this));
        }

        IEnumerable<Type> IServiceRegistry.EnumerateRegisteredServices<TService>()
        {
            // Filters by assignability, so registrations of derived service types are included. It
            // returns implementing types, which may repeat if one type backs several
            // registrations.
            return this.sc.AvailableServices.Where(sr => typeof(TService).IsAssignableFrom(sr.ServiceType)).Select(sr => sr.ImplementingType);
        }
    }
}
