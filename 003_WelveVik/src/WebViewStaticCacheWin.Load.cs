using System.Collections.Generic;
using EvviRel.AppBase.WebView;

namespace WelveVik;

public partial class WebViewStaticCacheWin
{
    /// <summary>
    /// This program's web view cache entries, embedded with it (see WebViewCacheEntry.FromResources).
    /// </summary>
    public static Dictionary<string, IWebViewCacheEntry> Load()
    {
        return WebViewCacheEntry.FromResources(typeof(WebViewStaticCacheWin).Assembly);
    }
}
