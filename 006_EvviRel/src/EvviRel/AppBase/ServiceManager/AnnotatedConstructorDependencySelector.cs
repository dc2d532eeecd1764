/*
 * Extends LightInject's constructor dependency selection so that parameters marked with
 * InjectPluginAttribute are resolved as IPlugin services by name. The base selector builds the
 * dependency list, and the annotated entries are then rewritten in place. The same array is
 * returned afterwards.
 */
using LightInject;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using EvviRel.AppBase.PluginManager;

namespace EvviRel.AppBase.ServiceManager
{
    public class AnnotatedConstructorDependencySelector : LightInject.ConstructorDependencySelector
    {
        public override IEnumerable<ConstructorDependency> Execute(ConstructorInfo constructor)
        {
            // The dependencies are copied into an array so the edits made in the loop below stay
            // in the sequence that is returned.
            var dependencies = base.Execute(constructor).ToArray();
            var annotatedDependencies = dependencies
                .Select(c => (dependency: c, attr: c.Parameter.GetCustomAttributes<InjectPluginAttribute>(inherit: true).FirstOrDefault()))
                .Where(d => d.attr != null);
            foreach (var (dependency, attr) in annotatedDependencies)
            {
                var pluginAttr = PluginUtility.FindPluginAttribute(dependency.Parameter.ParameterType);
                // The plugin attribute on the parameter's type wins, then the parameter's
                // ServiceName, then an empty string, so ServiceName is never left null.
                dependency.ServiceName = pluginAttr?.Name ?? attr.ServiceName ?? string.Empty;
                dependency.ServiceType = typeof(EvviRel.AppBase.PluginManager.IPlugin);
            }
            return dependencies;
        }
    }
}
