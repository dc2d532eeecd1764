using System.Collections.Concurrent;
using EvviRel.AppBase.PluginManager;
using EvviRel.AppBase.PluginManager.Invoker;
using EvviRel.AppBase.ServiceManager;

namespace EvviRel.AppBase.InteropManager
{
	/// <summary>
	/// Runs the plugin calls that arrive from the page: the plugin is the IPlugin registered under
	/// the request's service name (MApplication.RegisterPlugin), and one PluginInvoker per plugin
	/// picks the method that fits the arguments.
	/// </summary>
	public static class InteropManager
	{
		private static IServiceContainer container;
		private static readonly ConcurrentDictionary<string, PluginInvoker> invokers = new ConcurrentDictionary<string, PluginInvoker>();

		public static void Initialize(IServiceContainer serviceContainer)
		{
			container = serviceContainer;
			invokers.Clear();
		}

		/// <summary>
		/// The method's return value; a PluginInvokerException when the plugin or a fitting method
		/// is missing or the call is not permitted.
		/// </summary>
		public static object HandleInteropRequest(InteropRequest request)
		{
			var name = request.ServiceName;
			if (container == null || name == null || !container.CanResolve<IPlugin>(name))
				throw new PluginInvokerException("No plugin is registered as " + name);
			var invoker = invokers.GetOrAdd(name, n => PluginInvoker.Of(container.Get<IPlugin>(n)));
			invoker.CheckInvokability(request.MethodName, request.Arguments);
			return invoker.Invoke(request.MethodName, request.Arguments);
		}
	}
}
