using EvviRel.AppBase.PluginManager;

namespace EvviRel.AppBase.ServiceManager
{
	/// <summary>
	///    Interface for the service container.
	/// </summary>
	public interface IServiceContainer : IServiceRegistry, IServiceFactory
	{
		/// <summary>
		/// TPlugin must be a class that implements IPlugin.
		/// </summary>
		TPlugin GetPluginByInterface<TPlugin>() where TPlugin : class, IPlugin;
	}
}
