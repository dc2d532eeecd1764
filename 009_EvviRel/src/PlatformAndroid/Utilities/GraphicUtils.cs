/*
 * Screen-size and density conversions between pixels and dp, plus two builders for small repeating
 * hatch-pattern tiles. The screen helpers read display metrics through MainActivity.Instance, so
 * they work only once that activity is available. WidthDp and HeightDp read the raw pixel size and
 * pass it through PixelToDp, while DpToPixel works from any Context it is called on.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using System.Drawing;
using Bitmap = Android.Graphics.Bitmap;
using Android.Util;


namespace EvviRel.PlatformAndroid.Utilities
{
    public static class GraphicUtils
    {
        public static System.Drawing.Size GetScreenSizePixels()
        {
            Display display = MainActivity.Instance.WindowManager.DefaultDisplay;
            DisplayMetrics metrics = new DisplayMetrics();
            display.GetMetrics(metrics);
            return new System.Drawing.Size(metrics.WidthPixels, metrics.HeightPixels);
        }


        //First convert the desired width and height in dp to pixel equivalent using the below method
        //then set the desired width and height in pixels on any component programmatically


        // dp : virtual pixel. 1px / (dpi / standard dpi) = xdp
        // level     dpi
        //ldpi       120
        //mdpi       160
        //hdpi       240
        //xhdpi      320
        //xxhdpi     480
        //xxxhdpi    640
        public static int DpToPixel(this Context ctx, int dp)
        {
            // The window service is looked up through the given context, so this conversion does
            // not depend on MainActivity.
            IWindowManager windowManager =  ctx.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            DisplayMetrics metrics = new DisplayMetrics();
            windowManager.DefaultDisplay.GetMetrics(metrics);
            float logicalDensity = metrics.Density;
            // Adding 0.5 before truncating rounds to the nearest pixel, e.g. 3 dp at density 1.5
            // gives 4.5 + 0.5 = 5.0, so 5 px.
            int px = (int)(dp * logicalDensity + 0.5f);
            return px;
        }

        public static int PixelToDp(int pixel)
        {
            Display display = MainActivity.Instance.WindowManager.DefaultDisplay;
            DisplayMetrics metrics = new DisplayMetrics();
            display.GetMetrics(metrics);
            // Density comes from the context's resources, not from the metrics filled just above;
            // 1080 px at density 2.625 gives 411.4 + 0.5, truncated to 411 dp.
            float logicalDensity = MainActivity.Context.Resources.DisplayMetrics.Density;
            int dp = (int)(pixel / logicalDensity + 0.5f);
            return dp;
        }

        public static int WidthDp()
        {
            Display display = MainActivity.Instance.WindowManager.DefaultDisplay;
            DisplayMetrics metrics = new DisplayMetrics();
            display.GetMetrics(metrics);
            int pixel = metrics.WidthPixels;
            return PixelToDp(pixel);
        }

        public static int HeightDp()
        {
            Display display = MainActivity.Instance.WindowManager.DefaultDisplay;
            DisplayMetrics metrics = new DisplayMetrics();
            display.GetMetrics(metrics);
            int pixel = metrics.HeightPixels;
            return PixelToDp(pixel);
        }
        public static Bitmap makeBitmapCrossBLTR(uint BGColor, uint PatternColor)
        {
            // A 40x40 RGB_565 tile has no alpha channel, so any transparency in the given colors
            // is lost.
            Bitmap bitmap = Bitmap.CreateBitmap(40, 40, Bitmap.Config.Rgb565);
            var canvas = new Canvas(bitmap);

            Paint paint = new Paint();
            // The uint-to-int cast keeps the ARGB bit pattern, so an opaque color such as
            // 0xFF000000 becomes a negative int, which Color accepts.
            paint.Color = new Android.Graphics.Color((int)BGColor);
            canvas.DrawRect(0, 0, canvas.Width, canvas.Height, paint);
            paint.Color = new Android.Graphics.Color((int)PatternColor);
            // Seven parallel lines spaced 10 px run from bottom-left to top-right; their offsets
            // repeat every 40 px, so the stripes line up when the tile is repeated.
            canvas.DrawLine(0, 10, 10, 0, paint);
            canvas.DrawLine(0, 20, 20, 0, paint);
            canvas.DrawLine(0, 30, 30, 0, paint);
            canvas.DrawLine(0, 40, 40, 0, paint);
            canvas.DrawLine(10, 40, 40, 10, paint);
            canvas.DrawLine(20, 40, 40, 20, paint);
            canvas.DrawLine(30, 40, 40, 30, paint);

            return bitmap;
        }
        public static Bitmap makeBitmapCrossTLBR(uint BGColor, uint PatternColor)
        {
            Bitmap bitmap = Bitmap.CreateBitmap(40, 40, Bitmap.Config.Rgb565);
            var canvas = new Canvas(bitmap);

            Paint paint = new Paint();
            paint.Color = new Android.Graphics.Color((int)BGColor);
            canvas.DrawRect(0, 0, canvas.Width, canvas.Height, paint);
            paint.Color = new Android.Graphics.Color((int)PatternColor);
            // Mirror of the other tile, with the seven lines running from top-left to bottom-right
            // at the same 10 px spacing.
            canvas.DrawLine(0, 30, 10, 40, paint);
            canvas.DrawLine(0, 20, 20, 40, paint);
            canvas.DrawLine(0, 10, 30, 40, paint);
            canvas.DrawLine(0, 0, 40, 40, paint);
            canvas.DrawLine(10, 0, 40, 30, paint);
            canvas.DrawLine(20, 0, 40, 20, paint);
            canvas.DrawLine(30, 0, 40, 10, paint);

            return bitmap;
        }
    }
}
