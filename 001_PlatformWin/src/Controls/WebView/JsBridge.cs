using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CefSharp;
using EvviRel.AppBase.WebView;

namespace Platform_Win.Controls.WebView
{
    /// <summary>
    /// Registry of everything one page id stands for: the object whose [JsMethod] methods the page
    /// calls, its WebViewHandler, the browser that shows it and the frame it was loaded into. The
    /// page's calls come in through JsInterop and are dispatched here by page id.
    /// </summary>
    public static class JsBridge
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, object> handlers = new Dictionary<string, object>();
        private static readonly Dictionary<string, WebViewHandler> webViewHandlers = new Dictionary<string, WebViewHandler>();
        private static readonly Dictionary<string, CChromiumWebBrowser> browsers = new Dictionary<string, CChromiumWebBrowser>();
        private static readonly Dictionary<string, IFrame> frames = new Dictionary<string, IFrame>();

        public static void RegisterHandler(object handler, string pageId)
        {
            lock (_lock)
                handlers[pageId] = handler;
        }

        public static void RegisterWebViewHandler(WebViewHandler handler, string pageId)
        {
            lock (_lock)
                webViewHandlers[pageId] = handler;
        }

        /// <summary>
        /// The browser's engine id is known only once the browser exists, so the control is kept
        /// and matched to the id when a request arrives.
        /// </summary>
        public static void RegisterPendingBrowser(CChromiumWebBrowser browser, string pageId)
        {
            lock (_lock)
                browsers[pageId] = browser;
        }

        public static void RegisterFrame(IFrame frame, string pageId)
        {
            lock (_lock)
                frames[pageId] = frame;
        }

        /// <summary>
        /// Drops the page's handler, WebViewHandler and frame; the browser stays, as on the
        /// desktop page that other page ids share.
        /// </summary>
        public static void UnregisterAllX(string pageId)
        {
            if (pageId == null)
                return;
            lock (_lock)
            {
                handlers.Remove(pageId);
                webViewHandlers.Remove(pageId);
                frames.Remove(pageId);
            }
        }

        /// <summary>
        /// Drops everything registered for the page id, its browser included.
        /// </summary>
        public static void UnregisterAll(string pageId)
        {
            if (pageId == null)
                return;
            lock (_lock)
            {
                UnregisterAllX(pageId);
                browsers.Remove(pageId);
            }
        }

        public static object GetHandlerByPageId(string pageId)
        {
            if (pageId == null)
                return null;
            lock (_lock)
                return handlers.TryGetValue(pageId, out var h) ? h : null;
        }

        public static WebViewHandler GetWebViewHandlerByPageId(string pageId)
        {
            if (pageId == null)
                return null;
            lock (_lock)
                return webViewHandlers.TryGetValue(pageId, out var h) ? h : null;
        }

        /// <summary>
        /// The page id whose browser has the given engine id; null when no registered browser has.
        /// </summary>
        public static string GetHandlerPageIdByBrowserId(int browserId)
        {
            lock (_lock)
            {
                foreach (var entry in browsers)
                {
                    var core = entry.Value.IsDisposed ? null : entry.Value.BrowserCore;
                    if (core != null && core.Identifier == browserId)
                        return entry.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the method that the page's handler exposes under the given [JsMethod] name and
        /// takes as many arguments as given; the result is returned as text, null for none.
        /// </summary>
        public static string Invoke(string pageId, string methodName, object[] args)
        {
            var handler = GetHandlerByPageId(pageId);
            if (handler == null)
                throw new InvalidOperationException("No handler registered for page " + pageId);
            args = args ?? new object[0];
            var method = handler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.GetCustomAttribute<JsMethodAttribute>()?.Name == methodName &&
                                     m.GetParameters().Length == args.Length);
            if (method == null)
                throw new MissingMethodException(handler.GetType().Name, methodName);
            var parameters = method.GetParameters();
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                var type = parameters[i].ParameterType;
                values[i] = args[i] == null || type.IsInstanceOfType(args[i])
                    ? args[i]
                    : Convert.ChangeType(args[i], type, CultureInfo.InvariantCulture);
            }
            try
            {
                return method.Invoke(handler, values)?.ToString();
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }
    }
}
