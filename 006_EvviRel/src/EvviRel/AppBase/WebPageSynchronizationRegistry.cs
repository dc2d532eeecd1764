/*
 * Keeps a process-wide map from page names to live synchronized views, and from each main page to
 * the routes it references, and fans synchronization events out to those views. Views register
 * themselves and their references. When an event names changed routes, each main page whose
 * reference list overlaps them gets the overlap. One lock object guards both maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WebView;

namespace EvviRel.AppBase;


public static class WebPageSynchronizationRegistry
{
    /// <summary>
    /// Page routes start with RoutePrefix, e.g. "/resource/AbsenceRequest.html".
    /// </summary>
    private static class Preferences
    {
        public const string RoutePrefix = "/";
    }

    /// <summary>
    /// Keyed by main page; each list holds referenced routes, always with a leading RoutePrefix.
    /// </summary>
    private static readonly Dictionary<string, List<string>> _webpage_dependencies;
    private static readonly Dictionary<string, List<IWebPageSynchronized>> _WebPages;

    static WebPageSynchronizationRegistry()
    {
        _webpage_dependencies = new Dictionary<string, List<string>>();
        _WebPages = new Dictionary<string, List<IWebPageSynchronized>>();
    }
    public static void Register(IWebPageSynchronized webview)
    {
        lock (_webpage_dependencies)
        {
            if (!_WebPages.TryGetValue(webview.PageName, out var syncobs))
            {
                syncobs = new List<IWebPageSynchronized>();
                _WebPages.Add(webview.PageName, syncobs);
            }
            // A view registered twice is kept only once.
            if (!syncobs.Contains(webview)) syncobs.Add(webview);
        }
    }
    public static void Unregister(IWebPageSynchronized webview)
    {
        lock (_webpage_dependencies)
        {
            if (string.IsNullOrEmpty(webview.PageName) || !_WebPages.TryGetValue(webview.PageName, out var syncobs)) return;
            syncobs.Remove(webview);
            // Once the last view of a page leaves, its reference list is dropped too, so later
            // events no longer reach that page.
            if (syncobs.Any()) return;
            _WebPages.Remove(webview.PageName);
            _webpage_dependencies.Remove(webview.PageName);
        }
    }
    public static void RegisterReferencedPage(string mainPage, string referenced)
    {
        lock (_webpage_dependencies)
        {
            if (!_webpage_dependencies.TryGetValue(mainPage, out var referencedPages))
            {
                referencedPages = new List<string>();
                _webpage_dependencies.Add(mainPage, referencedPages);
            }
            // For example, "AbsenceRequest.html" is stored as "/AbsenceRequest.html", so event
            // names must use the prefixed form to match.
            var reference = referenced.StartsWith(Preferences.RoutePrefix) ? referenced : Preferences.RoutePrefix + referenced;
            if (!referencedPages.Contains(reference)) referencedPages.Add(reference);
        }
    }
    public static void OnWebPageSynchronized(object sender, WebViewSynchronizedEvent e)
    {
        // With no event or no names, every registered view is told to refresh, with null in place
        // of a name set.
        if (e is null || e.Names is null)
        {
            lock (_webpage_dependencies)
            {
                foreach (var webview in _WebPages.Values) foreach (var webpage in webview) webpage.OnSynchronization(null);
            }
            return;
        }
        lock (_webpage_dependencies)
        {
            foreach (var dependency in _webpage_dependencies)
            {
                // Only the changed routes that this main page references are passed on to its
                // views.
                var impacteds = dependency.Value.Intersect(e.Names).ToArray();
                if (!impacteds.Any()) continue;
                var referencedPage = dependency.Key;
                if (!_WebPages.TryGetValue(referencedPage, out var pages))
                {
                    // The main page may be registered with or without the leading slash, so
                    // "/A.html" is retried as "A.html".
                    referencedPage = referencedPage.StartsWith("/") ? referencedPage.Substring(1) : "/" + referencedPage;
                    // This skips only this dependency; later dependencies are still notified.
                    if (!_WebPages.TryGetValue(referencedPage, out pages)) continue;
                }
                foreach (var webpage in pages) webpage.OnSynchronization(impacteds.AsEnumerable());
            }
        }
    }
    public static void SetSynchronizationNotifier(Action<EventHandler<WebViewSynchronizedEvent>> action)
    {
        // The caller decides where the handler is attached, for example by subscribing it to an
        // event.
        action(OnWebPageSynchronized);
    }
}
