/*
 * Installs a single container as the activity's content and forwards wait-message and
 * wait-indicator calls to the DroidWebViewDesktop held inside it. The container keeps that desktop
 * filling the whole screen. RenewMainActivity moves the same container into a new activity, so its
 * views survive the activity being recreated.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AppBase.X;
using EvviRel.PlatformAndroid.Controls;
namespace EvviRel.PlatformAndroid.Skin
{
	public class UIXSkin : AbstractSkin
	{
		UIXSkinContainer container = null;
		public UIXSkin(MainActivity a, XAppViewModel vm)
		{
			// The container is kept in a field so that RenewMainActivity can later reattach it to
			// another activity.
			container = new UIXSkinContainer(a, vm);
			a.SetContentView(container);

			// 実機用の設定
			if (a.ActionBar != null)
				a.ActionBar.Hide();
		}

		public override void CustomizeApp(MainActivity a, int titleBarResourceId, int firstRowTextViewResourceId, int secondRowTextViewResourceId)
		{

		}

		public override void rebuildScreen(MainActivity a)
		{
		}

		public override void RebuildMenu()
		{
		}
		public override bool OnPrepareOptionsMenu(Android.Views.IMenu menu)
		{
			// Returning true lets the options menu be shown.
			return true;
		}
		//------------------------------------------------------------------------------
		public override void RenewMainActivity(MainActivity a)
		{
			// Only a container that is still attached gets moved. If it has no parent, the new
			// activity's content is left unchanged.
			if (container.Parent != null)
			{
				((ViewGroup)container.Parent).RemoveView(container);
				// The container must be detached first, because a view with a parent cannot be set
				// as content again.
				a.SetContentView(container);
			}
		}
		//------------------------------------------------------------------------------
		public override void UpdateBackgroundComponent()
		{
		}
		//------------------------------------------------------------------------------
		public override void SetWaitMessage(string message)
		{
			// When the container or its desktop is missing, the message is dropped.
			if (container?.WebViewDesktop != null)
			{
				container.WebViewDesktop.SetWaitMessage(message);
			}
		}
		//------------------------------------------------------------------------------
		public override System.Threading.CancellationToken? SetWaitVisible(bool visible, bool cancellable)
		{
			// When there is no desktop, the result is null, so callers get no cancellation token.
			if (container?.WebViewDesktop != null)
			{
				return container.WebViewDesktop.SetWaitVisible(visible, cancellable);
			}
			return null;
		}
		//------------------------------------------------------------------------------
	}

	//------------------------------------------------------------------------------
	public class UIXSkinContainer : LinearLayout
	{
		public DroidWebViewDesktop WebViewDesktop { get; private set; }
		Android.Animation.LayoutTransition transition = new Android.Animation.LayoutTransition();

		public UIXSkinContainer(Context context, XAppViewModel vm) : base(context)
		{
			this.Orientation = Orientation.Horizontal;

			// アニメーション効果適用のため追加
			this.LayoutTransition = transition;
			// Children may draw outside their own bounds while they animate.
			this.SetClipChildren(false);

			// 上段を表示するスクリーンコントローラを配置する
			this.WebViewDesktop = new DroidWebViewDesktop(context, vm);
			LayoutParams param1 = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			WebViewDesktop.LayoutParameters = param1;
			this.AddView(this.WebViewDesktop);
			// The current configuration is applied at once, just as it would be on a later
			// configuration change.
			this.OnConfigurationChanged(((Context)MainActivity.Instance).Resources.Configuration);
		}

		// スクリーン切り替えを通知する
		public void Invalidated(EvviRel.AppBase.ScreenStack stack)
		{
			// The stack argument is not read; the call only requests a new layout pass and a
			// redraw.
			this.RequestLayout();
			this.Invalidate();
		}
    }
}
