/*
 * Plugin contract: a Mutex flag plus permission checks and requests by integer descriptors.
 */
namespace EvviRel.AppBase.PluginManager
{
	public interface IPlugin
	{
		bool Mutex { get; }		
		bool ArePermissionsRequired(params int[] permissionDescriptors);
		bool RequestPermissions(params int[] permissionDescriptors);
	}
}
