/*
 * Draws a menu entry as a bitmap icon above a bold, centered title. The constructor measures the
 * title once so the intrinsic size covers both parts, and Draw reuses one paint for the bitmap and
 * the text.
 */
using System;
using System.Linq;

using Android.Graphics;
using Android.Graphics.Drawables;

namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public class MenuIconDrawable : Drawable
    {
        private Paint mPaint = new Paint();
        private Drawable _iconDrawable;
        private string title;
        private Rect mBounds = new Rect();
        private Bitmap _bitmap;

        /// <summary>
        /// d must be a BitmapDrawable or the cast below throws, and title must be non-null because
        /// its length is read.
        /// </summary>
        public MenuIconDrawable(Drawable d, string title)
        {
            this._iconDrawable = d;

            mPaint.TextSize = 24f;
            mPaint.Dither = true;
            mPaint.AntiAlias = true;
            mPaint.Color = Color.Black;

            SetBounds(0, 0, d.MinimumWidth, d.MinimumHeight);


            mPaint.SetTypeface(Typeface.Create(mPaint.Typeface, TypefaceStyle.Bold));
            // Measured after the bold typeface is set, so the bounds match the drawn text.
            mPaint.GetTextBounds(title, 0, title.Length, mBounds);
            this.title = title;

            this._bitmap = ((BitmapDrawable)d).Bitmap;
        }

        public override int IntrinsicWidth
        {
            get
            {
                return Math.Max(mBounds.Width(), _bitmap.Width);
            }
        }

        public override int IntrinsicHeight
        {
            get
            {
                // Stacked layout: e.g. a 48x48 bitmap with a 60x18 title gives 60 wide and 66
                // high.
                return mBounds.Height() + _bitmap.Height;
            }
        }


        public override void Draw(Canvas canvas)
        {
            // Draw the bitmap
            canvas.DrawBitmap(_bitmap, canvas.ClipBounds.CenterX() - (_bitmap.Width / 2), canvas.ClipBounds.Top, mPaint);

            // Write the text
            mPaint.TextAlign = Paint.Align.Center;

            float descent = mPaint.Descent();

            // The baseline is raised by the descent so descenders stay inside Bounds.
            canvas.DrawText(title, Bounds.CenterX(), Bounds.Bottom - descent, mPaint);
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
