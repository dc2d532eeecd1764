// Stand-in for CefSharp, the Chromium browser engine (not served here). No browser process, no
// rendering, no script: the control keeps the address and the page it was given, records the
// scripts it is asked to run, and lets the objects bound for the page be called the way the
// page's JavaScript would call them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly Dictionary<string, ISchemeHandlerFactory> schemes =
            new Dictionary<string, ISchemeHandlerFactory>(StringComparer.OrdinalIgnoreCase);

        public static bool IsInitialized { get; private set; }

        /// <summary>Tasks meant for the engine's UI thread run on the pool here.</summary>
        public static TaskFactory UIThreadTaskFactory { get; } = new TaskFactory();

        public static bool Initialize(CefSettingsBase settings)
        {
            if (settings != null)
                foreach (var scheme in settings.CefCustomSchemes)
                    schemes[scheme.SchemeName] = scheme.SchemeHandlerFactory;
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            schemes.Clear();
            IsInitialized = false;
        }

        internal static ISchemeHandlerFactory GetSchemeHandlerFactory(string scheme)
        {
            schemes.TryGetValue(scheme ?? "", out var factory);
            return factory;
        }
    }

    public abstract class CefSettingsBase
    {
        public List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }
}
