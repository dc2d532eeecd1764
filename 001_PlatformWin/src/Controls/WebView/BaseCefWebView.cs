using System;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.Event;
using EvviRel.AppBase;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.PluginManager;
using EvviRel.AppBase.WebView;

namespace Platform_Win.Controls.WebView
{
    /// <summary>
    /// Panel holding one browser, shared by the single-page and the desktop web views: it is the
    /// IWebView their handlers run scripts through, binds the interop object when the page asks
    /// for it, and injects the registered plugins' script proxies into the page.
    /// </summary>
    public abstract class BaseCefWebView : Panel, IWebView
    {
        public const string InteropObjectName = "CsJsInterop";

        protected CChromiumWebBrowser browser;

        public CChromiumWebBrowser Browser
        {
            get { return browser; }
        }

        public abstract WebViewHandler WebViewHandler { get; }

        public abstract void ExecuteScript(string scriptSrc, string pageId);

        /// <summary>
        /// Raised when the page binds an object that is not bound yet; only the interop object is
        /// known, and a repository binds it once.
        /// </summary>
        protected void OnResolveJavascriptObject(object sender, JavascriptBindingEventArgs e)
        {
            if (e.ObjectName == InteropObjectName && !e.ObjectRepository.IsBound(InteropObjectName))
            {
                e.ObjectRepository.Register(InteropObjectName, new JsInterop(), BindingOptions.DefaultBinder);
            }
        }

        /// <summary>
        /// Runs every registered IPlugin's script proxy in the main frame, in registration order.
        /// </summary>
        protected void InjectRegisteredPlugins(CChromiumWebBrowser target)
        {
            var container = MApplication.Instance?.ServiceContainer;
            if (target == null || container == null)
                return;
            foreach (var pluginType in container.EnumerateRegisteredServices<IPlugin>().ToList())
            {
                target.GetMainFrame().ExecuteJavaScriptAsync(PluginUtility.ExtractPluginJsProxy(pluginType));
            }
        }
    }
}
