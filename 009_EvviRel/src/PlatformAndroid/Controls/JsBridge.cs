using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Webkit;
using Java.Interop;
using Newtonsoft.Json.Linq;

namespace EvviRel.PlatformAndroid.Controls
{
	/// <summary>
	/// Keeps the interop handler of each page by its page id. A page's script reaches C# through the
	/// CsJsInterop object (JsInterop), naming its page id, the script-facing name of a method
	/// (JsMethodAttribute) and the arguments; the bridge calls the method of that page's handler that
	/// carries the name and takes that many arguments.
	/// </summary>
	public static partial class JsBridge
	{
		private static readonly Dictionary<string, object> handlers = new Dictionary<string, object>();

		public static void RegisterHandler(object handler, string pageId)
		{
			lock (handlers)
				handlers[pageId] = handler;
		}

		public static void UnregisterHandler(string pageId)
		{
			lock (handlers)
				handlers.Remove(pageId);
		}

		/// <summary>
		/// Calls the named method on the page's handler and returns its result as a string (null for
		/// a void method). An unknown page or method throws.
		/// </summary>
		public static string Invoke(string pageId, string methodName, string[] args)
		{
			object handler;
			lock (handlers)
			{
				if (!handlers.TryGetValue(pageId, out handler))
					throw new InvalidOperationException("No interop handler registered for page " + pageId);
			}

			var method = handler.GetType()
				.GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(m => m.GetCustomAttribute<JsMethodAttribute>()?.Name == methodName
				                     && m.GetParameters().Length == args.Length);
			if (method == null)
				throw new MissingMethodException(handler.GetType().Name, methodName + "/" + args.Length);

			return method.Invoke(handler, args.Cast<object>().ToArray())?.ToString();
		}
	}

	/// <summary>
	/// The object bound to the page as CsJsInterop. The page calls call(pageId, method, argsJson) with
	/// the arguments as a JSON array.
	/// </summary>
	public class JsInterop : Java.Lang.Object
	{
		[JavascriptInterface]
		[Export("call")]
		public string Call(string pageId, string method, string argsJson)
		{
			var args = string.IsNullOrEmpty(argsJson)
				? new string[0]
				: JArray.Parse(argsJson).Select(a => a.Type == JTokenType.Null ? null : a.Type == JTokenType.String ? (string)a : a.ToString(Newtonsoft.Json.Formatting.None)).ToArray();
			return JsBridge.Invoke(pageId, method, args);
		}
	}
}
