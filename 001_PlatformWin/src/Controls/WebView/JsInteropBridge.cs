/*
 * Exposes a fixed set of JavaScript-callable names to one page and forwards each call to
 * WvHandler, which must be set before the page calls in. Most entry points check that they run on
 * the thread named WebThread and return the handler's answer to the page synchronously. Execute
 * and Open instead post the work as a platform event, so the page gets nothing back. Overloads
 * that share a JsMethod name differ only in argument count, and the shorter ones pass null for the
 * bind structure and debug flag.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.WebView;

namespace Platform_Win.Controls.WebView
{
    /// <summary>
    /// The [JsMethod] handler of one page shown inside the desktop browser (a screen, the menu or
    /// a dialog): the page's calls go to its WebViewHandler, as CefWebView does for a page of its
    /// own.
    /// </summary>
    public class JsInteropBridge
    {
        /// <summary>
        /// This property is read on every call, so replacing it redirects later calls. Execute and
        /// Open copy it into a local first, so work they have already posted keeps the handler that
        /// was set when the page called.
        /// </summary>
        public WebViewHandler WvHandler { get; set; }

        [JsMethod("bindKoObservable")]
        public string BindKoObservable(string obsPath, string propPath)
        {
            // Each synchronous entry point checks the thread before it touches the handler.
            // Execute, Open, Log and GetLanguage make no such check.
            WinPlatform.Instance.CheckThreadName("WebThread");
            return WvHandler.bindKoObservable(obsPath, propPath, null, null);
        }

        [JsMethod("bindKoObservable")]
        public string BindKoObservable(string obsPath, string propPath, string bindStructure, string enabledebug)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            return WvHandler.bindKoObservable(obsPath, propPath, bindStructure, enabledebug);
        }

        [JsMethod("bindKoObservableArray")]
        public string BindKoObservableArray(string obsPath, string propPath)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            return WvHandler.bindKoObservableArray(obsPath, propPath, null, null);
        }

        [JsMethod("bindKoObservableArray")]
        public string BindKoObservableArray(string obsPath, string propPath, string bindStructure, string enabledebug)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            return WvHandler.bindKoObservableArray(obsPath, propPath, bindStructure, enabledebug);
        }

        [JsMethod("lateBindKoObservable")]
        public void LateBindKoObservable(string obsPath, string propPath)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            WvHandler.lateBindKoObservable(obsPath, propPath);
        }

        [JsMethod("lateBindKoObservable")]
        public void LateBindKoObservable(string jsonArgs)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            WvHandler.lateBindKoObservable(jsonArgs);
        }

        [JsMethod("unregisterObservable")]
        public void UnregisterObservable(string observableKey)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            WvHandler.unregisterObservable(observableKey);
        }

        [JsMethod("unregisterObservables")]
        public void UnregisterObservables(string observableKeys)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            // The keys arrive as one comma-separated string, so "a,b,c" becomes three keys. An
            // empty string yields a single empty key.
            WvHandler.unregisterObservables(observableKeys.Split(','));
        }

        [JsMethod("updateProperty")]
        public void UpdateProperty(string obsPath, string newValue)
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            WvHandler.updateProperty(obsPath, newValue);
        }

        /// <summary>
        /// Queued on the platform's event thread; the handler's result is not returned.
        /// </summary>
        [JsMethod("execute")]
        public void Execute(string jsonSerializedParams)
        {
            // The local copy is what the queued delegate uses, because the delegate runs later on
            // the event thread.
            var handler = WvHandler;
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(new MEventHandler.EventDelegatePre(ev =>
            {
                handler.execute(null, jsonSerializedParams);
                // The string returned by execute is dropped, and the delegate always reports
                // EventResult.Canceled.
                return EventResult.Canceled();
            })), null);
        }

        [JsMethod("executeImmediate")]
        public string ExecuteImmediate(string obsKey, string jsonSerializedParams)
        {
            // Unlike Execute, this runs synchronously on WebThread and hands the handler's string
            // straight back to the page. It also passes obsKey where Execute passes null.
            WinPlatform.Instance.CheckThreadName("WebThread");
            return WvHandler.execute(obsKey, jsonSerializedParams);
        }

        [JsMethod("Open")]
        public void Open(string jsonSerializedParams)
        {
            var handler = WvHandler;
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(new MEventHandler.EventDelegatePre(ev =>
            {
                handler.Open(jsonSerializedParams);
                return EventResult.Canceled();
            })), null);
        }

        [JsMethod("Log")]
        public void Log(string text)
        {
            WvHandler.Log(text);
        }

        [JsMethod("NotifyKnockoutReady")]
        public void NotifyKnockoutReady()
        {
            WinPlatform.Instance.CheckThreadName("WebThread");
            // Hands the application-wide DisableAutocorrection setting to the handler at the
            // moment the page reports that Knockout is ready.
            WvHandler.NotifyKnockoutReady(MApplication.Instance.DisableAutocorrection);
        }

        [JsMethod("GetLanguage")]
        public string GetLanguage()
        {
            return WvHandler.GetLanguage();
        }
    }
}
