// Stand-in (see Android.cs): Android.Views and Android.Views.InputMethods. A View keeps its properties and a
// ViewGroup its children; drawing, measuring and input are plain: nothing is shown.
namespace Android.Views
{
	using System;
	using System.Collections.Generic;
	using Android.Content;
	using Android.Graphics;
	using Android.Graphics.Drawables;
	using Android.Runtime;

	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum LayerType { None = 0, Software = 1, Hardware = 2 }
	public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }
	public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }
	public enum MeasureSpecMode { Unspecified = 0, AtMost = int.MinValue, Exactly = 1073741824 }
	[Flags] public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112, Fill = 119 }
	[Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }
	[Flags] public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48, None = 0 }
	[Flags] public enum UiOptions { None = 0, SplitActionBarWhenNarrow = 1 }
	[Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, NotFocusable = 8, NotTouchable = 16, AltFocusableIm = 131072, Secure = 8192, ShowWhenLocked = 524288, TurnScreenOn = 2097152, DismissKeyguard = 4194304, HardwareAccelerated = 16777216, DrawsSystemBarBackgrounds = int.MinValue, TranslucentStatus = 67108864 }
	public enum WindowFeatures { OptionsPanel = 0, NoTitle = 1, Progress = 2, LeftIcon = 3, RightIcon = 4, IndeterminateProgress = 5, ContextMenu = 6, CustomTitle = 7, ActionBar = 8, ActionBarOverlay = 9, ActionModeOverlay = 10 }
	[Flags] public enum SystemUiFlags { Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512, LayoutFullscreen = 1024, Immersive = 2048, ImmersiveSticky = 4096 }
	public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }
	[Flags] public enum MenuAppendFlags { None = 0, ReplaceExisting = 1 }
	public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }
	public enum ScrollbarStyles { InsideOverlay = 0, InsideInset = 16777216, OutsideOverlay = 33554432, OutsideInset = 50331648 }
	[Flags] public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }
	public enum LayoutDirection { Ltr = 0, Rtl = 1, Inherit = 2, Locale = 3 }
	public enum ImportantForAccessibility { Auto = 0, Yes = 1, No = 2, NoHideDescendants = 4 }

	public enum Keycode
	{
		Unknown = 0, Back = 4, Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
		DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23, VolumeUp = 24, VolumeDown = 25, Camera = 27,
		A = 29, B = 30, C = 31, D = 32, E = 33, F = 34, G = 35, H = 36, I = 37, J = 38, K = 39, L = 40, M = 41, N = 42, O = 43, P = 44,
		Q = 45, R = 46, S = 47, T = 48, U = 49, V = 50, W = 51, X = 52, Y = 53, Z = 54, Comma = 55, Period = 56, Tab = 61, Space = 62,
		Enter = 66, Del = 67, Minus = 69, Menu = 82, Search = 84, Escape = 111, F1 = 131, F2 = 132, F3 = 133, F4 = 134, F5 = 135,
		F6 = 136, F7 = 137, F8 = 138, F9 = 139, F10 = 140, F11 = 141, F12 = 142, ButtonL1 = 102, ButtonR1 = 103, NumpadEnter = 160
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
		public int RepeatCount { get; set; }
		/// <summary>
		/// Only A to Z (always lower case) and 0 to 9 map to a character here. Meta state, Shift,
		/// space and punctuation give 0, unlike the device key map.
		/// </summary>
		public int UnicodeChar => KeyCode >= Keycode.A && KeyCode <= Keycode.Z ? 'a' + (KeyCode - Keycode.A) : KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9 ? '0' + (KeyCode - Keycode.Num0) : 0;
		public int GetUnicodeChar(int metaState) => UnicodeChar;
		public char DisplayLabel => (char)UnicodeChar;
		public int DeviceId { get; set; }
		public InputDevice Device => null;
		public string Characters => null;
		public long EventTime { get; set; }
		public int MetaState { get; set; }
		public bool IsLongPress => false;
		public bool IsCanceled => false;
	}

	public class InputDevice : Java.Lang.Object { public string Name => ""; }

	public class MotionEvent : Java.Lang.Object
	{
		float x, y;
		MotionEvent(MotionEventActions action, float x, float y, long time) { Action = action; this.x = x; this.y = y; EventTime = time; }
		/// <summary>
		/// The down time and meta state are dropped, so DownTime equals EventTime. There is always
		/// exactly one pointer and no history, and the pointer index arguments are ignored.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y, eventTime);
		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
		public long EventTime { get; }
		public long DownTime => EventTime;
		public void SetLocation(float x, float y) { this.x = x; this.y = y; }
		public float GetX() => x;
		public float GetY() => y;
		public float GetX(int pointerIndex) => x;
		public float GetY(int pointerIndex) => y;
		public float RawX => x;
		public float RawY => y;
		public float GetRawX() => x;
		public float GetRawY() => y;
		public int PointerCount => 1;
		public int HistorySize => 0;
		public float GetHistoricalX(int pos) => x;
		public float GetHistoricalY(int pos) => y;
		public void Recycle() { }
	}

	public class ViewConfiguration : Java.Lang.Object
	{
		public static ViewConfiguration Get(Context context) => new ViewConfiguration();
		/// <summary>
		/// These are fixed pixel values here. Android scales the Scaled values by screen density.
		/// </summary>
		public int ScaledTouchSlop => 8;
		public int ScaledMinimumFlingVelocity => 50;
		public int ScaledMaximumFlingVelocity => 8000;
		public bool HasPermanentMenuKey => false;
		public static int LongPressTimeout => 500;
		public static int TapTimeout => 100;
		public static int DoubleTapTimeout => 300;
	}

	public static class MeasureSpec
	{
		public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
		public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
		public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
	}

	/// <summary>A view: keeps its id, tag, properties and listeners, and its place in a parent.</summary>
	public class View : Java.Lang.Object, Drawable.ICallback
	{
		public const int NoId = -1;
		readonly Dictionary<int, Java.Lang.Object> tags = new Dictionary<int, Java.Lang.Object>();
		IOnClickListener clickListener;
		IOnTouchListener touchListener;
		IOnLongClickListener longClickListener;
		IOnFocusChangeListener focusListener;
		IOnKeyListener keyListener;
		internal bool focused;
		int left, top, right, bottom;

		public View(Context context) { Context = context; }
		public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }
		public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context) { }
		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context Context { get; }
		public int Id { get; set; } = NoId;
		public Java.Lang.Object Tag { get; set; }
		/// <summary>
		/// Setting Visibility here does not call OnVisibilityChanged, as Android does.
		/// </summary>
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool LongClickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public bool Selected { get; set; }
		public bool Activated { get; set; }
		public bool Pressed { get; set; }
		public bool HapticFeedbackEnabled { get; set; } = true;
		public bool SoundEffectsEnabled { get; set; } = true;
		public bool HorizontalScrollBarEnabled { get; set; }
		public bool VerticalScrollBarEnabled { get; set; }
		public bool KeepScreenOn { get; set; }
		public float Alpha { get; set; } = 1f;
		public float Rotation { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public float Elevation { get; set; }
		public float PivotX { get; set; }
		public float PivotY { get; set; }
		public float GetX() => left + TranslationX;
		public float GetY() => top + TranslationY;
		public void SetX(float x) => TranslationX = x - left;
		public void SetY(float y) => TranslationY = y - top;
		public int ScrollX { get; set; }
		public int ScrollY { get; set; }
		public int MinimumHeight { get; set; }
		public int MinimumWidth { get; set; }
		public string ContentDescription { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IViewParent Parent { get; internal set; }
		public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
		public Drawable Background { get; set; }
		public Android.Content.Res.Resources Resources => Context?.Resources ?? Services.Resources;
		public Android.OS.Handler Handler => IsAttachedToWindow ? new Android.OS.Handler() : null;
		public bool IsAttachedToWindow { get { View v = this; while (v != null) { if (v is Window.DecorViewGroup) return true; v = v.Parent as View; } return false; } }
		/// <summary>
		/// A visible view with no parent counts as shown here. Android also requires the view to be
		/// attached to a window.
		/// </summary>
		public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || (Parent as View)?.IsShown != false);
		public bool IsFocused => focused;
		/// <summary>
		/// This is true only for this view itself, while Android is also true when a descendant has
		/// focus.
		/// </summary>
		public bool HasFocus => focused;
		public bool IsInEditMode => false;
		public bool IsHardwareAccelerated => LayerType == LayerType.Hardware;
		public LayerType LayerType { get; private set; }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public int Left { get => left; set => left = value; }
		public int Top { get => top; set => top = value; }
		public int Right { get => right; set => right = value; }
		public int Bottom { get => bottom; set => bottom = value; }
		public int Width => right - left;
		public int Height => bottom - top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public SystemUiFlags SystemUiVisibility { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
		public Android.Animation.LayoutTransition LayoutTransition { get; set; }
		public ImportantForAccessibility ImportantForAccessibility { get; set; }
		public WindowInsets RootWindowInsets => null;
		public Android.OS.IBinder WindowToken => IsAttachedToWindow ? new Android.OS.Binder() : null;

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<KeyEventArgs> KeyPress;
		public event EventHandler<LayoutChangeEventArgs> LayoutChange;

		public void SetOnClickListener(IOnClickListener l) { clickListener = l; Clickable = true; }
		public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
		public void SetOnLongClickListener(IOnLongClickListener l) { longClickListener = l; LongClickable = true; }
		public void SetOnFocusChangeListener(IOnFocusChangeListener l) => focusListener = l;
		public void SetOnKeyListener(IOnKeyListener l) => keyListener = l;
		public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l) { }
		public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener l) { }

		public virtual bool PerformClick()
		{
			// Android's PerformClick calls the listener even on a disabled view. Here a disabled
			// view gets no click.
			if (!Enabled) return false;
			Click?.Invoke(this, EventArgs.Empty);
			clickListener?.OnClick(this);
			return Click != null || clickListener != null;
		}

		public virtual bool PerformLongClick()
		{
			var e = new LongClickEventArgs(true);
			LongClick?.Invoke(this, e);
			return longClickListener?.OnLongClick(this) ?? (LongClick != null && e.Handled);
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			// The touch listener is called even when the view is disabled, while Android skips it
			// for a disabled view.
			if (touchListener != null && touchListener.OnTouch(this, e)) return true;
			if (Touch != null) { var a = new TouchEventArgs(true, e); Touch(this, a); if (a.Handled) return true; }
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			// A click fires on any Up event while Clickable, with no press tracking, long press or
			// bounds check. A disabled view returns false here, whereas Android still consumes the
			// event.
			if (e.Action == MotionEventActions.Up && Clickable) return PerformClick();
			return Clickable;
		}

		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			if (keyListener != null && keyListener.OnKey(this, e.KeyCode, e)) return true;
			if (KeyPress != null) { var a = new KeyEventArgs(true, e.KeyCode, e); KeyPress(this, a); if (a.Handled) return true; }
			return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
		}

		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
		public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

		public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);
		public bool RequestFocus(FocusSearchDirection direction)
		{
			var root = RootView;
			root.ClearFocusTree();
			focused = true;
			OnFocusChanged(true, direction, null);
			FocusChange?.Invoke(this, new FocusChangeEventArgs(true, true));
			focusListener?.OnFocusChange(this, true);
			return true;
		}
		internal virtual void ClearFocusTree() { if (focused) { focused = false; FocusChange?.Invoke(this, new FocusChangeEventArgs(true, false)); focusListener?.OnFocusChange(this, false); } }
		public void ClearFocus() => ClearFocusTree();
		public virtual View FindFocus() => focused ? this : null;
		protected virtual void OnFocusChanged(bool gainFocus, [GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect) { }

		public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
		public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
		public View FindViewWithTag(Java.Lang.Object tag) => FindViewWithTagTraversal(tag);
		internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) => Equals(Tag, tag) ? this : null;
		public Java.Lang.Object GetTag(int key) => tags.TryGetValue(key, out var v) ? v : null;
		public void SetTag(int key, Java.Lang.Object tag) => tags[key] = tag;

		public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
		public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
		/// <summary>
		/// The resource is not loaded, so the background becomes null.
		/// </summary>
		public void SetBackgroundResource(int resid) => Background = null;
		public void SetBackgroundDrawable(Drawable d) => Background = d;
		public void SetBackground(Drawable d) => Background = d;
		public void SetMinimumHeight(int h) => MinimumHeight = h;
		public void SetMinimumWidth(int w) => MinimumWidth = w;
		public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;
		public void SetWillNotDraw(bool willNotDraw) { }
		public void SetFitsSystemWindows(bool fits) { }
		public void SetScrollContainer(bool isScrollContainer) { }
		public void SetLayoutParams(ViewGroup.LayoutParams p) => LayoutParameters = p;

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
		/// <summary>
		/// This always takes the size from the spec, even in Unspecified mode. Android's default
		/// uses the suggested minimum size there.
		/// </summary>
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
		public void Layout(int l, int t, int r, int b)
		{
			bool changed = l != left || t != top || r != right || b != bottom;
			int ow = Width, oh = Height;
			left = l; top = t; right = r; bottom = b;
			if (changed)
			{
				if (Width != ow || Height != oh) OnSizeChanged(Width, Height, ow, oh);
				LayoutChange?.Invoke(this, new LayoutChangeEventArgs(this));
			}
			OnLayout(changed, l, t, r, b);
		}
		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
		public virtual void Draw(Canvas canvas) { Background?.Draw(canvas); OnDraw(canvas); DispatchDraw(canvas); }
		protected virtual void OnDraw(Canvas canvas) { }
		protected virtual void DispatchDraw(Canvas canvas) { }
		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }
		protected virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		protected virtual void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility) { }
		protected virtual void OnWindowVisibilityChanged([GeneratedEnum] ViewStates visibility) { }
		public virtual void CreateContextMenu(IContextMenu menu) { }
		public void Invalidate() { }
		public void Invalidate(Rect dirty) { }
		public void PostInvalidate() { }
		/// <summary>
		/// No layout pass follows. Positions change only through explicit Layout calls.
		/// </summary>
		public void RequestLayout() { }
		public void ForceLayout() { }
		public void RefreshDrawableState() { }
		public int[] GetDrawableState() => new int[0];
		public bool Post(Action action) { Android.App.ActivityHost.UiPost(action, 0); return true; }
		public bool Post(Java.Lang.IRunnable action) => Post(action.Run);
		public bool PostDelayed(Action action, long delayMillis) { Android.App.ActivityHost.UiPost(action, delayMillis); return true; }
		public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) => PostDelayed(action.Run, delayMillis);
		/// <summary>
		/// Nothing is removed here, so a posted action still runs.
		/// </summary>
		public bool RemoveCallbacks(Java.Lang.IRunnable action) => true;
		/// <summary>
		/// Only this view's own position is used, relative to its parent. Android adds the offsets
		/// of all ancestors and the window.
		/// </summary>
		public void GetLocationOnScreen(int[] location) { location[0] = (int)GetX(); location[1] = (int)GetY(); }
		public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);
		/// <summary>
		/// The rectangle is parent-relative and unclipped, and the result comes from IsShown.
		/// </summary>
		public bool GetGlobalVisibleRect(Rect r) { r.Set(Left, Top, Right, Bottom); return IsShown; }
		public void GetHitRect(Rect outRect) => outRect.Set(Left, Top, Right, Bottom);
		public void GetDrawingRect(Rect outRect) => outRect.Set(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height);
		public void BringToFront() { }
		public bool PerformHapticFeedback(FeedbackConstants feedbackConstant) => false;
		public void PlaySoundEffect(SoundEffects soundConstant) { }
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		public void ScrollBy(int x, int y) { ScrollX += x; ScrollY += y; }
		public bool ShowContextMenu() => false;
		public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
		public void StartAnimation(Android.Views.Animations.Animation animation) { }
		public void ClearAnimation() { }
		public void InvalidateDrawable(Drawable who) { }
		public void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when) { }
		public void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what) { }
		/// <summary>
		/// The first id here is 0x10001, while Android starts generating ids at 1.
		/// </summary>
		public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref nextId);
		static int nextId = 0x10000;
		internal void Attached(bool attached) { if (attached) OnAttachedToWindow(); else OnDetachedFromWindow(); }

		public interface IOnClickListener : IJavaObject { void OnClick(View v); }
		public interface IOnLongClickListener : IJavaObject { bool OnLongClick(View v); }
		public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
		public interface IOnFocusChangeListener : IJavaObject { void OnFocusChange(View v, bool hasFocus); }
		public interface IOnKeyListener : IJavaObject { bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e); }
		public interface IOnCreateContextMenuListener : IJavaObject { }
		public interface IOnSystemUiVisibilityChangeListener : IJavaObject { void OnSystemUiVisibilityChange(StatusBarVisibility visibility); }
		public interface IOnLayoutChangeListener : IJavaObject { }

		public class LongClickEventArgs : EventArgs { public LongClickEventArgs(bool handled) { Handled = handled; } public bool Handled { get; set; } }
		public class TouchEventArgs : EventArgs { public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; } public bool Handled { get; set; } public MotionEvent Event { get; } }
		public class FocusChangeEventArgs : EventArgs { public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; } public bool Handled { get; set; } public bool HasFocus { get; } }
		public class KeyEventArgs : EventArgs { public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; } public bool Handled { get; set; } public Keycode KeyCode { get; } public KeyEvent Event { get; } }
		public class LayoutChangeEventArgs : EventArgs { public LayoutChangeEventArgs(View v) { V = v; } public View V { get; } }
	}

	public enum StatusBarVisibility { Visible = 0, Hidden = 1 }
	public enum FeedbackConstants { LongPress = 0, VirtualKey = 1, KeyboardTap = 3 }
	public enum SoundEffects { Click = 0 }

	public class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View view;
		internal ViewPropertyAnimator(View view) { this.view = view; }
		public ViewPropertyAnimator Alpha(float value) { view.Alpha = value; return this; }
		public ViewPropertyAnimator TranslationX(float value) { view.TranslationX = value; return this; }
		public ViewPropertyAnimator TranslationY(float value) { view.TranslationY = value; return this; }
		public ViewPropertyAnimator Rotation(float value) { view.Rotation = value; return this; }
		public ViewPropertyAnimator SetDuration(long duration) => this;
		/// <summary>
		/// The end action runs at once, when it is set and before Start. Every property above is
		/// applied immediately and the duration is ignored.
		/// </summary>
		public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable r) { r.Run(); return this; }
		public void Start() { }
	}

	public class WindowInsets : Java.Lang.Object { }

	public class ViewTreeObserver : Java.Lang.Object
	{
		public event EventHandler GlobalLayout;
		public bool IsAlive => true;
		public interface IOnGlobalLayoutListener : IJavaObject { void OnGlobalLayout(); }
		/// <summary>
		/// Listeners are dropped, and GlobalLayout is never raised, so code waiting for a layout
		/// pass is never called back.
		/// </summary>
		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener l) { }
		public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener l) { }
		public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener l) { }
	}

	public interface IViewParent : IJavaObject { IViewParent Parent { get; } void RequestDisallowInterceptTouchEvent(bool disallowIntercept); }
	public interface IViewManager : IJavaObject { }

	/// <summary>A view with children, in order.</summary>
	public abstract class ViewGroup : View, IViewParent, IViewManager
	{
		readonly List<View> children = new List<View>();
		protected ViewGroup(Context context) : base(context) { }
		protected ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
		protected ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		IViewParent IViewParent.Parent => Parent;
		public int ChildCount => children.Count;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public int IndexOfChild(View child) => children.IndexOf(child);
		public DescendantFocusability DescendantFocusability { get; set; }
		public bool MotionEventSplittingEnabled { get; set; }
		public bool ClipChildren { get; set; } = true;
		public bool ClipToPadding { get; set; } = true;
		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
			child.Parent = this;
			// Only the child itself is told of attachment, not its descendants. A child added to a
			// detached group gets OnDetachedFromWindow without ever having been attached, and
			// RemoveView does the same.
			child.Attached(IsAttachedToWindow);
		}
		public virtual void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child); }
		public virtual void AddView(View child, int index, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, index); }
		public virtual void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));
		public virtual void RemoveView(View view) { if (children.Remove(view)) { view.Parent = null; view.Attached(false); } }
		public virtual void RemoveViewAt(int index) => RemoveView(children[index]);
		public virtual void RemoveAllViews() { foreach (var c in children.ToArray()) RemoveView(c); }
		public void RemoveAllViewsInLayout() => RemoveAllViews();
		public void RemoveViews(int start, int count) { for (int i = 0; i < count; i++) RemoveViewAt(start); }
		public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
		public virtual void RequestChildFocus(View child, View focused) { }
		public virtual void BringChildToFront(View child) { if (children.Remove(child)) children.Add(child); }
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
		public override bool DispatchTouchEvent(MotionEvent ev)
		{
			// There is no hit testing: every visible child gets the event, last-added first,
			// wherever the touch lies.
			if (!OnInterceptTouchEvent(ev))
				for (int i = children.Count - 1; i >= 0; i--)
					if (children[i].Visibility == ViewStates.Visible && children[i].DispatchTouchEvent(ev)) return true;
			return base.DispatchTouchEvent(ev);
		}
		internal override View FindViewTraversal(int id)
		{
			if (Id == id) return this;
			foreach (var c in children) { var v = c.FindViewTraversal(id); if (v != null) return v; }
			return null;
		}
		internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
		{
			if (Equals(Tag, tag)) return this;
			foreach (var c in children) { var v = c.FindViewWithTagTraversal(tag); if (v != null) return v; }
			return null;
		}
		public override View FindFocus()
		{
			if (focused) return this;
			foreach (var c in children) { var v = c.FindFocus(); if (v != null) return v; }
			return null;
		}
		internal override void ClearFocusTree() { base.ClearFocusTree(); foreach (var c in children) c.ClearFocusTree(); }
		/// <summary>
		/// Every child is laid out at the group's full size, ignoring its LayoutParams and measured
		/// size.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b) { foreach (var c in children) c.Layout(0, 0, r - l, b - t); }
		protected override void DispatchDraw(Canvas canvas) { foreach (var c in children) if (c.Visibility == ViewStates.Visible) c.Draw(canvas); }
		protected void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec) { foreach (var c in children) c.Measure(widthMeasureSpec, heightMeasureSpec); }
		/// <summary>
		/// The parent's specs pass through unchanged, ignoring padding and the child's
		/// LayoutParams, unlike Android's getChildMeasureSpec.
		/// </summary>
		protected void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) => child.Measure(parentWidthMeasureSpec, parentHeightMeasureSpec);
		public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
			/// <summary>
			/// Width and Height stay 0 here because the attributes are not read.
			/// </summary>
			public LayoutParams(Context c, Android.Util.IAttributeSet attrs) { }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			/// <summary>
			/// Only width and height are copied, so a MarginLayoutParams passed here loses its
			/// margins.
			/// </summary>
			public MarginLayoutParams(LayoutParams source) : base(source) { }
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
			public int MarginStart { get; set; }
			public int MarginEnd { get; set; }
			public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
		}
	}

	/// <summary>Makes views from the app's layout files (see Android.Content.Res.ResourceFiles).</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		internal LayoutInflater() { }
		internal LayoutInflater(Context context) { Context = context; }
		public Context Context { get; }
		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
		public View Inflate(int resource, ViewGroup root, bool attachToRoot) =>
			Android.Content.Res.ResourceFiles.Inflate(Context ?? Android.App.Application.Context, resource, root, attachToRoot);
		public LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);
	}

	/// <summary>
	/// Nothing is inflated, so the menu stays as it was.
	/// </summary>
	public class MenuInflater : Java.Lang.Object { public void Inflate(int menuRes, IMenu menu) { } }

	public interface IMenu : IJavaObject
	{
		IMenuItem Add(string title);
		IMenuItem Add(int titleRes);
		IMenuItem Add(Java.Lang.ICharSequence title);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
		IMenuItem Add(int groupId, int itemId, int order, int titleRes);
		ISubMenu AddSubMenu(string title);
		ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		bool HasVisibleItems { get; }
		void Clear();
		void RemoveItem(int id);
		void RemoveGroup(int groupId);
		void Close();
		void SetGroupVisible(int group, bool visible);
		void SetGroupEnabled(int group, bool enabled);
	}

	public interface ISubMenu : IMenu
	{
		IMenuItem Item { get; }
		ISubMenu SetHeaderTitle(string title);
		ISubMenu SetIcon(int iconRes);
	}

	public interface IContextMenu : IMenu
	{
		IContextMenu SetHeaderTitle(string title);
		IContextMenu SetHeaderTitle(int titleRes);
		IContextMenu SetHeaderIcon(int iconRes);
		IContextMenu SetHeaderView(View view);
		void ClearHeader();
	}

	public interface IContextMenuContextMenuInfo : IJavaObject { }

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		string Title { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsChecked { get; }
		bool IsCheckable { get; }
		bool HasSubMenu { get; }
		ISubMenu SubMenu { get; }
		Drawable Icon { get; }
		View ActionView { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(int title);
		IMenuItem SetTitle(Java.Lang.ICharSequence title);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetChecked(bool @checked);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetActionView(View view);
		IMenuItem SetActionView(int resId);
		IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
		bool ExpandActionView();
		bool CollapseActionView();
		void SetShowAsAction([GeneratedEnum] ShowAsAction actionEnum);
		IMenuItem SetShowAsActionFlags([GeneratedEnum] ShowAsAction actionEnum);
	}

	public interface IMenuItemOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }

	/// <summary>Keeps its items; clicking an item calls its listener.</summary>
	public class Menu : Java.Lang.Object, IContextMenu, ISubMenu
	{
		readonly List<MenuItem> items = new List<MenuItem>();
		readonly Context context;
		internal Menu(Context context) { this.context = context; }
		public IMenuItem Item { get; internal set; }
		public string HeaderTitle { get; private set; }
		public IMenuItem Add(string title) => Add(0, 0, 0, title);
		public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);
		public IMenuItem Add(Java.Lang.ICharSequence title) => Add(0, 0, 0, title?.ToString());
		public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title) => Add(groupId, itemId, order, title?.ToString());
		/// <summary>
		/// With no context, as in an ActionMode menu, the title is the resource number as text.
		/// </summary>
		public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, context?.GetString(titleRes) ?? titleRes.ToString());
		/// <summary>
		/// Items keep insertion order, and order is not used for sorting. GetItem therefore indexes
		/// by insertion, unlike Android.
		/// </summary>
		public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem(groupId, itemId, order, title); items.Add(i); return i; }
		public ISubMenu AddSubMenu(string title) => AddSubMenu(0, 0, 0, title);
		public ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
		{
			var i = (MenuItem)Add(groupId, itemId, order, title);
			var s = new Menu(context) { Item = i };
			i.Sub = s;
			return s;
		}
		/// <summary>
		/// Submenus are not searched here, although Android's FindItem looks into them.
		/// </summary>
		public IMenuItem FindItem(int id) => items.Find(i => i.ItemId == id);
		public IMenuItem GetItem(int index) => items[index];
		public int Size() => items.Count;
		public bool HasVisibleItems => items.Exists(i => i.IsVisible);
		public void Clear() => items.Clear();
		public void RemoveItem(int id) => items.RemoveAll(i => i.ItemId == id);
		public void RemoveGroup(int groupId) => items.RemoveAll(i => i.GroupId == groupId);
		public void Close() { }
		public void SetGroupVisible(int group, bool visible) { foreach (var i in items) if (i.GroupId == group) i.SetVisible(visible); }
		public void SetGroupEnabled(int group, bool enabled) { foreach (var i in items) if (i.GroupId == group) i.SetEnabled(enabled); }
		public IContextMenu SetHeaderTitle(string title) { HeaderTitle = title; return this; }
		public IContextMenu SetHeaderTitle(int titleRes) { HeaderTitle = context?.GetString(titleRes); return this; }
		public IContextMenu SetHeaderIcon(int iconRes) => this;
		public IContextMenu SetHeaderView(View view) => this;
		public void ClearHeader() => HeaderTitle = null;
		ISubMenu ISubMenu.SetHeaderTitle(string title) { HeaderTitle = title; return this; }
		public ISubMenu SetIcon(int iconRes) => this;
	}

	public class MenuItem : Java.Lang.Object, IMenuItem
	{
		IMenuItemOnMenuItemClickListener listener;
		internal Menu Sub;
		internal MenuItem(int groupId, int itemId, int order, string title) { GroupId = groupId; ItemId = itemId; Order = order; Title = title; }
		public int ItemId { get; }
		public int GroupId { get; }
		public int Order { get; }
		public string Title { get; private set; }
		public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public bool IsChecked { get; private set; }
		public bool IsCheckable { get; private set; }
		public bool HasSubMenu => Sub != null;
		public ISubMenu SubMenu => Sub;
		public Drawable Icon { get; private set; }
		public View ActionView { get; private set; }
		public ShowAsAction ShowAsAction { get; private set; }
		public IMenuItem SetTitle(string title) { Title = title; return this; }
		public IMenuItem SetTitle(int title) { Title = Services.Resources.GetString(title); return this; }
		public IMenuItem SetTitle(Java.Lang.ICharSequence title) { Title = title?.ToString(); return this; }
		/// <summary>
		/// Icon resources are ignored, so Icon keeps its previous value. SetActionView with an id
		/// is ignored likewise.
		/// </summary>
		public IMenuItem SetIcon(int iconRes) => this;
		public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
		public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
		public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
		public IMenuItem SetActionView(int resId) => this;
		public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener l) { listener = l; return this; }
		public bool IsActionViewExpanded { get; private set; }
		public bool ExpandActionView() { IsActionViewExpanded = ActionView != null; return IsActionViewExpanded; }
		public bool CollapseActionView() { var was = IsActionViewExpanded; IsActionViewExpanded = false; return was; }
		public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
		public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
		/// <summary>Clicks the item as the user would.</summary>
		public bool Click() => IsEnabled && listener != null && listener.OnMenuItemClick(this);
	}

	public class ActionMode : Java.Lang.Object
	{
		readonly ICallback callback;
		internal ActionMode(ICallback callback) { this.callback = callback; Menu = new Menu(null); }
		protected ActionMode() { Menu = new Menu(null); }
		public IMenu Menu { get; }
		public Java.Lang.Object Tag { get; set; }
		public string Title { get; set; }
		public string Subtitle { get; set; }
		public View CustomView { get; set; }
		public void SetTitle(string title) => Title = title;
		public void SetCustomView(View view) => CustomView = view;
		public void Invalidate() => callback?.OnPrepareActionMode(this, Menu);
		public void Finish() => callback?.OnDestroyActionMode(this);
		public MenuInflater MenuInflater => new MenuInflater();

		public interface ICallback : IJavaObject
		{
			bool OnActionItemClicked(ActionMode mode, IMenuItem item);
			bool OnCreateActionMode(ActionMode mode, IMenu menu);
			void OnDestroyActionMode(ActionMode mode);
			bool OnPrepareActionMode(ActionMode mode, IMenu menu);
		}
	}

	/// <summary>A window: its attributes, flags and the view tree under its decor view.</summary>
	public class Window : Java.Lang.Object
	{
		internal Window(Context context) { Context = context; DecorView = new DecorViewGroup(context); }
		public Context Context { get; }
		public View DecorView { get; }
		public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
		public View CurrentFocus => DecorView.FindFocus();
		public Color StatusBarColor { get; set; }
		public Color NavigationBarColor { get; set; }
		public WindowInsetsController InsetsController => new WindowInsetsController();
		public void SetContentView(View view) { ((ViewGroup)DecorView).RemoveAllViews(); ((ViewGroup)DecorView).AddView(view); }
		public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));
		public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
		public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
		public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
		public void SetUiOptions(UiOptions uiOptions) { }
		public void SetUiOptions(UiOptions uiOptions, UiOptions mask) { }
		public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
		public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
		public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
		public void SetBackgroundDrawableResource(int resId) { }
		public void SetFeatureInt(WindowFeatures featureId, int value) { }
		public bool RequestFeature(WindowFeatures featureId) => true;
		public void SetTitle(string title) { }
		public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) { }
		public View FindViewById(int id) => DecorView.FindViewById(id);
		public void SetStatusBarColor(Color color) => StatusBarColor = color;

		public interface ICallback : IJavaObject { }

		internal sealed class DecorViewGroup : Android.Widget.FrameLayout
		{
			public DecorViewGroup(Context context) : base(context) { }
		}
	}

	public class WindowInsetsController : Java.Lang.Object { public void Hide(int types) { } public void Show(int types) { } }

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
		public WindowManagerFlags Flags { get; set; }
		public SoftInput SoftInputMode { get; set; }
		public GravityFlags Gravity { get; set; }
		public float DimAmount { get; set; }
		public float ScreenBrightness { get; set; } = -1f;
		public int X { get; set; }
		public int Y { get; set; }
		public int WindowAnimations { get; set; }
		/// <summary>
		/// DimAmount, ScreenBrightness, X, Y and WindowAnimations are not copied, and no change
		/// mask is returned, unlike Android.
		/// </summary>
		public void CopyFrom(WindowManagerLayoutParams o) { Flags = o.Flags; SoftInputMode = o.SoftInputMode; Gravity = o.Gravity; Width = o.Width; Height = o.Height; }
	}

	public interface IWindowManager : IViewManager { Display DefaultDisplay { get; } }

	public class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
		public WindowMetrics CurrentWindowMetrics => new WindowMetrics(new Rect(0, 0, DefaultDisplay.Width, DefaultDisplay.Height));
	}

	public class WindowMetrics : Java.Lang.Object
	{
		public WindowMetrics(Rect bounds) { Bounds = bounds; }
		public Rect Bounds { get; }
	}

	public class Display : Java.Lang.Object
	{
		/// <summary>
		/// The display is fixed at 1280 by 800 in rotation 0, whatever the device.
		/// </summary>
		public int Width => 1280;
		public int Height => 800;
		public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
		public void GetMetrics(Android.Util.DisplayMetrics outMetrics) => outMetrics.CopyFrom(Services.Resources.DisplayMetrics);
		public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics) => GetMetrics(outMetrics);
		public void GetSize(Point outSize) { outSize.X = Width; outSize.Y = Height; }
		public void GetRealSize(Point outSize) => GetSize(outSize);
		public void GetRectSize(Rect outSize) => outSize.Set(0, 0, Width, Height);
		public int DisplayId => 0;
	}

	public interface ISurfaceHolder : IJavaObject { }

	/// <summary>Shows a content stream; there is no display here, so no surface becomes available.</summary>
	public class TextureView : View
	{
		public TextureView(Context context) : base(context) { }
		public TextureView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
		public TextureView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		/// <summary>
		/// The listener is stored but never called, because no surface ever becomes available here.
		/// </summary>
		public ISurfaceTextureListener SurfaceTextureListener { get; set; }
		public bool IsAvailable => false;
		public SurfaceTexture SurfaceTexture => null;
		public void SetTransform(Matrix transform) { }
		public interface ISurfaceTextureListener : IJavaObject
		{
			void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
			bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
			void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
			void OnSurfaceTextureUpdated(SurfaceTexture surface);
		}
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object { public long Duration { get; set; } }
	public class AlphaAnimation : Animation { public AlphaAnimation(float fromAlpha, float toAlpha) { } }
	public class RotateAnimation : Animation { public RotateAnimation(float fromDegrees, float toDegrees, Android.Views.Animations.Dimension pivotXType, float pivotXValue, Android.Views.Animations.Dimension pivotYType, float pivotYValue) { } public int RepeatCount { get; set; } }
	public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }
	/// <summary>
	/// The id is ignored, and the result is an empty Animation. StartAnimation does nothing anyway.
	/// </summary>
	public class AnimationUtils { public static Animation LoadAnimation(Android.Content.Context context, int id) => new Animation(); }
}

namespace Android.Views.InputMethods
{
	using System;

	[Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
	[Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
	public enum ShowSoftInputFlags { None = 0, Implicit = 1, Forced = 2 }
	[Flags] public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeMaskAction = 255, ImeFlagNoExtractUi = 268435456, ImeNull = 0 }

	/// <summary>No on-screen keyboard here: it records whether the app asked for it.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool IsSoftInputShown { get; private set; }
		public bool IsActive => IsSoftInputShown;
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { var was = IsSoftInputShown; IsSoftInputShown = false; return was; }
		public bool ShowSoftInput(View view, ShowFlags flags) { IsSoftInputShown = true; return true; }
		public bool ShowSoftInput(View view, ShowSoftInputFlags flags) { IsSoftInputShown = true; return true; }
		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsSoftInputShown = !IsSoftInputShown;
		public void ShowInputMethodPicker() { }
		public void RestartInput(View view) { }
	}

}
