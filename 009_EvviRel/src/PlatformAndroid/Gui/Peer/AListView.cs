/*
 * A ListView subclass whose single constructor passes the context to ListView; it adds no
 * behaviour of its own.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace EvviRel.PlatformAndroid.Gui.Peer
{
    public class AListView : ListView
    {
        public AListView(Context context) :
            base(context)
        {
        }
    }
}
