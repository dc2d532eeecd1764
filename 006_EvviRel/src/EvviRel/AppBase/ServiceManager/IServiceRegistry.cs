using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.ServiceManager
{
	/// <summary>
	///     Registry interface for IServiceContainer.
	/// </summary>
	public interface IServiceRegistry
	{
		/// <summary>
		///     Register a service with the  service provider.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <typeparam name="TImplementation">The service implementation type.</typeparam>
		void Register<TService, TImplementation>() where TImplementation : TService;

		/// <summary>
		/// Register a service with the  service provider.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <typeparam name="TImplementation">The service implementation type.</typeparam>
		/// <param name="name">The service name.</param>
		void Register<TService, TImplementation>(string name) where TImplementation : TService;

		/// <summary>
		///     Register a service with the  service provider.
		/// </summary>
		/// <typeparam name="TImplementation">The service implementation type.</typeparam>
		void Register<TImplementation>();

		/// <summary>
		///     Register a service with the service container that uses
		///     the specified factory.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="factory">The factory used to create instances of the service.</param>
		void Register<TService>(Func<IServiceFactory, TService> factory);

		/// <summary>
		///     Register a service with the current container.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="instance">The instance of the service.</param>
		void RegisterInstance<TService>(TService instance);

		/// <summary>
		///     Gets the registered service names for a specific service.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <returns>Llist of service names.</returns>
		IEnumerable<Type> EnumerateRegisteredServices<TService>();
	}
}
