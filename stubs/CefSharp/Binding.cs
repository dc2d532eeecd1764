// Stand-in for CefSharp (see Cef.cs): the repository of C# objects bound for the page. The page's
// script side is the two members marked below: BindObjectAsync (what CefSharp.BindObjectAsync does
// in the page) and Call (what `Name.method(args)` does in the page).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CefSharp.Event;

namespace CefSharp
{
    /// <summary>
    /// Keeps bound objects in a name-keyed dictionary guarded by a lock, where registering a name
    /// twice throws. Call finds the first public instance method, not declared by object, whose
    /// parameter count matches and whose name equals the one asked, or its lower-case-first form
    /// when CamelCaseJavascriptNames is set. It converts each argument to its parameter type, with
    /// enums built from their value and other types through ChangeType, then invokes the method and
    /// rethrows the exception the method threw.
    /// </summary>
    public interface IJavascriptObjectRepository : IDisposable
    {
        JavascriptBindingSettings Settings { get; }
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        void Register(string name, object objectToBind, BindingOptions options = null);
        bool IsBound(string name);
        void UnRegisterAll();

        /// <summary>Page side: asks for the named objects, resolving those not yet bound.</summary>
        void BindObjectAsync(params string[] names);

        /// <summary>Page side: calls a method of a bound object as the page's script would.</summary>
        object Call(string objectName, string methodName, params object[] args);
    }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder => new BindingOptions();

        /// <summary>Script names are the C# names with a lower-case first letter.</summary>
        public bool CamelCaseJavascriptNames { get; set; } = true;
    }
}

namespace CefSharp.Event
{
    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }

        public IJavascriptObjectRepository ObjectRepository { get; }
        public string ObjectName { get; }
    }
}

namespace CefSharp.Internals
{
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, KeyValuePair<object, BindingOptions>> objects =
            new Dictionary<string, KeyValuePair<object, BindingOptions>>();

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        public event EventHandler<JavascriptBindingEventArgs> ResolveObject;

        public void Register(string name, object objectToBind, BindingOptions options = null)
        {
            lock (objects)
            {
                if (objects.ContainsKey(name))
                    throw new ArgumentException("Object already bound: " + name);
                objects[name] = new KeyValuePair<object, BindingOptions>(objectToBind, options ?? BindingOptions.DefaultBinder);
            }
        }

        public bool IsBound(string name)
        {
            lock (objects)
                return objects.ContainsKey(name);
        }

        public void UnRegisterAll()
        {
            lock (objects)
                objects.Clear();
        }

        /// <summary>
        /// Raises ResolveObject synchronously, once for each name that is not yet bound, and
        /// returns nothing, whereas CefSharp's page-side CefSharp.BindObjectAsync returns a
        /// promise.
        /// </summary>
        public void BindObjectAsync(params string[] names)
        {
            foreach (var name in names)
                if (!IsBound(name))
                    ResolveObject?.Invoke(this, new JavascriptBindingEventArgs(this, name));
        }

        public object Call(string objectName, string methodName, params object[] args)
        {
            KeyValuePair<object, BindingOptions> bound;
            lock (objects)
            {
                if (!objects.TryGetValue(objectName, out bound))
                    throw new InvalidOperationException(objectName + " is not bound");
            }
            args = args ?? new object[0];
            var target = bound.Key;
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.DeclaringType != typeof(object) && m.GetParameters().Length == args.Length)
                .FirstOrDefault(m => m.Name == methodName ||
                                     (bound.Value.CamelCaseJavascriptNames && ScriptName(m.Name) == methodName));
            if (method == null)
                throw new MissingMethodException(target.GetType().Name, methodName);
            var parameters = method.GetParameters();
            var converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                converted[i] = Convert(args[i], parameters[i].ParameterType);
            try
            {
                return method.Invoke(target, converted);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static string ScriptName(string name) =>
            name.Length == 0 ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            UnRegisterAll();
        }
    }
}
