using EvviRel;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WebView;
using EvviRel.PlatformAndroid.Utilities;

namespace EvveTra_Droid
{
    public partial class WebViewStaticCacheAndroid
    {
        /// <summary>
        /// Empty constructor; the cache content for this class is returned by the static Load
        /// method, used from EvveTraActivity.
        /// </summary>
        public WebViewStaticCacheAndroid()
        {
        }
    }
}
