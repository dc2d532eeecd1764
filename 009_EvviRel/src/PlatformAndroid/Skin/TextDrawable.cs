/*
 * Drawable that draws one line of bold, centered text at 12 sp, optionally over a filled
 * background rectangle. The constructor measures the text once to supply the intrinsic width and
 * height. The drawn area is fixed by SetBounds at 330 by 60 pixels.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace EvviRel.PlatformAndroid.Skin
{
  public class TextDrawable : Drawable
  {
    private const int TextSizeSp = 12;

    private Paint paint;

    private Rect textBounds = new Rect();

    private string text;

    private int textWidth;

    private int textHeight;

    private Android.Graphics.Color? backgroundColor;

    public TextDrawable(string text, Android.Graphics.Color textColor, Android.Graphics.Color? bgColor = null)
    {
      this.text = text;

      this.paint = new Paint(PaintFlags.AntiAlias);

      this.paint.Color = textColor;

      this.paint.TextAlign = Paint.Align.Center;

      this.paint.SetStyle(Paint.Style.Fill);

      this.paint.SetTypeface(Typeface.Create(this.paint.Typeface, TypefaceStyle.Bold));

      this.backgroundColor = bgColor;

      // Converts 12 sp to pixels using the display's scaling. For example, at a scaled density of
      // 2 the text size is 24 px.
      float density = TypedValue.ApplyDimension(ComplexUnitType.Sp, (float)TextSizeSp, MainActivity.Instance.Resources.DisplayMetrics);

      this.paint.TextSize = density;

      this.textBounds.Top = 0;

      this.textBounds.Left = 0;

      // Rounds the measured width to the nearest pixel, so 41.6 becomes 42.
      this.textWidth = (int) ((double) this.paint.MeasureText(this.text, 0, this.text.Length) + 0.5);

      // With a null argument this returns the font's recommended line spacing in pixels, which
      // serves as the text height.
      this.textHeight = this.paint.GetFontMetricsInt(null);

      this.textBounds.Right = this.textWidth;

      this.textBounds.Bottom = this.textHeight;
    }

    public override void Draw(Canvas canvas)
    {
      canvas.ClipBounds.SetEmpty();

      if (this.backgroundColor.HasValue)
      {
        canvas.DrawRect(this.Bounds, new Android.Graphics.Paint(PaintFlags.AntiAlias)
        {
          Color = this.backgroundColor.Value
        });
      }

      // The baseline sits at the measured text height from the top. The x position is the bounds
      // center, which pairs with Center alignment and comes to x = 165 under the fixed bounds.
      canvas.DrawText(this.text, 0, this.text.Length, this.Bounds.ExactCenterX(), (float) this.textBounds.Bottom, this.paint);
    }

    public override void SetAlpha(int alpha)
    {
      this.paint.Alpha = alpha;
    }

    public override void SetColorFilter(Android.Graphics.ColorFilter cf)
    {
      this.paint.SetColorFilter(cf);
    }

    public override int Opacity 
    {   
      get
      {
        return this.paint.Alpha;
      }
    }

    public override int IntrinsicWidth
        {
            get
            {
                return this.textWidth;
            }
        }

    public override int IntrinsicHeight
        {
            get
            {
                return this.textHeight;
            }
        }

    public override void SetBounds(int left, int top, int right, int bottom)
    {
            base.SetBounds(0, 0, 330, 60); // Width: 330px, Height: 60px
    }
  }
}
