/*
 * Draws a box from the provider: it fills the canvas with the background color, then strokes a
 * rectangle border inside the bounds. Colors and width are read from the provider on every draw,
 * so changes appear at the next redraw.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.App;
using Android.Content;

namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public class BorderDrawable : Drawable
    {
        protected IBorderDrawableColorProvider BorderProvider;

        protected Paint mPaint = new Paint();
        private Rect mRect = new Rect();

        public BorderDrawable()
        {
            mPaint.AntiAlias = true;
            mPaint.Dither = true;
        }

        public BorderDrawable(IBorderDrawableColorProvider bc) : this()
        {
            this.BorderProvider = bc;
            SetDither(true);
        }

        public override void Draw(Canvas canvas)
        {
            // Draw background color
            canvas.DrawColor(new Color((int)BorderProvider.BackgroundColor));

            mPaint.SetStyle(Paint.Style.Stroke);
            mPaint.Color = new Color((int)BorderProvider.BorderColor);
            mRect.Set(Bounds);
            mPaint.StrokeWidth = BorderProvider.BorderWidth;

            // The stroke is centered on the rectangle edge, so insetting by half the width keeps
            // it inside Bounds; e.g. width 4 on bounds 0..100 gives edges 2..98, painting 0..4 and
            // 96..100. Odd widths round the inset down.
            mRect.Left += BorderProvider.BorderWidth / 2;
            mRect.Right -= BorderProvider.BorderWidth / 2;
            mRect.Top += BorderProvider.BorderWidth / 2;
            mRect.Bottom -= BorderProvider.BorderWidth / 2;

            canvas.DrawRect(mRect, mPaint);     
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter cf)
        {
        }

        public override int Opacity
        {
            get
            {
                return 255;
            }
        }
    }
}
