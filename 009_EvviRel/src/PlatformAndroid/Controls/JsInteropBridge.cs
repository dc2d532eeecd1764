/*
 * Exposes the page's script bridge methods under the names in their JsMethod attributes and
 * forwards each call to WvHandler, while JsBridge keeps each page's WebViewHandler by page id. The
 * two-argument overloads pass null for the binding structure and the debug flag. Execute and Open
 * are queued as platform events and return at once; all other calls run on the calling thread and
 * return the handler's result directly.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.WebView;

namespace EvviRel.PlatformAndroid.Controls
{
	/// <summary>
	/// The interop handler of one Android page: each script-facing method hands on to the page's
	/// WebViewHandler, as the Windows web view's methods of the same names do.
	/// </summary>
	public class JsInteropBridge
	{
		/// <summary>
		/// Must be set before the first script call; every method dereferences it, so a null
		/// handler throws NullReferenceException.
		/// </summary>
		public WebViewHandler WvHandler { get; set; }

		[JsMethod("bindKoObservable")]
		public string BindKoObservable(string obsPath, string propPath) => WvHandler.bindKoObservable(obsPath, propPath, null, null);

		[JsMethod("bindKoObservable")]
		public string BindKoObservable(string obsPath, string propPath, string bindStructure, string enabledebug) =>
			WvHandler.bindKoObservable(obsPath, propPath, bindStructure, enabledebug);

		[JsMethod("bindKoObservableArray")]
		public string BindKoObservableArray(string obsPath, string propPath) => WvHandler.bindKoObservableArray(obsPath, propPath, null, null);

		[JsMethod("bindKoObservableArray")]
		public string BindKoObservableArray(string obsPath, string propPath, string bindStructure, string enabledebug) =>
			WvHandler.bindKoObservableArray(obsPath, propPath, bindStructure, enabledebug);

		[JsMethod("lateBindKoObservable")]
		public void LateBindKoObservable(string obsPath, string propPath) => WvHandler.lateBindKoObservable(obsPath, propPath);

		[JsMethod("lateBindKoObservable")]
		public void LateBindKoObservable(string jsonArgs) => WvHandler.lateBindKoObservable(jsonArgs);

		[JsMethod("unregisterObservable")]
		public void UnregisterObservable(string observableKey) => WvHandler.unregisterObservable(observableKey);

		/// <summary>
		/// Keys arrive as one comma-separated string, for example "a,b" becomes ["a","b"]. Spaces
		/// are not trimmed, so "a, b" yields " b" as the second key.
		/// </summary>
		[JsMethod("unregisterObservables")]
		public void UnregisterObservables(string observableKeys) => WvHandler.unregisterObservables(observableKeys.Split(','));

		[JsMethod("updateProperty")]
		public void UpdateProperty(string obsPath, string newValue) => WvHandler.updateProperty(obsPath, newValue);

		/// <summary>Runs through the platform's event queue, not on the calling thread.</summary>
		[JsMethod("execute")]
		public void Execute(string jsonSerializedParams)
		{
			MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(new MEventHandler.EventDelegatePre(ev =>
			{
				WvHandler.execute(null, jsonSerializedParams);
				return EventResult.Canceled();
			})), null);
		}

		[JsMethod("executeImmediate")]
		public string ExecuteImmediate(string obsKey, string jsonSerializedParams) => WvHandler.execute(obsKey, jsonSerializedParams);

		[JsMethod("Open")]
		public void Open(string jsonSerializedParams)
		{
			MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(new MEventHandler.EventDelegatePre(ev =>
			{
				WvHandler.Open(jsonSerializedParams);
				return EventResult.Canceled();
			})), null);
		}

		[JsMethod("NotifyKnockoutReady")]
		public void NotifyKnockoutReady() => WvHandler.NotifyKnockoutReady(MApplication.Instance.DisableAutocorrection);

		[JsMethod("GetLanguage")]
		public string GetLanguage() => MApplication.Instance.GetLanguage();
	}

	public static partial class JsBridge
	{
		/// <summary>
		/// Every read and write locks this dictionary; registering a page id again replaces its
		/// handler.
		/// </summary>
		private static readonly Dictionary<string, WebViewHandler> webViewHandlers = new Dictionary<string, WebViewHandler>();

		public static void RegisterWebViewHandler(WebViewHandler handler, string pageId)
		{
			lock (webViewHandlers)
				webViewHandlers[pageId] = handler;
		}

		public static WebViewHandler GetWebViewHandlerByPageId(string pageId)
		{
			// An unknown page id gives null rather than throwing.
			lock (webViewHandlers)
				return webViewHandlers.TryGetValue(pageId, out var h) ? h : null;
		}

		/// <summary>Drops the page's interop handler and WebViewHandler.</summary>
		public static void UnregisterAll(string pageId)
		{
			// Removing an id that was never registered leaves the dictionary unchanged.
			UnregisterHandler(pageId);
			lock (webViewHandlers)
				webViewHandlers.Remove(pageId);
		}
	}
}
