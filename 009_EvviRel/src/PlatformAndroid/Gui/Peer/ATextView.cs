/*
 * A TextView subclass with one constructor that passes the context to TextView; it adds no
 * behaviour, so it acts exactly like TextView.
 */
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using Android.Util;
using Android.Runtime;
using Android.Views;
using Android.Text;
using Android.Widget;
using Android.Views.InputMethods;

namespace EvviRel.PlatformAndroid.Gui.Peer
{
    public class ATextView : TextView
    {
        public ATextView(Context context) :
            base(context)
        {
        }
    }
}
