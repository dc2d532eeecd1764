/*
 * Serves web view resources by name as bytes. It looks first in a core cache, then in registered
 * UIX pages, then in a replaceable cache, and last in an on-demand loader whose cacheable results
 * are kept. Entries flagged for postprocessing are rewritten on every read: legacy translation
 * markers become translated text, a page id placeholder is filled in and a base stylesheet link is
 * switched by language. Main pages can instead be rendered through the dashboard page. One shared
 * instance is reached through Instance, and a subclass may install its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using System;
using System.Collections.Concurrent;

namespace EvviRel.AppBase.WebView
{
    using UIXView;
    using UIXView.Renderers.standard;
    using global::AppBase.X.UIX;

    public class WebViewCacheManager
    {
        /// <summary>
        /// A page whose name ends with MAIN_PAGE_EXTENSION is a main page, rendered through the
        /// dashboard page when the UIX style is on.
        /// </summary>
        private static class Window
        {
            public const string MAIN_PAGE_EXTENSION = ".main.html";
        }

        private static WebViewCacheManager instance;
        /// <summary>
        /// Captures the text between the first pair of double quotes, so a name passed as "a.css"
        /// with its quotes is reduced to a.css before lookup.
        /// </summary>
        protected readonly Regex Quotes = new Regex("\\\"([^\"]+)\\\"");

        // Core cache
        // Should not be changed 

        protected readonly Dictionary<string, IWebViewCacheEntry> CoreCache = new Dictionary<string, IWebViewCacheEntry>();

        // Cache
        // May be changed

        protected readonly Dictionary<string, IWebViewCacheEntry> Cache = new Dictionary<string, IWebViewCacheEntry>();

        /// <summary>
        /// UIX pages keyed by name without the leading ~; Get looks here before Cache, and the
        /// uix-investor-dashboard entry is used to render main pages.
        /// </summary>
        readonly Dictionary<string, IHtmlSource> uixViews = new Dictionary<string, IHtmlSource>();

        protected WebViewCacheManager()
        {
        }

        public void AddPage(string name, IHtmlSource page)
        {
            // Removing first makes AddPage replace an existing page instead of throwing on a
            // duplicate key.
            uixViews.Remove(name);
            uixViews.Add(name, page);
        }

        /// <summary>
        /// The page argument is not used; the entry is removed by name alone.
        /// </summary>
        public void RemovePage(string name, IHtmlSource page)
        {
            uixViews.Remove(name);
        }

        public void RemovePage(string name)
        {
            uixViews.Remove(name);
        }

        // Install cache from a dictionary
        public void Install(Dictionary<string, IWebViewCacheEntry> cache)
        {
            // A null dictionary is ignored; each entry overwrites any Cache entry of the same
            // name.
            if (cache == null) return;
            foreach (string s in cache.Keys)
            {
                UpdateCacheLine(s, cache[s]);
            }
        }

        // Install core cache from a dictionary
        public void InstallCore(Dictionary<string, IWebViewCacheEntry> cache)
        {
            // Core entries are checked first by Get, so they shadow UIX pages and Cache entries of
            // the same name.
            if (cache == null) return;
            foreach (string s in cache.Keys)
            {
                UpdateCoreCacheLine(s, cache[s]);
            }
        }

        /// <summary>
        /// Rebuilds the ~desktype.css entry from the current font size plus, in dark mode, the
        /// dark-mode stylesheet, stores it in Cache and then notifies the synchronization registry
        /// with null arguments.
        /// </summary>
        public void UpdateDynamicStyle()
        {
            StringBuilder css = GetDynamicStyle();
            if (MApplication.Instance.IsDarkMode())
            {
                css.Append(Instance.GetDarkModeStyle());
            }
            UpdateCacheLine("~desktype.css", new WebViewCacheEntry { Content = Encoding.UTF8.GetBytes(css.ToString()) });
            WebPageSynchronizationRegistry.OnWebPageSynchronized(null, null);
        }

        protected virtual StringBuilder GetDynamicStyle()
        {
            StringBuilder css = new StringBuilder();
            int ssd = MApplication.Instance.GetFontSize();
            css.AppendLine(".HTMLInvostyle * { font-size: " + ssd + "pt !important; }");
            return css;
        }

        /// <summary>
        /// Returns null when dark mode is off, and an empty builder when ~css/dark-mode.css cannot
        /// be found.
        /// </summary>
        public virtual StringBuilder GetDarkModeStyle()
        {
            StringBuilder builder = null;

            // Is dark mode enabled?
            if (MApplication.Instance.IsDarkMode())
            {
                builder = new();
                byte[] css = Get("~css/dark-mode.css", false, null, null);
                if (css != null)
                {
                    string text = Encoding.UTF8.GetString(css);
                    builder.AppendLine(text);
                }
            }

            return builder;
        }

        protected virtual void UpdateCoreCacheLine(string name, IWebViewCacheEntry resource)
        {
            lock (CoreCache)
            {
                if (CoreCache.ContainsKey(name))
                {
                    CoreCache[name] = resource;
                }
                else
                {
                    CoreCache.Add(name, resource);
                }
            }
        }

        /// <summary>
        /// Inserts or replaces under the Cache lock; Get calls this while already holding that
        /// lock, which works because Monitor locks are reentrant.
        /// </summary>
        protected virtual void UpdateCacheLine(string name, IWebViewCacheEntry resource)
        {
            lock (Cache)
            {
                if (Cache.ContainsKey(name))
                {
                    Cache[name] = resource;
                }
                else
                {
                    Cache.Add(name, resource);
                }
            }
        }

        public void InvalidateCacheLine(string name)
        {
            lock (Cache)
            {
                Cache.Remove(name);
            }
        }

        /// <summary>
        /// Language prefixes for which postprocessed pages keep realBase.css; any other language
        /// gets fakeBase.css.
        /// </summary>
        static readonly List<string> REAL_BASE_DOMAINS = new List<string> {
            "www.google.",
            "www.twitter.",
            "www.startlap.",
            "www.sport.ro",
            "www.sport.hu",
            "www.eporner.",
            "sankakucomplex."
            };

        static readonly Regex LEGACY_KO_START;
        static readonly Regex LEGACY_KO_MAIN;
        static readonly Regex LEGACY_KO_END;

        static WebViewCacheManager()
        {
            LEGACY_KO_START = new Regex(@"<!--/\*bindinglegacy-([^*]+)\*/-->", RegexOptions.Compiled);
            LEGACY_KO_MAIN = new Regex(@"<!--/\*bindingmainlegacy-([^*]+)\*/-->", RegexOptions.Compiled);
            LEGACY_KO_END = new Regex(@"<!--/\*bindingendlegacy-([^*]+)\*/-->", RegexOptions.Compiled);
        }

        /// <summary>
        /// Renders resourceName through the registered uix-investor-dashboard page, which must be a
        /// LegacyScreenWrapperView; returns null, after logging, when that page is missing or of
        /// another type.
        /// </summary>
        private IWebViewCacheEntry CreateCacheLine(string resourceName, bool canBeCached, bool postprocessing)
        {
            if (uixViews.TryGetValue("uix-investor-dashboard", out var page))
            {
                if (!(page is LegacyScreenWrapperView legacyPage))
                {
                    Log.Logger.error("UIX GetCacheLine - Not Legacy page");
                    return null;
                }

                legacyPage.SetSrc(resourceName);
                // Render page to HTML
                StringBuilder sb = new StringBuilder();
                string text = page.Generate(sb, false);

                // Set the new cache line
                return new WebViewCacheEntry
                {
                    CanBeCached = canBeCached,
                    Content = Encoding.UTF8.GetBytes(text),

                    Postprocessing = postprocessing
                };
            }
            else
            {
                Log.Logger.error("No UIX page defined for ");
                return null;
            }
        }

        /// <summary>
        /// Only names containing .css.cshtml are changed: the last five characters are replaced by
        /// directory, so ~a.css.cshtml becomes ~a.css.cdirectory.
        /// </summary>
        private string ChangeToDirectoryName(string name)
        {
            if (name.IndexOf(".css.cshtml") < 0) return name;
            return name.Substring(0, name.Length - 5) + "directory";
        }

        /// <summary>
        /// Main-page entries are cached under the changed name. On a hit the cached render is
        /// returned, or the loaded entry when legacy is set; on a miss the page is rendered through
        /// the dashboard and stored only if rendering succeeded.
        /// </summary>
        private IWebViewCacheEntry GetCacheLineContent(string resourceName, IWebViewCacheEntry entry, bool legacy)
        {
            IWebViewCacheEntry wvce;
            if (Cache.TryGetValue(ChangeToDirectoryName(resourceName), out wvce))
            {
                if (legacy) return entry;
                return wvce;
            }
            else
            {
                IWebViewCacheEntry z = CreateCacheLine(resourceName, entry.CanBeCached, entry.Postprocessing);
                if (z != null) UpdateCacheLine(ChangeToDirectoryName(resourceName), z);
                return z;
            }
        }

        /// <summary>
        /// Returns null for an empty name or when no source has the resource; otherwise the stored
        /// bytes, or a postprocessed copy when the entry asks for it.
        /// </summary>
        public byte[] Get(string resourceName, bool legacy, string pageId = null, string language = null)
        {
            // Simple checks
            if (string.IsNullOrEmpty(resourceName))
            {
                Log.Logger.info("WebViewCache.Get empty resourceName!");
                return null;
            }

            Match m = Quotes.Match(resourceName);
            if (m != null && m.Success) resourceName = m.Groups[1].Value;

            // Names are normalized to start with ~, so a.css and ~a.css hit the same entry.
            if (!resourceName.StartsWith("~")) resourceName = "~" + resourceName;

            if (resourceName.ToLowerInvariant().EndsWith(Window.MAIN_PAGE_EXTENSION))
            {
                Log.Logger.info("");
                Log.Logger.info("WebViewCache.Get: ~/WEB/" + resourceName + "/" + pageId + "/" + (language ?? ""));
                Log.Logger.info("");
            }

            IWebViewCacheEntry cacheLine;

            // Try the Core Cache
            if (!CoreCache.TryGetValue(resourceName, out cacheLine))
            {

                // Global lock on cache for every.
                lock (Cache)
                {

                    // Try the get UIX page for this resource
                    cacheLine = GetCacheLineForUIX(resourceName);

                    // Otherwise try the cache
                    if (cacheLine == null) cacheLine = GetCacheLine(resourceName);

                    // Or try the on demand loading
                    if (cacheLine == null && OnDemandLoad != null)
                    {
                        // Loader results are stored only when CanBeCached; otherwise they serve
                        // this call alone and are requested again next time.
                        var ca = OnDemandLoad(resourceName);
                        if (ca != null)
                        {
                            if (ca.CanBeCached)
                            {
                                // This check is case-sensitive, unlike the logging check above, so
                                // a name ending in .MAIN.HTML is stored as an ordinary entry.
                                if (resourceName.EndsWith(Window.MAIN_PAGE_EXTENSION) && MApplication.Instance.UIXStyleEnabled)
                                    cacheLine = GetCacheLineContent(resourceName, ca, legacy);
                                else
                                {
                                    // Storing and then reading back returns the same entry while
                                    // keeping it for later calls.
                                    UpdateCacheLine(resourceName, ca);
                                    cacheLine = GetCacheLine(resourceName);
                                }
                            }
                            else
                                cacheLine = ca;
                        }
                    }
                }
            }

            if (cacheLine == null)
            {
                Log.Logger.info("WebViewCache: Missing... " + resourceName);
                return null;
            }

            // This flag becomes the HTML-encoding switch for main legacy markers and is false only
            // for .js.cshtml resources.
            bool debug = !resourceName.ToLowerInvariant().EndsWith(".js.cshtml");

            if (cacheLine.Postprocessing)
            {
                return GetCacheEntryContent(pageId, language, cacheLine, debug);
            }
            else
            {
                return cacheLine.Content;
            }
        }

        /// <summary>
        /// Works on a decoded copy, so the stored entry is left as it was; this runs on every read
        /// of a postprocessed entry.
        /// </summary>
        private byte[] GetCacheEntryContent(string pageId, string language, IWebViewCacheEntry ice, bool postprocess)
        {
            string sss = Encoding.UTF8.GetString(ice.Content, 0, ice.Content.Length);

            // Start markers become translated text in single quotes with inner single quotes
            // turned into backticks, main markers are HTML encoded when postprocess is set, and
            // end markers are inserted as translated.
            sss = LEGACY_KO_START.Replace(sss, m => TranslateToHtml(m, language, false, true));
            sss = LEGACY_KO_MAIN.Replace(sss, m => TranslateToHtml(m, language, postprocess));
            sss = LEGACY_KO_END.Replace(sss, m => TranslateToHtml(m, language, false));

            if (pageId != null)
            {
                sss = sss.Replace("__PAGE_ID__", pageId);
            }

            // The application language is lowercased and compared by prefix against
            // REAL_BASE_DOMAINS.
            sss = sss.Replace("~css/realBase.css.cshtml",
                (REAL_BASE_DOMAINS.Any(s => MApplication.Instance.GetLanguage().ToLower().StartsWith(s)) ? "~css/realBase.css.cshtml" : "~css/fakeBase.css.cshtml"));
            return Encoding.UTF8.GetBytes(sss);
        }

        private string TranslateToHtml(Match m, string language, bool pp, bool bs = false)
        {
            string text = m.Groups[1].Value;
            // The legacy patterns capture one group, so Groups[2] is empty and the key text also
            // serves as the second argument.
            string an = m.Groups[2].Value;
            if (string.IsNullOrEmpty(an))
            {
                an = text;
            }

            var ttt = MApplication.TranslateToLanguage(text, an, language);

            // pp takes precedence: when both flags are set only HTML encoding happens.
            if (pp)
            {
                ttt = MWebUtility.HtmlEncode(ttt);
            }
            else if (bs)
            {
                ttt = "'" + ttt.Replace("'", "`") + "'";
            }

            return ttt;
        }

        /// <summary>
        /// Skipped entirely when UIXStyleForceLegacy is set. The name is tried without ~ and then
        /// without leading ~ and /, so ~/home matches a page added as /home or as home. The result
        /// is rendered fresh on each call and never stored.
        /// </summary>
        private IWebViewCacheEntry GetCacheLineForUIX(string resourceName)
        {
            if (MApplication.Instance.UIXStyleForceLegacy) return null;

            if (!uixViews.TryGetValue(resourceName.TrimStart('~'), out var page) && !uixViews.TryGetValue(resourceName.TrimStart('~', '/'), out page)) return null;

            StringBuilder sb = new StringBuilder();
            string text = page.Generate(sb, false);

            return new WebViewCacheEntry { CanBeCached = false, Content = Encoding.UTF8.GetBytes(text), Postprocessing = true };
        }

        private IWebViewCacheEntry GetCacheLine(string name)
        {
            Cache.TryGetValue(name, out var cacheLine);
            return cacheLine;
        }

        /// <summary>
        /// Created lazily on first access unless a subclass has installed its own through
        /// SetInstance.
        /// </summary>
        public static WebViewCacheManager Instance => instance ?? (instance = new WebViewCacheManager());

        protected static WebViewCacheManager SetInstance(WebViewCacheManager instance)
        {
            WebViewCacheManager.instance = instance;
            return instance;
        }

        /// <summary>
        /// Called under the Cache lock with the normalized ~ name when no other source has the
        /// resource; a null result means the resource is missing.
        /// </summary>
        public Func<string, IWebViewCacheEntry> OnDemandLoad { get; set; }
    }
}
