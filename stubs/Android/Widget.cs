// Stand-in (see Android.cs): Android.Widget. The widgets keep their text, images and state.
namespace Android.Widget
{
	using System;
	using System.Collections.Generic;
	using Android.Content;
	using Android.Graphics;
	using Android.Graphics.Drawables;
	using Android.Runtime;
	using Android.Util;
	using Android.Views;

	public enum Orientation { Horizontal = 0, Vertical = 1 }
	public enum ToastLength { Short = 0, Long = 1 }
	public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Drawable Foreground { get; set; }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public GravityFlags Gravity { get; set; }
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Orientation Orientation { get; set; }
		public GravityFlags Gravity { get; set; }
		public float WeightSum { get; set; }
		public bool BaselineAligned { get; set; }
		public Drawable DividerDrawable { get; set; }
		public ShowDividers ShowDividers { get; set; }
		public void SetGravity(GravityFlags gravity) => Gravity = gravity;
		/// <summary>
		/// This sets the whole Gravity here, dropping the other axis, as does SetVerticalGravity
		/// below; Android replaces only the horizontal bits, or only the vertical ones.
		/// </summary>
		public void SetHorizontalGravity(GravityFlags gravity) => Gravity = gravity;
		public void SetVerticalGravity(GravityFlags gravity) => Gravity = gravity;

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; }
		}
	}

	[Flags] public enum ShowDividers { None = 0, Beginning = 1, Middle = 2, End = 4 }

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public GravityFlags Gravity { get; set; }
		public void SetGravity(GravityFlags gravity) => Gravity = gravity;

		public new class LayoutParams : MarginLayoutParams
		{
			readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public void AddRule(LayoutRules verb) => rules[verb] = -1;
			public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;
			public void RemoveRule(LayoutRules verb) => rules.Remove(verb);
		}
	}

	public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, StartOf = 16, EndOf = 17, AlignParentStart = 20, AlignParentEnd = 21 }

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context) { }
		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height, weight) { }
		}
	}

	public class TableRow : LinearLayout { public TableRow(Context context) : base(context) { } }

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool FillViewport { get; set; }
		public bool SmoothScrollingEnabled { get; set; } = true;
		/// <summary>
		/// SmoothScrollTo jumps at once through ScrollTo, and FullScroll never scrolls yet always
		/// returns true; Android animates, and returns whether the position changed.
		/// </summary>
		public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
		public bool FullScroll(FocusSearchDirection direction) => true;
	}

	public class HorizontalScrollView : FrameLayout { public HorizontalScrollView(Context context) : base(context) { } }


	public class TextView : View
	{
		string text = "";
		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public string Text
		{
			get => text;
			set
			{
				var old = text;
				text = value ?? "";
				if (old != text)
				{
					BeforeTextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, text.Length));
					TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(new Java.Lang.String(text), 0, old.Length, text.Length));
					// AfterTextChanged gets null here instead of the editable text that Android
					// passes.
					AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs(null));
				}
			}
		}
		public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.String(Text); set => Text = value?.ToString(); }
		public string Hint { get; set; }
		public float TextSize { get; set; } = 14f;
		public Android.Content.Res.ColorStateList TextColors { get; private set; }
		public Color CurrentTextColor { get; private set; } = Color.Black;
		public GravityFlags Gravity { get; set; }
		public Typeface Typeface { get; set; }
		public Android.Text.InputTypes InputType { get; set; }
		public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
		public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
		public int MaxLines { get; set; } = int.MaxValue;
		public int MinLines { get; set; }
		public int Lines { get; set; }
		public bool SingleLine { get; set; }
		public bool HorizontallyScrolling { get; set; }
		/// <summary>
		/// This counts the newline-separated lines of the text, with no wrapping; Android counts
		/// laid-out lines, which may be more.
		/// </summary>
		public int LineCount => Text.Split('\n').Length;
		public int LineHeight => (int)TextSize;
		public int Length() => Text.Length;
		public int SelectionStart { get; private set; }
		public int SelectionEnd { get; private set; }
		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
		public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }
		public bool LinksClickable { get; set; }
		/// <summary>
		/// The filters are only stored: setting Text never passes through them, unlike Android,
		/// which applies input filters to the text it sets.
		/// </summary>
		public Android.Text.IInputFilter[] GetFilters() => filters;
		public void SetFilters(Android.Text.IInputFilter[] filters) => this.filters = filters;
		Android.Text.IInputFilter[] filters = new Android.Text.IInputFilter[0];
		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
		public event EventHandler<Android.Text.TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;
		public void SetText(string text, BufferType type) => Text = text;
		public void SetText(int resid) => Text = Context.GetString(resid);
		public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();
		public void Append(string text) => Text += text;
		public void SetTextColor(Color color) => CurrentTextColor = color;
		public void SetTextColor(Android.Content.Res.ColorStateList colors) => TextColors = colors;
		/// <summary>
		/// The unit is ignored, so TextSize keeps the raw size; Android converts the size by the
		/// unit to pixels.
		/// </summary>
		public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
		public void SetTypeface(Typeface tf) => Typeface = tf;
		public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
		public void SetSingleLine() => SingleLine = true;
		public void SetLines(int lines) => Lines = lines;
		public void SetMaxLines(int maxLines) => MaxLines = maxLines;
		public void SetHorizontallyScrolling(bool whether) => HorizontallyScrolling = whether;
		public void SetGravity(GravityFlags gravity) => Gravity = gravity;
		public void SetHint(int resid) => Hint = Context.GetString(resid);
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
		public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
		public int CompoundDrawablePadding { get; set; }
		public void SetTextAppearance(int resId) { }
		public void SetTextAppearance(Context context, int resId) { }
		public void SetTextIsSelectable(bool selectable) { }
		public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
		public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
		public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
		public void SetCursorVisible(bool visible) { }
		public void SetRawInputType(Android.Text.InputTypes type) => InputType = type;
		public void SetLineSpacing(float add, float mult) { }
		public Paint Paint { get; } = new Paint();
		public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
			public bool Handled { get; set; }
			public Android.Views.InputMethods.ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}
		public interface IOnEditorActionListener : IJavaObject { bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e); }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { Focusable = true; }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
		public void SelectAll() => SetSelection(0, Text.Length);
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
	}

	public class CompoundButton : Button
	{
		public CompoundButton(Context context) : base(context) { }
		public bool Checked { get; set; }
		public void Toggle() => Checked = !Checked;
	}

	public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
	public class RadioButton : CompoundButton { public RadioButton(Context context) : base(context) { } }
	public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Drawable Drawable { get; private set; }
		public int ImageResource { get; private set; }
		public bool AdjustViewBounds { get; set; }
		public int MaxHeight { get; set; }
		public int MaxWidth { get; set; }
		public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
		public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
		/// <summary>
		/// Only the id is recorded, and Drawable is left as it was, whereas Android loads the
		/// resource into the drawable.
		/// </summary>
		public void SetImageResource(int resId) => ImageResource = resId;
		public void SetImageURI(Android.Net.Uri uri) { }
		public void SetColorFilter(Color color) { }
		public void SetColorFilter(ColorFilter cf) { }
		public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
		public void ClearColorFilter() { }
		public Matrix ImageMatrix { get; set; }
		public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;

		public enum ScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public bool Indeterminate { get; set; }
		public int Max { get; set; } = 100;
		public int Progress { get; set; }
		public Drawable IndeterminateDrawable { get; set; }
		public Drawable ProgressDrawable { get; set; }
	}

	public class Space : View { public Space(Context context) : base(context) { } }

	public interface IAdapter : IJavaObject { int Count { get; } Java.Lang.Object GetItem(int position); long GetItemId(int position); View GetView(int position, View convertView, ViewGroup parent); }
	public interface IListAdapter : IAdapter { }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		/// <summary>
		/// This does nothing here; Android tells the registered observers, so attached lists
		/// redraw.
		/// </summary>
		public void NotifyDataSetChanged() { }
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) => null;
	}

	public class ArrayAdapter<T> : BaseAdapter
	{
		readonly List<T> items;
		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { items = new List<T>(objects); Context = context; }
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects) { }
		public Context Context { get; }
		public override int Count => items.Count;
		public override Java.Lang.Object GetItem(int position) => items[position]?.ToString();
		public override long GetItemId(int position) => position;
		/// <summary>
		/// This makes a new TextView with the item's text on every call, ignoring convertView and
		/// the resource id; Android inflates that resource and reuses convertView.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(Context) { Text = items[position]?.ToString() };
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public int SelectedItemPosition { get; protected set; } = -1;
		public bool PerformItemClick(View view, int position, long id) { ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id)); return ItemClick != null; }
		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
		public class ItemLongClickEventArgs : ItemClickEventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
			public bool Handled { get; set; }
		}
		public class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}
	}

	public abstract class AbsListView : AdapterView
	{
		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ChoiceMode ChoiceMode { get; set; }
		public bool FastScrollEnabled { get; set; }
		public bool ScrollingCacheEnabled { get; set; }
		public bool SmoothScrollbarEnabled { get; set; }
		public Color CacheColorHint { get; set; }
		public Drawable Selector { get; set; }
		public void SetSelector(Drawable sel) => Selector = sel;
		public void SetSelector(int resID) { }
		public void SmoothScrollToPosition(int position) { }
		/// <summary>
		/// FirstVisiblePosition and LastVisiblePosition are fixed at 0 and -1 here; Android reports
		/// the range actually on screen.
		/// </summary>
		public int FirstVisiblePosition => 0;
		public int LastVisiblePosition => -1;
		public void SetItemChecked(int position, bool value) { }
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public IListAdapter Adapter { get; set; }
		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; }
		public bool ItemsCanFocus { get; set; }
		public void SetSelection(int position) => SelectedItemPosition = position;
		public void AddHeaderView(View v) { }
		public void AddFooterView(View v) { }
	}

	public class GridView : AbsListView { public GridView(Context context) : base(context) { } public IListAdapter Adapter { get; set; } public int NumColumns { get; set; } }

	/// <summary>
	/// Spinner's SetSelection only records the position and raises no ItemSelected, which Android's
	/// spinner fires when the selection changes.
	/// </summary>
	public class Spinner : AdapterView { public Spinner(Context context) : base(context) { } public ISpinnerAdapter Adapter { get; set; } public void SetSelection(int position) => SelectedItemPosition = position; }
	public interface ISpinnerAdapter : IAdapter { }

	/// <summary>Keeps the views' texts, colours and images by id, as the notification shows them.</summary>
	public class RemoteViews : Java.Lang.Object, Android.OS.IParcelable
	{
		public RemoteViews(string packageName, int layoutId) { Package = packageName; LayoutId = layoutId; }
		public string Package { get; }
		public int LayoutId { get; }
		public Dictionary<int, string> Texts { get; } = new Dictionary<int, string>();
		public Dictionary<int, Color> TextColors { get; } = new Dictionary<int, Color>();
		public Dictionary<int, int> Images { get; } = new Dictionary<int, int>();
		public void SetTextViewText(int viewId, string text) => Texts[viewId] = text;
		public void SetTextViewText(int viewId, Java.Lang.ICharSequence text) => Texts[viewId] = text?.ToString();
		public void SetTextColor(int viewId, Color color) => TextColors[viewId] = color;
		public void SetImageViewResource(int viewId, int srcId) => Images[viewId] = srcId;
		public void SetImageViewBitmap(int viewId, Bitmap bitmap) { }
		public void SetViewVisibility(int viewId, ViewStates visibility) { }
		public void SetOnClickPendingIntent(int viewId, Android.App.PendingIntent pendingIntent) { }
		public void SetInt(int viewId, string methodName, int value) { }
	}

	/// <summary>A short message: shown texts are kept for the host to read.</summary>
	public class Toast : Java.Lang.Object
	{
		public static readonly List<string> Shown = new List<string>();
		readonly string text;
		Toast(string text) { this.text = text; }
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
		public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(text?.ToString());
		/// <summary>
		/// Show records the text in the static Shown list, which only grows here. Nothing is
		/// displayed, and duration, gravity and a custom View are ignored.
		/// </summary>
		public void Show() { lock (Shown) Shown.Add(text); }
		public void Cancel() { }
		public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
		public View View { get; set; }
		public ToastLength Duration { get; set; }
	}

	public class PopupWindow : Java.Lang.Object
	{
		/// <summary>
		/// Width, height and the focusable flag are ignored, so Focusable stays false, unlike
		/// Android, which keeps the size and focusable state given.
		/// </summary>
		public PopupWindow(View contentView, int width, int height) { ContentView = contentView; }
		public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; }
		public View ContentView { get; set; }
		public bool IsShowing { get; private set; }
		public bool Focusable { get; set; }
		public bool OutsideTouchable { get; set; }
		public void ShowAsDropDown(View anchor) => IsShowing = true;
		public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => IsShowing = true;
		public void Dismiss() => IsShowing = false;
		public void SetBackgroundDrawable(Drawable background) { }
	}
}
