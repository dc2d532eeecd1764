/*
 * Dialog proxy built from an Android View, adding nothing to ADialogProxy.
 */
using Android.Views;
using EvviRel.PlatformAndroid.Gui.Proxy;

namespace EvviRel.PlatformAndroid.Gui.X
{
    public class AndroidXDialog: ADialogProxy
    {
        public AndroidXDialog(View view) : base(view)
        {
        }
    }
}
