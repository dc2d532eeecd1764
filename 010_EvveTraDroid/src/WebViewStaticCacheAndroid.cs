using Android.Webkit;

namespace EvveTra_Droid
{
    public partial class WebViewStaticCacheAndroid
    {
        /// <summary>
        /// Static constructor runs once per AppDomain, before first use of the type.
        /// </summary>
        static WebViewStaticCacheAndroid()
        {
            // If Load throws, the type becomes unusable afterwards.
            Load();
        }

        /// <summary>
        /// This program's web view cache entries, embedded with it.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, EvviRel.AppBase.WebView.IWebViewCacheEntry> Load()
        {
            return EvviRel.AppBase.WebView.WebViewCacheEntry.FromResources(typeof(WebViewStaticCacheAndroid).Assembly);
        }
    }
}
