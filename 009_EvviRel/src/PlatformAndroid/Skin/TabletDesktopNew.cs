/*
 * Arranges the screens of a screen stack as overlapping horizontal columns. Stack callbacks wrap
 * each screen's content view in a DividerLinearLayout tagged with its AScreenProxy and append it,
 * while a main menu is inserted at index 0 and tracked as the overlay. Relayout decides which
 * children stay visible and sets the activity's requested orientation from the top screen. Column
 * widths are fractions of the measured width, recomputed only when the size differs from the
 * cached lastDisplay. OnMeasure sizes each visible child exactly, and OnLayout places them left to
 * right so that later columns cover part of earlier ones.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Gui.Proxy;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Graphics;
using Android.Runtime;

namespace EvviRel.PlatformAndroid.Skin
{
	public class TabletDesktopNew : LinearLayout, IScreenStackListener
	{
		/// <summary>
		/// Size the widths were last computed for; Size.Empty forces the next measure to recompute
		/// them.
		/// </summary>
		private Size lastDisplay;
		/// <summary>
		/// Menu wrapper at index 0, or null when no menu is shown; it is left out of the screen
		/// count.
		/// </summary>
		private View overlay;
		/// <summary>
		/// Stays -1 until ResetCurrentSizes first runs, like the width fields below.
		/// </summary>
		private int columns = -1;
		private int childNormalWidth = -1;
		private int depthMenuWidth = -1;
		private int overlayWidth = -1;
		private int childSmallWidth = -1;
		private LayoutTransition transition = new LayoutTransition();

		public TabletDesktopNew(Context context) : base(context)
		{
			Orientation = Android.Widget.Orientation.Horizontal;
			LayoutTransition = transition;
			SetClipChildren(false);
			// Clears the cached display size so the first measure computes the widths.
			OnConfigurationChanged(MainActivity.Instance.Resources.Configuration);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

			// Number of screen columns, not counting the menu overlay.
			int count = ChildCount;
			if (overlay != null)
				count--;

			Size display = new Size(MeasuredWidth, MeasuredHeight);
			// May call Relayout, which changes child visibility before the loop below reads it.
			ResetCurrentSizes(display);

			int x = PaddingLeft;
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				if (child == null)
					continue;

				if (child.Visibility == ViewStates.Visible)
				{
					int width = child == overlay ? overlayWidth : childNormalWidth;
					int height = display.Height;

					var screen = child.Tag as AScreenProxy;
					// A child without a proxy tag is skipped, so it neither advances x nor reaches
					// the column check.
					if (screen == null)
						continue;

					// Only the topmost child honours its alignment. Full takes the rest of the
					// width from x. Overlap spans from childSmallWidth to the right edge, so at
					// landscape width 1000 it gets 1000 - 120 = 880.
					if (i == ChildCount - 1)
					{
						if (screen.HorizontalAlign == HorizontalAlignMode.Full)
							width = display.Width - x;
						else if (screen.HorizontalAlign == HorizontalAlignMode.Full)
							width = display.Width - x;
						else if (screen.HorizontalAlign == HorizontalAlignMode.Overlap)
						{
							width = display.Width - childSmallWidth;
							x = childSmallWidth;
						}
					}

					child.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
					x += width;
				}

				if (count >= columns)
				{
					// When the first column plus all normal columns overflow, x restarts near the
					// left edge. In portrait at 1000, two screens give 2*700 + 300 = 1700 > 1000,
					// so x becomes 50.
					if (i == 0 && count * childNormalWidth + overlayWidth > display.Width)
					{
						x = childSmallWidth;
					}
				}
			}
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			var display = new Android.Graphics.Rect(l, t, r, b);
			int count = ChildCount;
			if (overlay != null)
				count--;

			int x = PaddingLeft;
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				if (child == null)
					continue;

				if (child.Visibility != ViewStates.Visible)
					continue;

				// cx is this child's left edge, while x is the running offset for the next column.
				int cx = x;

				var screen = child.Tag as AScreenProxy;
				if (screen != null)
				{
					if (i == ChildCount - 1)
					{
						if (screen.HorizontalAlign == HorizontalAlignMode.Centered)
							cx = (int)Math.Round(display.Width() / 2.0 - child.MeasuredWidth / 2.0);
						else if (screen.HorizontalAlign == HorizontalAlignMode.Overlap)
							cx = childSmallWidth;
					}

					child.Layout(cx, 0, cx + child.MeasuredWidth, child.MeasuredHeight);
					if (i == 0)
					{
						// With more than one screen, the first column shows only a childSmallWidth
						// sliver before the next begins, and later columns advance by
						// depthMenuWidth. In portrait at 1000, lefts are 0, 50 and 300.
						if (count <= 1)
							x += child.Width;
						else
							x += childSmallWidth;
					}
					else
					{
						if (count <= 1)
							x += child.Width;
						else
							x += depthMenuWidth;
					}
				}
			}
		}

		private void ResetCurrentDisplaySize()
		{
			lastDisplay = Size.Empty;
		}

		private void ResetCurrentSizes(Size dms)
		{
			bool portrait = MainActivity.Instance.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait;

			// Unchanged size returns early, so Relayout does not run on every measure.
			if (lastDisplay == dms)
				return;

			lastDisplay = dms;

			if (portrait)
			{
				// Portrait at width 1000 gives normal 700, depth 250, overlay 300 and small 50.
				childNormalWidth = (int)Math.Round(dms.Width * 0.7);
				depthMenuWidth = (int)Math.Round(dms.Width * 0.25);
				overlayWidth = (int)Math.Round(dms.Width * 0.3);
				childSmallWidth = (int)Math.Round(dms.Width * 0.05);
			}
			else
			{
				// Landscape at width 1000 gives normal and depth 440, overlay 200 and small 120.
				childNormalWidth = (int)Math.Round(dms.Width * 0.44);
				depthMenuWidth = childNormalWidth;
				overlayWidth = (int)Math.Round(dms.Width * 0.2);
				childSmallWidth = (int)Math.Round(dms.Width * 0.12);
			}

			columns = 2;
			Relayout();
		}

		protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			// Forces recomputation on the next measure, because the portrait and landscape
			// fractions differ.
			ResetCurrentDisplaySize();
		}

		protected override void OnSizeChanged(int wNew, int hNew, int wOld, int hOld)
		{
			base.OnSizeChanged(wNew, hNew, wOld, hOld);
		}

		private void Relayout()
		{
			ProcessOrientation();

			View lastChild = ChildCount > 0 ? GetChildAt(ChildCount - 1) : null;
			var lastScrsc = lastChild?.Tag as AScreenProxy;
			// True when the topmost screen asks to fill the full width.
			bool isSelectedFill = lastScrsc != null && lastScrsc.HorizontalAlign == HorizontalAlignMode.Full;

			for (int i = ChildCount - 1; i >= 0; i--)
			{
				var child = GetChildAt(i);

				// A child is visible if it is among the last `columns` children or is the overlay.
				// With 4 children and 2 columns, indices 2 and 3 qualify.
				bool visible = ChildCount - i <= columns || child == overlay;
				var scrsc = child.Tag as AScreenProxy;
				// Screens whose alignment is not Normal are shown only when they are on top.
				visible &= scrsc == null || scrsc.HorizontalAlign == HorizontalAlignMode.Normal || i == ChildCount - 1;
				if (isSelectedFill && child != overlay)
				{
					// A Full top screen hides every other screen, leaving only itself and the
					// overlay.
					visible = visible && i == ChildCount - 1;
				}

				child.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
				if (child is DividerLinearLayout tabletScreenLayout)
					tabletScreenLayout.SetShadowVisible(false);
			}
		}

		public void Detach(ScreenStack stack)
		{
			RemoveAllViews();
		}

		public void Attach(ScreenStack stack)
		{
			// Rebuilds all child views from the stack's current state.
			ContentChanged(stack);
		}

		public void Invalidated(ScreenStack stack)
		{
			// Clears the size cache so the requested layout recomputes widths.
			ResetCurrentDisplaySize();

			RequestLayout();
			Invalidate();
		}

		public void ContentChanged(ScreenStack stack)
		{
			// The menu is added first, so it lands at index 0, and the screens follow in stack
			// order.
			RemoveAllViews();

			IXMenuScreen menu = stack.MainMenu;
			if (menu != null)
				MenuAdded(menu);
			for (int i = 0; i < stack.Count; i++)
				addScreen(stack[i]);
		}

		public void MenuAdded(ScreenStack stack, IXMenuScreen menu)
		{
			if (!MApplication.Instance.Platform.IsUIThread())
			{
				// Android views may only be changed on the UI thread, so the call is reposted
				// there.
				MainActivity.Instance.RunOnUiThread(() => MenuAdded(menu));
				return;
			}
			MenuAdded(menu);
		}

		public void MenuAdded(IXMenuScreen menu)
		{
			AScreenProxy scrsc = (AScreenProxy)menu.Proxy;

			// A view can have only one parent, so the content is detached before it is wrapped.
			if (scrsc.Content.Parent is ViewGroup oldParent)
				oldParent.RemoveView(scrsc.Content);
			var layout = new DividerLinearLayout(scrsc.Content, true);

			layout.SetPadding(0, 0, 0, 0);
			AddView(layout, 0);
			layout.LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			layout.Tag = scrsc;
			overlay = layout;
		}

		public void MenuRemoved(ScreenStack stack)
		{
			if (!MApplication.Instance.Platform.IsUIThread())
			{
				MainActivity.Instance.RunOnUiThread(() => MenuRemoved());
				return;
			}
			MenuRemoved();
		}

		public void MenuRemoved()
		{
			RemoveView(overlay);
			overlay = null;
		}

		public void ScreenAdded(ScreenStack stack, List<XScreen> screens)
		{
			if (!MApplication.Instance.Platform.IsUIThread())
			{
				MainActivity.Instance.RunOnUiThread(() => AddScreens(stack, screens));
				return;
			}
			AddScreens(stack, screens);
		}

		private void AddScreens(ScreenStack stack, List<XScreen> screens)
		{
			// An empty list does nothing and skips the activity rebuild.
			if (!screens.Any())
				return;
			foreach (var screen in screens)
				addScreen(screen);
			// The activity is rebuilt once, after all screens are added.
			MainActivity.Instance.rebuildScreen();
		}

		private void addScreen(XScreen screen)
		{
			AScreenProxy scrsc = (AScreenProxy)screen.Proxy;
			var content = scrsc.Content;
			if (content.Parent != null)
				if (content.Parent is ViewGroup vvg)
					vvg.RemoveView(content);
			var wrapper = new DividerLinearLayout(content, false);
			if (ChildCount > 0) // ensure not first
			{
				var last = GetChildAt(ChildCount - 1);
				// The new wrapper's initial left edge is placed just past the current last child.
				wrapper.Left = last.Right + 1;
			}
			wrapper.Tag = scrsc;
			AddView(wrapper);
			if (content is ViewGroup vg)
				vg.RequestChildFocus(null, null);
			// Relayout runs after each addition so visibility follows the new top screen.
			Relayout();
		}

		public void ScreenRemoved(ScreenStack stack, List<XScreen> screens)
		{
			if (!MApplication.Instance.Platform.IsUIThread())
			{
				MainActivity.Instance.RunOnUiThread(() => RemoveScreens(stack, screens));
				return;
			}
			RemoveScreens(stack, screens);
		}

		private void RemoveScreens(ScreenStack stack, List<XScreen> screens)
		{
			if (!screens.Any())
				return;
			foreach (var screen in screens)
				RemoveScreen(screen);
			MainActivity.Instance.rebuildScreen();
		}

		public void RemoveScreen(XScreen screen)
		{
			Android.Views.View view = ((AScreenProxy)screen.Proxy).Content;
			DividerLinearLayout viewParent = null;
			var cnt = ChildCount;
			for (int i = 0; i < cnt; i++)
			{
				// Both add paths insert DividerLinearLayout wrappers, so each child can be matched
				// by its HostView.
				var child = (DividerLinearLayout)GetChildAt(i);
				if (child.HostView == view)
				{
					viewParent = child;
					break;
				}
			}
			if (viewParent != null)
				RemoveView(viewParent);

			// Relayout runs even when no wrapper matched.
			Relayout();
		}

		private void ProcessOrientation()
		{
			// With no children, the activity orientation is left unspecified.
			if (ChildCount == 0)
				ApplyOrientation(Android.Content.Res.Orientation.Undefined);

			// The topmost child's screen decides the requested orientation.
			var child = GetChildAt(ChildCount - 1);
			if (child != null)
			{
				var scrsc = child.Tag as AScreenProxy;
				if (scrsc != null)
					ApplyOrientation(scrsc.Orientation);
				else
					ApplyOrientation(Android.Content.Res.Orientation.Undefined);
			}
		}

		private void ApplyOrientation(Android.Content.Res.Orientation or)
		{
			// Any orientation value other than these three leaves the requested orientation
			// unchanged.
			if (or == Android.Content.Res.Orientation.Undefined)
				MainActivity.Instance.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
			else if (or == Android.Content.Res.Orientation.Landscape)
				MainActivity.Instance.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
			else if (or == Android.Content.Res.Orientation.Portrait)
				MainActivity.Instance.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
		}

		public void ShowDialog(ScreenStack stack, XDialog dlg)
		{
		}

		public void CloseDialog(ScreenStack stack, XDialog dlg)
		{
		}
	}
}
