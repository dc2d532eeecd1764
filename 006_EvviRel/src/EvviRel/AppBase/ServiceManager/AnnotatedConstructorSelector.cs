/*
 * Picks the constructor used to build a type. A lone public instance constructor is returned as it
 * is. Otherwise the constructors are tried from most parameters to fewest, and the first whose
 * every parameter the canGetInstance callback can satisfy is chosen. A parameter counts as
 * satisfiable if its type resolves without a name or under the name from GetServiceName, which
 * uses the same plugin-name order as the dependency selector.
 */
using System;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase.PluginManager;
using LightInject;
using System.Collections.Generic;

namespace EvviRel.AppBase.ServiceManager
{
    public class AnnotatedConstructorSelector : LightInject.IConstructorSelector
    {
        /// <summary>
        /// Takes a service type and a name and reports whether the container can resolve that pair.
        /// </summary>
        private readonly Func<Type, string, bool> canGetInstance;

        public AnnotatedConstructorSelector(Func<Type, string, bool> canGetInstance)
        {
            this.canGetInstance = canGetInstance;
        }

        /// <summary>
        /// Falls back to the parameter's own name when neither the plugin attribute on its type nor
        /// an InjectPluginAttribute gives one.
        /// </summary>
        protected static string GetServiceName(ParameterInfo parameter)
        {
            var pluginAttr = PluginUtility.FindPluginAttribute(parameter.ParameterType);
            var attr = parameter.GetCustomAttributes<InjectPluginAttribute>(true).FirstOrDefault();
            return pluginAttr?.Name ?? attr?.ServiceName ?? parameter.Name;
        }

        public ConstructorInfo Execute(Type implementingType)
        {
            var constructors = implementingType.GetTypeInfo().DeclaredConstructors.Where(c => c.IsPublic && !c.IsStatic).ToArray();
            if (constructors.Length == 0)
            {
                throw new InvalidOperationException("Type " + implementingType.FullName + " does not expose any public instance constructors.");
            }
            // A single constructor is returned without checking whether its parameters can be
            // resolved.
            if (constructors.Length == 1)
            {
                return constructors[0];
            }
            // Example: with constructors (A, B), (A) and (), the (A, B) one is tried first; if B
            // cannot be resolved, (A) is tried next, and a parameterless constructor always passes
            // because All over no parameters is true.
            foreach (ConstructorInfo current in from c in constructors
                                                orderby c.GetParameters().Length descending
                                                select c)
            {
                if (this.CanGetAllParameters(current.GetParameters()))
                {
                    return current;
                }
            }
            throw new InvalidOperationException("Could not resolve any constructors from for the implementing type: " + implementingType.FullName);
        }

        private bool CanGetAllParameters(IEnumerable<ParameterInfo> parameters)
        {
            return parameters.All(new Func<ParameterInfo, bool>(this.CanGetParameter));
        }

        private bool CanGetParameter(ParameterInfo a)
        {
            // The registration without a name is tried first, then the named one.
            return this.canGetInstance(a.ParameterType, string.Empty) || this.canGetInstance(a.ParameterType, GetServiceName(a));
        }
    }
}
