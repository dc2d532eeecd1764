/*
 * Checks permissions and invokes one reflected plugin method through the shared PluginInvoker
 * binder. PluginInvoker builds one of these for each method it resolves and then calls it.
 */
using System.Reflection;

namespace EvviRel.AppBase.PluginManager.Invoker
{
    internal class PluginInvocationResolver
    {
        
        private readonly MethodInfo method;
        private readonly int[]      permissions;

        private PluginInvocationResolver(MethodInfo m, int[] p) {
            method      = m;
            permissions = p;
        }

        public static PluginInvocationResolver Of(MethodInfo m, int[] p) => new PluginInvocationResolver(m, p);

        public void CheckInvokability(IPlugin plugin) {
            // A null or empty permission list skips the check. Otherwise the plugin is asked only
            // if it reports the permissions as required, and a refused request throws.
            if (permissions?.Length > 0) {
                if (plugin.ArePermissionsRequired(permissions)) if (!plugin.RequestPermissions(permissions)) throw new PluginInvokerException("Callee does not have enough permissions.");
            }
        }
        
        public object Invoke(IPlugin plugin, params object[] arguments) => method.Invoke(plugin, BindingFlags.InvokeMethod, PluginInvoker.Binder, arguments, System.Globalization.CultureInfo.InvariantCulture);
    }
}
