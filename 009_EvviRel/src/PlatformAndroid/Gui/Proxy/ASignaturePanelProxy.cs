/*
 * An empty class that declares no members and implements no interface.
 */
using Android.Graphics;
using Android.Views;

namespace EvviRel.PlatformAndroid.Gui.Proxy
{
    public class ASignaturePanelProxy
    {
    }
}
