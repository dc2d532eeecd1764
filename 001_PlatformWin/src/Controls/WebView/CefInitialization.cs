using CefSharp;
using CefSharp.WinForms;
using EvviRel.AppBase.Log;

namespace Platform_Win.Controls.WebView
{
    /// <summary>
    /// Starts and stops the browser engine for the whole process. Pages are served by
    /// CustomSchemeHandlerFactory, so it is registered for the "http" scheme before any browser
    /// is created.
    /// </summary>
    public static class CefInitialization
    {
        public static void Initialize()
        {
            if (Cef.IsInitialized)
                return;
            var settings = new CefSettings();
            settings.RegisterScheme(new CefCustomScheme
            {
                SchemeName = CustomSchemeHandlerFactory.SchemeName,
                SchemeHandlerFactory = new CustomSchemeHandlerFactory()
            });
            Cef.Initialize(settings);
            Logger.info("Browser engine initialized");
        }

        /// <summary>
        /// Runs before the application shuts down, while pages may still call in: their bound
        /// objects are dropped from every open web view.
        /// </summary>
        public static void PreShutDown()
        {
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                DropBindings(form);
        }

        private static void DropBindings(System.Windows.Forms.Control control)
        {
            if (control is BaseCefWebView view && view.Browser != null && !view.Browser.IsDisposed)
                view.Browser.JavascriptObjectRepository.UnRegisterAll();
            foreach (System.Windows.Forms.Control child in control.Controls)
                DropBindings(child);
        }

        public static void ShutDown()
        {
            if (Cef.IsInitialized)
                Cef.Shutdown();
        }
    }
}
