// Stand-in (see Android.cs): Android.Graphics. Bitmaps are System.Drawing images, so decoding and compressing
// work; a Canvas draws nowhere.
namespace Android.Graphics
{
	using System;
	using System.IO;
	using SD = System.Drawing;
	using Services = Android.Content.Services;

	public struct Color
	{
		readonly int argb;
		public Color(int argb) { this.argb = argb; }
		public Color(byte r, byte g, byte b) : this(255, r, g, b) { }
		public Color(int r, int g, int b) : this(255, r, g, b) { }
		public Color(int r, int g, int b, int a) { argb = (a << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255); }
		public byte A => (byte)(argb >> 24);
		public byte R => (byte)(argb >> 16);
		public byte G => (byte)(argb >> 8);
		public byte B => (byte)argb;
		public int ToArgb() => argb;
		public static implicit operator int(Color c) => c.argb;
		public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);
		public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue, 255);
		/// <summary>
		/// Unlike Android, a missing leading '#' is accepted, color names such as "red" are not,
		/// and a bad string throws FormatException rather than IllegalArgumentException.
		/// </summary>
		public static Color ParseColor(string colorString)
		{
			var s = colorString.TrimStart('#');
			var v = Convert.ToUInt32(s, 16);
			if (s.Length == 6) v |= 0xFF000000;
			return new Color(unchecked((int)v));
		}
		public static int GetRedComponent(int color) => (color >> 16) & 255;
		public static int GetGreenComponent(int color) => (color >> 8) & 255;
		public static int GetBlueComponent(int color) => color & 255;
		public static int GetAlphaComponent(int color) => (color >> 24) & 255;
		public static Color Black => new Color(unchecked((int)0xFF000000));
		public static Color White => new Color(unchecked((int)0xFFFFFFFF));
		public static Color Red => new Color(unchecked((int)0xFFFF0000));
		public static Color Green => new Color(unchecked((int)0xFF00FF00));
		public static Color Blue => new Color(unchecked((int)0xFF0000FF));
		public static Color Gray => new Color(unchecked((int)0xFF888888));
		public static Color DarkGray => new Color(unchecked((int)0xFF444444));
		public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
		public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
		public static Color Transparent => new Color(0);
		public override string ToString() => "#" + argb.ToString("X8");
	}

	public class Point : Java.Lang.Object
	{
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
		public int X { get; set; }
		public int Y { get; set; }
	}

	public class PointF : Java.Lang.Object
	{
		public PointF() { }
		public PointF(float x, float y) { X = x; Y = y; }
		public float X { get; set; }
		public float Y { get; set; }
	}

	public class Rect : Java.Lang.Object
	{
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);
		public Rect(Rect r) => Set(r.Left, r.Top, r.Right, r.Bottom);
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
		public int CenterX() => (Left + Right) / 2;
		public int CenterY() => (Top + Bottom) / 2;
		/// <summary>
		/// Android returns the exact float midpoint; this returns CenterX's truncated int, so left
		/// 0 and right 5 give 2 rather than 2.5.
		/// </summary>
		public int ExactCenterX() => CenterX();
		public bool IsEmpty => Left >= Right || Top >= Bottom;
		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public void Set(Rect r) => Set(r.Left, r.Top, r.Right, r.Bottom);
		public void SetEmpty() => Set(0, 0, 0, 0);
		public void Inset(int dx, int dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
		public void Offset(int dx, int dy) { Left += dx; Top += dy; Right += dx; Bottom += dy; }
		public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
	}

	public class RectF : Java.Lang.Object
	{
		public RectF() { }
		public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public float Width() => Right - Left;
		public float Height() => Bottom - Top;
		public float CenterX() => (Left + Right) / 2;
		public float CenterY() => (Top + Bottom) / 2;
		public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public void Inset(float dx, float dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
	}

	/// <summary>
	/// Only rotation and scale are kept. Translation, pivot points, SetRectToRect and MapRect
	/// change nothing, and PreRotate adds like PostRotate, whereas Android applies all of these to
	/// a full transform.
	/// </summary>
	public class Matrix : Java.Lang.Object
	{
		public float Rotation { get; private set; }
		public float ScaleX { get; private set; } = 1;
		public float ScaleY { get; private set; } = 1;
		public bool PostRotate(float degrees) { Rotation += degrees; return true; }
		public bool PostRotate(float degrees, float px, float py) => PostRotate(degrees);
		public bool PreRotate(float degrees) => PostRotate(degrees);
		public void SetRotate(float degrees) => Rotation = degrees;
		public void SetRotate(float degrees, float px, float py) => Rotation = degrees;
		public bool PostScale(float sx, float sy) { ScaleX *= sx; ScaleY *= sy; return true; }
		public bool PostScale(float sx, float sy, float px, float py) => PostScale(sx, sy);
		public bool PostTranslate(float dx, float dy) => true;
		public void SetScale(float sx, float sy) { ScaleX = sx; ScaleY = sy; }
		public bool SetRectToRect(RectF src, RectF dst, ScaleToFit stf) => true;
		public void Reset() { Rotation = 0; ScaleX = ScaleY = 1; }
		public bool MapRect(RectF rect) => true;
		public enum ScaleToFit { Fill = 0, Start = 1, Center = 2, End = 3 }
	}

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	public class Typeface : Java.Lang.Object
	{
		Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }
		public string Family { get; }
		public TypefaceStyle Style { get; }
		public bool IsBold => (Style & TypefaceStyle.Bold) != 0;
		public static Typeface Default => new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface DefaultBold => new Typeface("sans-serif", TypefaceStyle.Bold);
		public static Typeface SansSerif => Default;
		public static Typeface Serif => new Typeface("serif", TypefaceStyle.Normal);
		public static Typeface Monospace => new Typeface("monospace", TypefaceStyle.Normal);
		public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family, style);
		/// <summary>
		/// The asset is never read, so a missing font file gives the default typeface here, where
		/// Android throws.
		/// </summary>
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => Default;
	}

	public class ColorFilter : Java.Lang.Object { }

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
		public Color Color { get; }
		public PorterDuff.Mode Mode { get; }
	}

	public class LightingColorFilter : ColorFilter { public LightingColorFilter(int mul, int add) { } }

	public class PorterDuff : Java.Lang.Object
	{
		public enum Mode { Clear = 0, Src = 1, Dst = 2, SrcOver = 3, DstOver = 4, SrcIn = 5, DstIn = 6, SrcOut = 7, DstOut = 8, SrcAtop = 9, DstAtop = 10, Xor = 11, Darken = 16, Lighten = 17, Multiply = 13, Screen = 14, Add = 12, Overlay = 15 }
	}

	public class PorterDuffXfermode : Java.Lang.Object { public PorterDuffXfermode(PorterDuff.Mode mode) { } }

	public class Shader : Java.Lang.Object
	{
		public enum TileMode { Clamp = 0, Repeat = 1, Mirror = 2 }
	}

	public class LinearGradient : Shader
	{
		public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile) { }
		public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile) { }
		public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) { }
	}

	/// <summary>
	/// Every call is ignored, so a Path stays empty, unlike Android, which records the geometry.
	/// </summary>
	public class Path : Java.Lang.Object
	{
		public void MoveTo(float x, float y) { }
		public void LineTo(float x, float y) { }
		public void Close() { }
		public void Reset() { }
		public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) { }
		public void AddRect(RectF rect, Direction dir) { }
		public enum Direction { Cw = 0, Ccw = 1 }
	}

	public class Paint : Java.Lang.Object
	{
		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }
		/// <summary>
		/// Only color, text size, typeface, stroke width and flags are copied. Android also copies
		/// style, alignment, shader, color filter and the other settings.
		/// </summary>
		public Paint(Paint p) { Color = p.Color; TextSize = p.TextSize; Typeface = p.Typeface; StrokeWidth = p.StrokeWidth; Flags = p.Flags; }
		public Color Color { get; set; } = Color.Black;
		public int Alpha { get => Color.A; set => Color = new Color(Color.R, Color.G, Color.B, value); }
		public float TextSize { get; set; } = 12;
		public Typeface Typeface { get; set; }
		public Align TextAlign { get; set; }
		public float StrokeWidth { get; set; }
		/// <summary>
		/// These properties are not tied to Flags, unlike Android, where the anti-alias, dither,
		/// filter and fake-bold settings read and write the flag bits.
		/// </summary>
		public bool AntiAlias { get; set; }
		public bool FakeBoldText { get; set; }
		public bool Dither { get; set; }
		public bool FilterBitmap { get; set; }
		public PaintFlags Flags { get; set; }
		public Shader Shader { get; private set; }
		public ColorFilter ColorFilter { get; private set; }
		public Style GetStyle() => style;
		Style style = Style.Fill;
		public void SetStyle(Style style) => this.style = style;
		public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);
		public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }
		public ColorFilter SetColorFilter(ColorFilter filter) { ColorFilter = filter; return filter; }
		public Shader SetShader(Shader shader) { Shader = shader; return shader; }
		public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }
		public Xfermode SetXfermode(Xfermode xfermode) => xfermode;
		/// <summary>
		/// Widths are estimated as half the text size per character, with no font: "abc" at size 12
		/// measures 18. The metrics below are fixed fractions of the text size, where Android
		/// measures the real font.
		/// </summary>
		public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.5f;
		public float MeasureText(string text, int start, int end) => (end - start) * TextSize * 0.5f;
		public void GetTextBounds(string text, int start, int end, Rect bounds) => bounds.Set(0, (int)-TextSize, (int)MeasureText(text, start, end), 0);
		public int GetFontMetricsInt(FontMetricsInt fmi) { var m = GetFontMetricsInt(); if (fmi != null) { fmi.Ascent = m.Ascent; fmi.Descent = m.Descent; fmi.Top = m.Top; fmi.Bottom = m.Bottom; } return m.Descent - m.Ascent; }
		public FontMetricsInt GetFontMetricsInt() => new FontMetricsInt { Ascent = (int)(-TextSize * 0.8f), Descent = (int)(TextSize * 0.2f), Top = (int)-TextSize, Bottom = (int)(TextSize * 0.25f) };
		public FontMetrics GetFontMetrics() => new FontMetrics { Ascent = -TextSize * 0.8f, Descent = TextSize * 0.2f, Top = -TextSize, Bottom = TextSize * 0.25f };
		public float Ascent() => -TextSize * 0.8f;
		public float Descent() => TextSize * 0.2f;
		public enum Style { Fill = 0, Stroke = 1, FillAndStroke = 2 }
		public enum Align { Left = 0, Center = 1, Right = 2 }
		public class FontMetricsInt : Java.Lang.Object { public int Ascent, Descent, Top, Bottom, Leading; }
		public class FontMetrics : Java.Lang.Object { public float Ascent, Descent, Top, Bottom, Leading; }
	}

	public class Xfermode : Java.Lang.Object { }

	[Flags] public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

	/// <summary>Draws nowhere, but keeps its size and the bitmap it was made on.</summary>
	public class Canvas : Java.Lang.Object
	{
		public Canvas() { }
		public Canvas(Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; private set; }
		public int Width => Bitmap?.Width ?? 0;
		public int Height => Bitmap?.Height ?? 0;
		public Rect ClipBounds => new Rect(0, 0, Width, Height);
		public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) { }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
		public void DrawColor(Color color) { }
		public void DrawColor(Color color, PorterDuff.Mode mode) { }
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
		public void DrawRect(Rect r, Paint paint) { }
		public void DrawRect(RectF rect, Paint paint) { }
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
		public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
		public void DrawRoundRect(float left, float top, float right, float bottom, float rx, float ry, Paint paint) { }
		public void DrawText(string text, float x, float y, Paint paint) { }
		public void DrawText(string text, int start, int end, float x, float y, Paint paint) { }
		public void DrawPath(Path path, Paint paint) { }
		public void DrawPaint(Paint paint) { }
		public void DrawOval(RectF oval, Paint paint) { }
		public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { }
		/// <summary>
		/// Save always returns 1, and Restore, Translate and clipping change no state. ClipRect
		/// always returns true, where Android returns whether the new clip is non-empty.
		/// </summary>
		public int Save() => 1;
		public void Restore() { }
		public void RestoreToCount(int saveCount) { }
		public void Translate(float dx, float dy) { }
		public void Rotate(float degrees) { }
		public void Rotate(float degrees, float px, float py) { }
		public void Scale(float sx, float sy) { }
		public bool ClipRect(Rect rect) => true;
		public bool ClipRect(RectF rect) => true;
		public bool ClipRect(int left, int top, int right, int bottom) => true;
		public bool ClipPath(Path path) => true;
	}

	/// <summary>An image: a System.Drawing bitmap, so decoding, scaling and compressing are real.</summary>
	public class Bitmap : Java.Lang.Object
	{
		internal SD.Bitmap Image { get; private set; }
		internal Bitmap(SD.Bitmap image, Config config = null) { Image = image; BitmapConfig = config ?? Config.Argb8888; }
		public int Width => Image.Width;
		public int Height => Image.Height;
		public Config BitmapConfig { get; }
		public bool IsRecycled { get; private set; }
		/// <summary>
		/// Four bytes per pixel are counted for every Config, and HasAlpha is always true, where
		/// Android counts 2 bytes for Rgb565 and 1 for Alpha8.
		/// </summary>
		public int ByteCount => Width * Height * 4;
		public int RowBytes => Width * 4;
		public bool HasAlpha => true;
		public int Density { get; set; } = 160;
		/// <summary>
		/// Only the flag is set. The image stays usable, whereas Android throws when a recycled
		/// bitmap is used.
		/// </summary>
		public void Recycle() { IsRecycled = true; }
		/// <summary>
		/// Quality is ignored and Webp is written as PNG, whereas Android uses the quality for JPEG
		/// and writes WebP.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var f = format == CompressFormat.Jpeg ? SD.Imaging.ImageFormat.Jpeg : SD.Imaging.ImageFormat.Png;
			Image.Save(stream, f);
			return true;
		}
		public int GetPixel(int x, int y) => Image.GetPixel(x, y).ToArgb();
		public void SetPixel(int x, int y, Color color) => Image.SetPixel(x, y, SD.Color.FromArgb(color.ToArgb()));
		public void EraseColor(Color c) { using (var g = SD.Graphics.FromImage(Image)) g.Clear(SD.Color.FromArgb(c.ToArgb())); }
		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(new SD.Bitmap(Image), config);
		/// <summary>
		/// A width or height below 1 becomes 1 here, where Android throws IllegalArgumentException.
		/// The config only labels the bitmap, and the pixels stay 32-bit.
		/// </summary>
		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SD.Bitmap(Math.Max(1, width), Math.Max(1, height)), config);
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) =>
			new Bitmap(source.Image.Clone(new SD.Rectangle(x, y, width, height), source.Image.PixelFormat));
		/// <summary>
		/// Only whole quarter turns of the matrix rotation are applied, and scale is ignored. For
		/// example, Rotation -90 gives ((-90 % 360) + 360) % 360 = 270, a 270-degree turn. Other
		/// angles leave the image as cut.
		/// </summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var b = CreateBitmap(source, x, y, width, height);
			if (m != null)
			{
				var r = ((int)m.Rotation % 360 + 360) % 360;
				if (r == 90) b.Image.RotateFlip(SD.RotateFlipType.Rotate90FlipNone);
				else if (r == 180) b.Image.RotateFlip(SD.RotateFlipType.Rotate180FlipNone);
				else if (r == 270) b.Image.RotateFlip(SD.RotateFlipType.Rotate270FlipNone);
			}
			return b;
		}
		/// <summary>
		/// The filter flag is ignored and the source config is not kept. Sizes below 1 become 1,
		/// where Android throws.
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
			new Bitmap(new SD.Bitmap(src.Image, Math.Max(1, dstWidth), Math.Max(1, dstHeight)));

		public enum CompressFormat { Jpeg = 0, Png = 1, Webp = 2 }

		public sealed class Config : Java.Lang.Object
		{
			readonly string name;
			Config(string name) { this.name = name; }
			public static Config Argb8888 { get; } = new Config("ARGB_8888");
			public static Config Rgb565 { get; } = new Config("RGB_565");
			public static Config Alpha8 { get; } = new Config("ALPHA_8");
			public override string ToString() => name;
		}
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; } = 1;
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
			public string OutMimeType { get; set; }
			public bool InMutable { get; set; }
			public bool InScaled { get; set; }
			public int InDensity { get; set; }
			public int InTargetDensity { get; set; }
			public Bitmap.Config InPreferredConfig { get; set; }
			public bool InPurgeable { get; set; }
		}

		public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);
		/// <summary>
		/// outPadding and most options are ignored. Any format other than JPEG is reported as
		/// image/png. InSampleSize divides by any value: width 1000 with 3 gives 333, where Android
		/// rounds the sample down to a power of two and gives 500.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			if (stream == null) return null;
			SD.Bitmap img;
			try
			{
				var ms = new MemoryStream();
				stream.CopyTo(ms);
				ms.Position = 0;
				img = new SD.Bitmap(ms);
			}
			catch (ArgumentException) { return null; }
			if (opts != null)
			{
				opts.OutWidth = img.Width;
				opts.OutHeight = img.Height;
				opts.OutMimeType = img.RawFormat.Equals(SD.Imaging.ImageFormat.Jpeg) ? "image/jpeg" : "image/png";
				if (opts.InJustDecodeBounds) return null;
				if (opts.InSampleSize > 1)
					img = new SD.Bitmap(img, Math.Max(1, img.Width / opts.InSampleSize), Math.Max(1, img.Height / opts.InSampleSize));
			}
			return new Bitmap(img);
		}
		public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName)) return null;
			using (var s = File.OpenRead(pathName)) return DecodeStream(s, null, opts);
		}
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) => DecodeStream(new MemoryStream(data, offset, length), null, opts);
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => Android.Content.Res.ResourceFiles.Bitmap(id);
		/// <summary>
		/// The options are ignored, so no size or MIME type is filled in and no sampling is done.
		/// </summary>
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts) => DecodeResource(res, id);
	}

	public class SurfaceTexture : Java.Lang.Object
	{
		public SurfaceTexture(int texName) { }
		public void SetDefaultBufferSize(int width, int height) { }
		public void Release() { }
	}

	public enum Format { Jpeg = 256, Nv21 = 17, Yuv420888 = 35 }
	public enum ImageFormatType { Jpeg = 256, Nv21 = 17, Yuv420888 = 35 }

	/// <summary>Decodes drawables from resources; AnimatedImageDrawable comes out of an animated source only.</summary>
	public static class ImageDecoder
	{
		public sealed class Source : Java.Lang.Object { internal int Id; }
		public static Source CreateSource(Android.Content.Res.Resources res, int resId) => new Source { Id = resId };
		public static Drawables.Drawable DecodeDrawable(Source src) => res(src.Id);
		static Drawables.Drawable res(int id) => Services.Resources.GetDrawable(id);
	}
}

