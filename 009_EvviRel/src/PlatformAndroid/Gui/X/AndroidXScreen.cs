/*
 * Wraps an Android View as a screen proxy, passing two empty strings to AScreenProxy and using the
 * view as Content.
 */
using Android.Views;
using EvviRel.AppBase.Proxy;
using EvviRel.PlatformAndroid.Gui.Proxy;

namespace EvviRel.PlatformAndroid.Gui.X
{
    public class AndroidXScreen : AScreenProxy, IBaseScreenProxy
    {
        public AndroidXScreen(View view) : base("","")
        {
            Content = view;
        }
    }
}
