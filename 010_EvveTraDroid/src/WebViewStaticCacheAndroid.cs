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
    }
}
