using System.Collections.Generic;
using EvviRel.AppBase.WebView;

namespace MOT.Droid.Droid
{
    /// <summary>
    /// The Android UIX web view cache entries, embedded with this assembly; they overwrite the
    /// shared UIX entries of the same name (MLMainActivity.CreateCoreWebViewStaticCache).
    /// </summary>
    public static class WebViewStaticCacheAndroid_uix
    {
        public static Dictionary<string, IWebViewCacheEntry> Load()
        {
            return WebViewCacheEntry.FromResources(typeof(WebViewStaticCacheAndroid_uix).Assembly);
        }
    }
}
