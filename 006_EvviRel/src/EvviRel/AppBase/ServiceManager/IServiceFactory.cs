using System;

namespace EvviRel.AppBase.ServiceManager
{
	/// <summary>
	///     Interface for a service factory.
	/// </summary>
	public interface IServiceFactory
	{
		/// <summary>
		///     Create a new instance of a type registered as a service.
		/// </summary>
		/// <typeparam name="T">The type to build.</typeparam>
		/// <returns>The built instance of the type.</returns>
		T CreateInstance<T>() where T : class;

		/// <summary>
		///     Create a new instance of a type registered as a service.
		/// </summary>
		/// <param name="type">The type to build.</param>
		/// <returns>The built instance of the type.</returns>
		object CreateInstance(Type type);

		/// <summary>
		///     Get an instance of a registered service.
		/// </summary>
		/// <typeparam name="TService">The service's type.</typeparam>
		/// <returns>The instance of the service.</returns>
		TService Get<TService>();

		/// <summary>
		///     Get an instance of a registered service.
		/// </summary>
		/// <typeparam name="TService">The service's type.</typeparam>
		/// <param name="name">The service name.</param>
		/// <returns>The instance of the service.</returns>
		TService Get<TService>(string name);

		/// <summary>
		///     Get an instance of a registered service with the given arguments.
		/// </summary>
		/// <typeparam name="TService">The service's type.</typeparam>
		/// <typeparam name="TArg">The type of the argument to inject.</typeparam>
		/// <param name="arg">The argument to inject.</param>
		/// <returns>The instance of the service.</returns>
		TService Get<TService, TArg>(TArg arg);

		/// <summary>
		///     Determine if a service can be resolved for a given type and optional name.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="name">The service name.</param>
		/// <returns>Flag indicating if the service can be resolved.</returns>
		bool CanResolve<TService>(string name = null);
	}
}
