/*
 * Wraps an Android WebView in a linear layout and exposes a call that loads a JavaScript proxy for
 * every plugin type registered in the application's service container. Each plugin type is turned
 * into script text by PluginUtility and then evaluated in the page currently held by the web view.
 */
using Android.Content;
using Android.Webkit;
using Android.Widget;
using EvviRel.AppBase;
using EvviRel.AppBase.PluginManager;
using System;
using System.Linq;

namespace EvviRel.PlatformAndroid.Controls
{
    public class BaseDroidWebView : LinearLayout
    {

        #region Properties
        protected Android.Webkit.WebView webView;

        /// <summary>
        /// Exposed by class to allow acces to the internal WebView.
        /// </summary>
        public Android.Webkit.WebView WebView { get => webView;}

        #endregion

        public BaseDroidWebView(Context context) : base(context)
        {

        }

        #region  Methods
        public void InjectRegisteredPlugins()
        {
            // ToList is needed because ForEach is defined on List, not on the enumerable the
            // container returns.
            var plugins = MApplication.Instance.ServiceContainer.EnumerateRegisteredServices<IPlugin>().ToList();
            plugins.ForEach(new Action<Type>(this.inject));

        }

        private void evaluateJs(string js)
        {
            // The null callback means any value the script returns is discarded.
            webView.EvaluateJavascript(js, null);
        }

        private void inject(Type pluginType)
        {
            var js = PluginUtility.ExtractPluginJsProxy(pluginType);
            this.evaluateJs(js);
        }

        #endregion
    }
}
