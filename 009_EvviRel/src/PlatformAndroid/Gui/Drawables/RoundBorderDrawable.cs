/*
 * Variant of the border drawable that fills and strokes a rounded rectangle over the full bounds,
 * using the corner radius given to the constructor.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public class RoundBorderDrawable : BorderDrawable
    {
        private readonly int _radius = 5;    // Rounded corners for 'native' look

        public RoundBorderDrawable(IBorderDrawableColorProvider bc, int radius) : base(bc)
        {
            _radius = radius;
        }

        /// <summary>
        /// Unlike the base class there is no inset for the stroke, so half the border width falls
        /// outside Bounds, and only the rounded shape is filled, not the whole canvas.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            RectF rectF = new RectF(Bounds);

            mPaint.Color = new Color((int)BorderProvider.BackgroundColor);
            mPaint.SetStyle(Paint.Style.Fill);
            canvas.DrawRoundRect(rectF, _radius, _radius, mPaint);

            mPaint.SetStyle(Paint.Style.Stroke);
            mPaint.Color = new Color((int)BorderProvider.BorderColor);
            mPaint.StrokeWidth = BorderProvider.BorderWidth;
            canvas.DrawRoundRect(rectF, _radius, _radius, mPaint);
        }
    }
}
