/*
 * Draws a status dot for the platform's communication queue: red while it holds items, green when
 * it is empty, with a white ring. The size is read on each Draw, so the dot changes only when
 * redrawn.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

using EvviRel.AppBase;

namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public class QueueDrawable : Drawable
    {
        private Paint _paint = new Paint();

        public QueueDrawable()
        {
        }

        public override void Draw(Canvas canvas)
        {
            var bounds = Bounds;
            var p = (APlatform)MApplication.Instance.Platform;
            _paint.Color = p.CommQueueSize > 0 ? Color.Red : Color.Green;

            // Fill circle indicating queue state
            _paint.SetStyle(Paint.Style.Fill);
            _paint.AntiAlias = true;
            canvas.DrawCircle(bounds.CenterX(), bounds.CenterY(), bounds.Right - bounds.CenterX(), _paint);

            // Outer border
            _paint.StrokeWidth = 2;
            _paint.Color = Color.White;
            _paint.SetStyle(Paint.Style.Stroke);
            // The radius is half the bounds width, and the ring shrinks by half the 2-pixel stroke
            // to stay inside the fill; e.g. width 40 gives radius 20 for the fill and 19 for the
            // ring, which paints 18..20.
            canvas.DrawCircle(bounds.CenterX(), bounds.CenterY(), bounds.Right - bounds.CenterX() - _paint.StrokeWidth / 2, _paint);
        }

        public override int Opacity
        {
            get { return 255; }
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter cf)
        {
        }
    }
}
