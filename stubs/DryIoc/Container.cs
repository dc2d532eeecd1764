// Stand-in for DryIoc (not served here): only the members that EvviRel's ServiceContainer2 calls.
// Registrations and resolution are handed on to LightInject's ServiceContainer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DryIoc
{
    /// <summary>
    /// Hands each registration to a LightInject container under the service key's text, which is
    /// empty when there is no key. Each registration is also recorded in a list, where a later one
    /// with the same type and key replaces the earlier one. GetServiceRegistrations and
    /// IsRegistered read only that list, while the other Resolve calls go to LightInject. A factory
    /// delegate is wrapped in a compiled lambda that calls it with this container as the resolver
    /// context. Rules.UseInterpretation is only stored and changes nothing.
    /// </summary>
    public interface IResolverContext
    {
    }

    public delegate object FactoryDelegate(IResolverContext r);

    public abstract class Factory
    {
        internal abstract FactoryDelegate Delegate { get; }
    }

    public sealed class DelegateFactory : Factory
    {
        private readonly FactoryDelegate factoryDelegate;

        private DelegateFactory(FactoryDelegate factoryDelegate)
        {
            this.factoryDelegate = factoryDelegate;
        }

        internal override FactoryDelegate Delegate => factoryDelegate;

        public static DelegateFactory Of(FactoryDelegate factoryDelegate) => new DelegateFactory(factoryDelegate);
    }

    public sealed class Rules
    {
        public bool UseInterpretation { get; private set; }

        public Rules WithUseInterpretation() => new Rules { UseInterpretation = true };
    }

    public struct ServiceRegistrationInfo
    {
        public Type ServiceType { get; set; }

        public Type ImplementationType { get; set; }

        public object OptionalServiceKey { get; set; }
    }

    public interface IContainer : IResolverContext, IDisposable
    {
        void Register<TService, TImplementation>(object serviceKey = null) where TImplementation : TService;

        void Register<TImplementation>(object serviceKey = null);

        void Register(Type serviceType, Factory factory, object serviceKey = null);

        void Use<TService>(TService instance);

        IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations();

        TService Resolve<TService>();

        TService Resolve<TService>(object serviceKey);

        TService Resolve<TService>(object[] args);

        object Resolve(Type serviceType);

        bool IsRegistered(Type serviceType, object serviceKey = null);
    }

    public class Container : IContainer
    {
        private readonly LightInject.ServiceContainer container = new LightInject.ServiceContainer();
        private readonly List<ServiceRegistrationInfo> registrations = new List<ServiceRegistrationInfo>();

        public Container(Func<Rules, Rules> configure = null)
        {
            Rules = configure == null ? new Rules() : configure(new Rules());
        }

        public Rules Rules { get; private set; }

        private static string Name(object serviceKey) => serviceKey?.ToString() ?? string.Empty;

        public void Register<TService, TImplementation>(object serviceKey = null) where TImplementation : TService
        {
            container.Register<TService, TImplementation>(Name(serviceKey));
            Add(typeof(TService), typeof(TImplementation), serviceKey);
        }

        public void Register<TImplementation>(object serviceKey = null)
        {
            container.Register(typeof(TImplementation), typeof(TImplementation), Name(serviceKey));
            Add(typeof(TImplementation), typeof(TImplementation), serviceKey);
        }

        public void Register(Type serviceType, Factory factory, object serviceKey = null)
        {
            // LightInject wants a Func<IServiceFactory, TService>; build one that calls the delegate.
            var p = Expression.Parameter(typeof(LightInject.IServiceFactory), "f");
            var call = Expression.Invoke(Expression.Constant(factory.Delegate), Expression.Constant(this, typeof(IResolverContext)));
            var lambda = Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(LightInject.IServiceFactory), serviceType),
                Expression.Convert(call, serviceType), p).Compile();
            var register = typeof(LightInject.IServiceRegistry).GetMethods()
                .First(m => m.Name == "Register" && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 1
                            && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType == typeof(string)
                            && m.GetParameters()[0].ParameterType.IsGenericType
                            && m.GetParameters()[0].ParameterType.GetGenericTypeDefinition() == typeof(Func<,>));
            register.MakeGenericMethod(serviceType).Invoke(container, new object[] { lambda, Name(serviceKey) });
            Add(serviceType, serviceType, serviceKey);
        }

        public void Use<TService>(TService instance)
        {
            container.RegisterInstance(instance);
            Add(typeof(TService), instance?.GetType() ?? typeof(TService), null);
        }

        private void Add(Type serviceType, Type implementationType, object serviceKey)
        {
            lock (registrations)
            {
                registrations.RemoveAll(r => r.ServiceType == serviceType && Equals(r.OptionalServiceKey, serviceKey));
                registrations.Add(new ServiceRegistrationInfo { ServiceType = serviceType, ImplementationType = implementationType, OptionalServiceKey = serviceKey });
            }
        }

        public IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations()
        {
            lock (registrations) return registrations.ToArray();
        }

        public TService Resolve<TService>() => (TService)container.GetInstance(typeof(TService));

        public TService Resolve<TService>(object serviceKey) => (TService)container.GetInstance(typeof(TService), Name(serviceKey));

        /// <summary>
        /// Creates the registered implementation with the given constructor arguments.
        /// </summary>
        public TService Resolve<TService>(object[] args)
        {
            // DryIoc injects the args as dependencies of the resolved service. This instead
            // creates the implementation of the last unkeyed registration (or TService itself when
            // there is none) with Activator, matching the args to a constructor by position and
            // bypassing LightInject.
            ServiceRegistrationInfo info;
            lock (registrations) info = registrations.LastOrDefault(r => r.ServiceType == typeof(TService) && r.OptionalServiceKey == null);
            var type = info.ImplementationType ?? typeof(TService);
            return (TService)Activator.CreateInstance(type, args);
        }

        public object Resolve(Type serviceType) => container.GetInstance(serviceType);

        public bool IsRegistered(Type serviceType, object serviceKey = null)
        {
            lock (registrations) return registrations.Any(r => r.ServiceType == serviceType && Equals(r.OptionalServiceKey, serviceKey));
        }

        public void Dispose() => container.Dispose();
    }
}