namespace Android.Graphics.Drawables
{
	using System;
	using Services = Android.Content.Services;
	using Android.Content.Res;
	using Android.Runtime;

	public abstract class Drawable : Java.Lang.Object
	{
		protected Drawable() { }
		protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Rect Bounds { get; set; } = new Rect();
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;
		public virtual int MinimumWidth => 0;
		public virtual int MinimumHeight => 0;
		public abstract int Opacity { get; }
		public virtual int Alpha { get; set; } = 255;
		public virtual bool IsStateful => false;
		public virtual Drawable Current => this;
		public ICallback Callback { get; set; }
		public int Level { get; private set; }
		public abstract void Draw(Android.Graphics.Canvas canvas);
		public abstract void SetAlpha(int alpha);
		public abstract void SetColorFilter(ColorFilter colorFilter);
		/// <summary>
		/// This does nothing, where Android builds a PorterDuffColorFilter and passes it to
		/// SetColorFilter.
		/// </summary>
		public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) { }
		public virtual void ClearColorFilter() { }
		public virtual void SetDither(bool dither) { }
		public virtual void SetFilterBitmap(bool filter) { }
		/// <summary>
		/// OnBoundsChange runs on every call, and Bounds gets a new Rect. Android updates its Rect
		/// in place and calls OnBoundsChange only when the bounds differ.
		/// </summary>
		public virtual void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); OnBoundsChange(Bounds); }
		public void SetBounds(Rect bounds) => SetBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
		protected virtual void OnBoundsChange(Rect bounds) { }
		protected virtual bool OnStateChange(int[] state) => false;
		protected virtual bool OnLevelChange(int level) => false;
		/// <summary>
		/// OnStateChange and OnLevelChange run even for an unchanged value, and GetState always
		/// returns an empty array, where Android stores the state and skips unchanged ones.
		/// </summary>
		public virtual bool SetState(int[] stateSet) => OnStateChange(stateSet);
		public virtual int[] GetState() => new int[0];
		public bool SetLevel(int level) { Level = level; return OnLevelChange(level); }
		public void InvalidateSelf() => Callback?.InvalidateDrawable(this);
		public virtual Drawable Mutate() => this;
		public virtual void SetTint(int tintColor) { }
		public virtual void SetTintList(ColorStateList tint) { }
		public virtual bool SetVisible(bool visible, bool restart) => true;
		public virtual bool GetPadding(Rect padding) => false;
		public static Drawable CreateFromStream(System.IO.Stream @is, string srcName)
		{
			var b = BitmapFactory.DecodeStream(@is);
			return b == null ? null : new BitmapDrawable(Services.Resources, b);
		}
		public static Drawable CreateFromPath(string pathName)
		{
			var b = BitmapFactory.DecodeFile(pathName);
			return b == null ? null : new BitmapDrawable(Services.Resources, b);
		}

		public interface ICallback : IJavaObject
		{
			void InvalidateDrawable(Drawable who);
			void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when);
			void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what);
		}
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable() { }
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
		public override int Opacity => Color.A == 255 ? -1 : Color.A == 0 ? -2 : -3;
		public override void Draw(Canvas canvas) => canvas.DrawColor(Color);
		/// <summary>
		/// The given alpha replaces the color's alpha, whereas Android scales the color's own alpha
		/// by it.
		/// </summary>
		public override void SetAlpha(int alpha) => Color = new Color(Color.R, Color.G, Color.B, alpha);
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public Shader.TileMode TileModeX { get; set; }
		public Shader.TileMode TileModeY { get; set; }
		public Android.Views.GravityFlags Gravity { get; set; }
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) { if (Bitmap != null) canvas.DrawBitmap(Bitmap, Bounds, Bounds, null); }
		public override void SetAlpha(int alpha) => Alpha = alpha;
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}

	public class StateListDrawable : Drawable
	{
		readonly System.Collections.Generic.List<System.Tuple<int[], Drawable>> states = new System.Collections.Generic.List<System.Tuple<int[], Drawable>>();
		Drawable current;
		public void AddState(int[] stateSet, Drawable drawable) { states.Add(System.Tuple.Create(stateSet, drawable)); current ??= drawable; }
		public override Drawable Current => current;
		public override bool IsStateful => true;
		protected override bool OnStateChange(int[] state)
		{
			foreach (var s in states)
				if (Array.TrueForAll(s.Item1, x => x < 0 ? Array.IndexOf(state, -x) < 0 : Array.IndexOf(state, x) >= 0)) { var changed = current != s.Item2; current = s.Item2; return changed; }
			return false;
		}
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) => current?.Draw(canvas);
		public override void SetAlpha(int alpha) { }
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}

	public class LayerDrawable : Drawable
	{
		readonly Drawable[] layers;
		public LayerDrawable(Drawable[] layers) { this.layers = layers; }
		public int NumberOfLayers => layers.Length;
		public Drawable GetDrawable(int index) => layers[index];
		/// <summary>
		/// Insets are ignored, and layers are drawn without bounds of their own.
		/// </summary>
		public void SetLayerInset(int index, int l, int t, int r, int b) { }
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) { foreach (var l in layers) l.Draw(canvas); }
		public override void SetAlpha(int alpha) { }
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}

	public class GradientDrawable : Drawable
	{
		public GradientDrawable() { }
		/// <summary>
		/// Colors, stroke, shape and orientation are dropped; only CornerRadius is kept.
		/// </summary>
		public GradientDrawable(Orientation orientation, int[] colors) { }
		public float CornerRadius { get; set; }
		public void SetColor(Color argb) { }
		public void SetColor(int argb) { }
		public void SetStroke(int width, Color color) { }
		public void SetCornerRadius(float radius) => CornerRadius = radius;
		public void SetShape(ShapeType shape) { }
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { }
		public override void SetColorFilter(ColorFilter colorFilter) { }
		public enum Orientation { TopBottom = 0, TrBl = 1, RightLeft = 2, BrTl = 3, BottomTop = 4, BlTr = 5, LeftRight = 6, TlBr = 7 }
	}

	public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

	public class ShapeDrawable : Drawable
	{
		public ShapeDrawable() { }
		public ShapeDrawable(Shapes.Shape s) { Shape = s; }
		public Shapes.Shape Shape { get; set; }
		public Paint Paint { get; } = new Paint();
		public int IntrinsicWidthValue { get; set; } = -1;
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { }
		public override void SetColorFilter(ColorFilter colorFilter) { }
		/// <summary>
		/// These are ignored, so IntrinsicWidth stays -1, unlike Android.
		/// </summary>
		public void SetIntrinsicWidth(int width) { }
		public void SetIntrinsicHeight(int height) { }
	}

	public class AnimationDrawable : Drawable
	{
		public bool IsRunning { get; private set; }
		public bool OneShot { get; set; }
		/// <summary>
		/// Frames are discarded, and Start only sets IsRunning.
		/// </summary>
		public void AddFrame(Drawable frame, int duration) { }
		public void Start() => IsRunning = true;
		public void Stop() => IsRunning = false;
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { }
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}

	public class AnimatedImageDrawable : Drawable
	{
		public bool IsRunning { get; private set; }
		public int RepeatCount { get; set; } = -1;
		public void Start() => IsRunning = true;
		public void Stop() => IsRunning = false;
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { }
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}

	public class InsetDrawable : Drawable
	{
		readonly Drawable inner;
		/// <summary>
		/// Insets are ignored.
		/// </summary>
		public InsetDrawable(Drawable drawable, int inset) { inner = drawable; }
		public InsetDrawable(Drawable drawable, int l, int t, int r, int b) { inner = drawable; }
		public override int Opacity => -3;
		public override void Draw(Canvas canvas) => inner?.Draw(canvas);
		public override void SetAlpha(int alpha) { }
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public abstract class Shape : Java.Lang.Object { }
	public class RectShape : Shape { }
	public class OvalShape : Shape { }
	public class RoundRectShape : Shape { public RoundRectShape(float[] outerRadii, Android.Graphics.RectF inset, float[] innerRadii) { } }
}
