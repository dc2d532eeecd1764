/*
 * Holds the background color, border color and border width for a bordered drawable, behind
 * IBorderDrawableColorProvider.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Views;

namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public class BorderDrawableColorProvider : IBorderDrawableColorProvider
    {
        public uint BackgroundColor { get; set; }
        public uint BorderColor { get; set; }
        public int BorderWidth { get; set; }

        public BorderDrawableColorProvider()
        {
            // A new provider has width 1, while both colors stay 0 until they are set.
            BorderWidth = 1;
        }
    }
}
