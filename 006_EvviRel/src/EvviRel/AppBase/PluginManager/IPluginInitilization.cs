/*
 * Plugin initialization hook that takes no arguments and returns nothing.
 */
namespace EvviRel.AppBase.PluginManager
{
	public interface IPluginInitilization
	{
		void Initialize();
	}
}
