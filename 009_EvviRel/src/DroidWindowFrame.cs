/*
 * Wraps a content view in a horizontal LinearLayout that adds a 1-pixel padding border, a hidden
 * gradient strip to the left of the content, and a vertical line along the right padding edge. The
 * constructor moves the content into the layout and then inserts the strip in front of it.
 * SetShadowVisible shows or hides the strip and moves the layout's own left and right bounds out
 * or back by the strip's width. DispatchDraw draws the right-hand line only for a non-root frame
 * while the navigation screen stack holds exactly one screen.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EvviRel.PlatformAndroid;

internal class DividerLinearLayout : LinearLayout
{
	private const int DividerWidth = 1;

	public View HostView { get; private set; }
	private ShadowView mShadowView;
	private int _shadowWidth;
	private Paint _dividerPaint;
	private bool _dividerEnabled = true;

	private bool _isRootScreen = false;

	//------------------------------------------------------------------------------
	internal DividerLinearLayout(View content, bool isRootScreen = false) : base(content.Context)
	{
		// The strip is 30 dp in pixels, so 90 px at 3x density, and SetShadowVisible shifts each
		// edge by this same amount.
		_shadowWidth = EvviRel.PlatformAndroid.Utilities.GraphicUtils.DpToPixel(Context, 30);
		_isRootScreen = isRootScreen;
		HostView = content;
		Orientation = Orientation.Horizontal;

		// 本文
		LayoutParams contentParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
		content.LayoutParameters = contentParams;
		// A view can have only one parent, so AddView would throw if the content were still
		// attached elsewhere.
		if (content.Parent is ViewGroup parent)
		{
			parent.RemoveView(content);
		}
		AddView(content);

		// 左辺
		mShadowView = new ShadowView(content.Context);
		LayoutParams shadowParams = new LayoutParams(_shadowWidth, LayoutParams.MatchParent);
		// Index 0 places the strip before the content in the horizontal order, so it sits on the
		// left edge.
		AddView(mShadowView, 0, shadowParams);
		mShadowView.Visibility = ViewStates.Gone;

		// The 1 px padding on every side leaves room for the line drawn at Width - PaddingRight.
		SetPadding(DividerWidth, DividerWidth, DividerWidth, DividerWidth);

		if (EvviRel.AppBase.MApplication.Instance.IsDarkMode())
		{
			content.SetBackgroundColor(new Color(17, 17, 17));
		}
		else
		{
			content.SetBackgroundColor(new Color(255, 255, 255));
		}

		// The strip is already Gone here, so this call changes neither visibility nor bounds.
		SetShadowVisible(false);
	}

	//------------------------------------------------------------------------------
	public void SetDividerEnabled(bool enabled)
	{
		_dividerEnabled = enabled;
		Invalidate();
	}

	//------------------------------------------------------------------------------
	public void SetShadowVisible(bool visible)
	{
		if (visible)
		{
			// Returning early keeps repeated calls from widening the bounds a second time.
			if (mShadowView.Visibility == ViewStates.Visible)
				return;

			mShadowView.Visibility = ViewStates.Visible;
			// The bounds are set directly rather than through a layout pass, and they grow by
			// twice the strip width: with 90 px, Left 0 and Right 1000 become -90 and 1090.
			Left -= _shadowWidth;
			Right += _shadowWidth;
		}
		else if (mShadowView.Visibility != ViewStates.Gone)
		{
			mShadowView.Visibility = ViewStates.Gone;
			Left += _shadowWidth;
			Right -= _shadowWidth;
		}
	}

	//------------------------------------------------------------------------------
	protected override void DispatchDraw(Canvas canvas)
	{
		base.DispatchDraw(canvas);

		// The paint is built on the first draw and reused for every draw after that.
		if (_dividerPaint == null)
		{
			_dividerPaint = new Paint();
			_dividerPaint.Color = new Color(unchecked((int)0xFF555555));
			_dividerPaint.SetStyle(Paint.Style.Stroke);
			_dividerPaint.StrokeWidth = 1f;
		}

		int screenCount = MainActivity.Instance.APlatform.NavigationHandler.ScreenStack.Count;
		if (!_isRootScreen && screenCount == 1)
		{
			DrawRightDivider(canvas);
		}
	}

	//------------------------------------------------------------------------------
	private void DrawRightDivider(Canvas canvas)
	{
		// With Width 500 and 1 px padding, the line runs at x = 499 from y = 1 down to Height - 1.
		canvas.DrawLine(Width - PaddingRight, PaddingTop, Width - PaddingRight, Height - PaddingBottom, _dividerPaint);
	}
}

//------------------------------------------------------------------------------
internal class ShadowView : View
{
	private Paint _paint = new Paint();
	public ShadowView(Context context) : base(context)
	{
		_paint.Color = Android.Graphics.Color.Blue;

		_paint.AntiAlias = true;
		_paint.Dither = true;

	}
	//------------------------------------------------------------------------------
	public override void Draw(Canvas canvas)
	{
		base.Draw(canvas);
		// The rectangle stops one pixel short of the right and bottom edges.
		canvas.DrawRect(0, 0, Width - 1, Height - 1, _paint);
	}

	//------------------------------------------------------------------------------
	protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
	{
		base.OnSizeChanged(w, h, oldw, oldh);
		// The gradient runs left to right across the full width, from transparent through a faint
		// gray to a stronger gray. It is rebuilt on every size change because its end point
		// depends on w.
		LinearGradient gradient = new LinearGradient(0, 0, w, 0, new int[] { (int)Android.Graphics.Color.Transparent, 0x10555555, 0x50555555 }, new float[] { 0, 0.5f, 1 }, Shader.TileMode.Clamp);
		_paint.SetShader(gradient);
	}
}
