/*
 * Calls public instance methods on one plugin by name, choosing the overload from the runtime
 * types of the supplied arguments. GetMethodInfo looks the method up through the custom
 * InternalBinder and wraps it in a PluginInvocationResolver that is cached per MethodInfo. Both
 * CheckInvokability and Invoke go through that lookup. During the call the same binder converts
 * Json.NET tokens, longs and primitive values to the parameter types. When the plugin's Mutex flag
 * is set, calls on this invoker run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace EvviRel.AppBase.PluginManager.Invoker
{
    public class PluginInvoker
    {
        
        private readonly IPlugin plugin;
        /// <summary>
        /// The count is one, so with Mutex set at most one Invoke on this invoker runs at a time.
        /// Other invokers for the same plugin have their own semaphore and are not held back by
        /// this one.
        /// </summary>
        private readonly SemaphoreSlim restraint = new SemaphoreSlim(1);
        private readonly System.Type pluginType;
        
        /// <summary>
        /// Guarded by a lock in GetCachedPluginInvocationResolver, so concurrent lookups, including
        /// those made outside the semaphore, add each MethodInfo only once.
        /// </summary>
        private readonly Dictionary<MethodInfo, PluginInvocationResolver> methodInfos = new Dictionary<MethodInfo, PluginInvocationResolver>();

        private PluginInvoker(IPlugin p) {
            plugin = p;
            pluginType = plugin.GetType();
        }

        public static PluginInvoker Of(IPlugin plugin) => new PluginInvoker(plugin);

        /// <summary>
        /// Resolves the method exactly as Invoke would, so an unknown name or mismatched arguments
        /// throws here before any permission check.
        /// </summary>
        public void CheckInvokability(string methodName, params object[] arguments) {
            var m = GetMethodInfo(methodName, arguments);
            m.CheckInvokability(plugin);
        }

        public object Invoke(string methodName, params object[] arguments) {
            // Mutex is read once and kept, so the finally block releases only when this call
            // actually waited, even if the flag changes in the meantime.
            var locked = plugin.Mutex;
            if (locked) restraint.Wait();
            try {
                var m = GetMethodInfo(methodName, arguments);
                var o = m.Invoke(plugin, arguments);
                
                return o;
            } finally {
                if (locked) restraint.Release();
            }
        }
        
        private PluginInvocationResolver GetMethodInfo(string methodName, IEnumerable<object> arguments) {
            // Overload choice is left to InternalBinder.SelectMethod. Argument types come from
            // each value's GetType, so every argument must be non-null.
            var methodInfo = pluginType.GetMethod(methodName,
                                                  BindingFlags.Instance | BindingFlags.Public,
                                                  Binder,
                                                  arguments.Select(o => o.GetType()).ToArray(),
                                                  null);
            if (methodInfo == null) throw new PluginInvokerException("The method " + methodName + " was not found in given plugin or it's arguments don't match given arguments (empty optional arguments are not handled yet)");
            return GetCachedPluginInvocationResolver(methodInfo);
        }

        private PluginInvocationResolver GetCachedPluginInvocationResolver(MethodInfo forMethodInfo) {
            // The first lookup for a MethodInfo creates the resolver and later lookups reuse it.
            // Resolvers are created with an empty permission array, so their permission check
            // returns without asking the plugin.
            lock (methodInfos) {
                if (methodInfos.TryGetValue(forMethodInfo, out var cachedMethodInfo)) return cachedMethodInfo;
                cachedMethodInfo = PluginInvocationResolver.Of(forMethodInfo, new int[] { });
                methodInfos.Add(forMethodInfo, cachedMethodInfo);
                return cachedMethodInfo;
            }
        }
        /// <summary>
        /// One binder instance serves all invokers and the resolvers, which pass it to
        /// MethodInfo.Invoke.
        /// </summary>
        internal static readonly Binder Binder = new InternalBinder();
        
        private class InternalBinder : Binder
        {

            /// <summary>
            /// Reflection calls this when an argument's type does not fit its parameter. A JObject
            /// is deserialized straight into the target type, a JArray is converted element by
            /// element, a long becomes an enum value through Enum.ToObject, and anything else goes
            /// through Convert.ChangeType.
            /// </summary>
            public override object ChangeType(object value, System.Type type, System.Globalization.CultureInfo culture) {
                if (value is Newtonsoft.Json.Linq.JObject jObject) {
                    return jObject.ToObject(type);
                }
                if (value is Newtonsoft.Json.Linq.JArray jArray) {
                    Array o;
                    // ToObject returns objects, so the converted elements land in an object[] and
                    // are then copied into a new array of the real element type. For example, a
                    // JArray [1, 2] bound to int[] becomes object[] {1, 2} and then int[] {1, 2}.
                    var   t = type.GetElementType();
                    var   a = jArray.Select(jToken => jToken.ToObject(t)).ToArray();
                    System.Array.Copy(a, o = Array.CreateInstance(t, a.Length), o.Length);
                    return o;
                }
                // A long such as 2 becomes the enum member whose underlying value is 2. This pairs
                // with the long-to-enum rule in SelectMethod.
                if (type.IsEnum && value is long) {
                    return Enum.ToObject(type, value);
                }
                return System.Convert.ChangeType(value, type );
            }

            public override MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, System.Type[] types, ParameterModifier[] modifiers) {
                // Keeps candidates whose parameter count equals the argument count and where every
                // argument fits its parameter. It returns the first such candidate without
                // ranking, or null, which makes GetMethodInfo throw. A JObject fits any
                // non-primitive parameter and a JArray fits any array parameter.
                return match.Where(m => m.GetParameters().Length == types.Length).Where(m => { var matches = m.GetParameters().Zip(types, (parameter, argumentType) => (parameter, argumentType)).All(a => {
                                                                                                    var (pi, t) = a;
                                                                                                    if (t == typeof(Newtonsoft.Json.Linq.JObject) && !pi.ParameterType.IsPrimitive) return true;
                                                                                                    if (t == typeof(Newtonsoft.Json.Linq.JArray) && pi.ParameterType.IsArray) return true;
                                                                                                    // If either side is non-primitive, assignability
                                                                                                    // decides. Two primitives always fit, for example a
                                                                                                    // long argument for an int parameter, so a long
                                                                                                    // above int.MaxValue fails only later, when
                                                                                                    // Convert.ChangeType runs.
                                                                                                    if (!pi.ParameterType.IsPrimitive || !t.IsPrimitive) {
                                                                                                        if (pi.ParameterType.IsAssignableFrom(t)) return true;
                                                                                                    } else {
                                                                                                        return true;
                                                                                                    }
                                                                                                    // An enum parameter is not primitive, so it reaches
                                                                                                    // this line and accepts a long argument.
                                                                                                    return pi.ParameterType.IsEnum && t == typeof(long);
                                                                                                });
                                                                                                return matches;
                                                                                            }).FirstOrDefault();
            }

            /// <summary>
            /// The lookups and invocations here rely on SelectMethod and ChangeType. The other
            /// binder operations throw NotSupportedException.
            /// </summary>
            public override void ReorderArgumentArray(ref object[] args, object state) => throw new System.NotSupportedException();
            public override PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, System.Type returnType, System.Type[] indexes, ParameterModifier[] modifiers) => throw new System.NotSupportedException();
            public override FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
            public override MethodBase BindToMethod(BindingFlags bindingAttr, MethodBase[] match, ref object[] args, ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, string[] names, out object state) => throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Thrown for a missing or mismatched method and for refused permissions.
    /// </summary>
    public class PluginInvokerException : System.Exception
    {

        public PluginInvokerException(string message) : base(message) { }
    }
}
