using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Views;
using Android.Widget;
using AppBase.X;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Gui.Proxy;
using EvviRel.PlatformAndroid.Skin;

namespace EvviRel.PlatformAndroid.Controls
{
	/// <summary>
	/// The desktop of the UIX skin (UIXSkinContainer), the Android twin of CefWebViewDesktop. In UIX
	/// style a screen or dialog comes without a native view, addressed by its page name
	/// (APlatform.CreateWebViewScreen); the desktop listens to the screen stack and shows the main
	/// menu, the top screen and each open dialog above them, in a web view of that page with the
	/// screen's handler (the application's view model, vm, has no page of its own here). The wait
	/// indicator is the skin's progress dialog.
	/// </summary>
	public class DroidWebViewDesktop : FrameLayout, IScreenStackListener
	{
		private readonly Dictionary<XDialog, View> _dialogs = new Dictionary<XDialog, View>();

		public DroidWebViewDesktop(Context context, XAppViewModel vm) : base(context)
		{
			MApplication.Instance.Platform.NavigationHandler.ScreenStack.AddScreenStackListener(this);
		}

		public void SetWaitMessage(string message)
		{
			AbstractSkin.SetProgressMessage(message);
		}

		public CancellationToken? SetWaitVisible(bool visible, bool cancellable)
		{
			if (visible)
				return AbstractSkin.ShowProgressDialog(cancellable);
			AbstractSkin.HideProgressDialog();
			return null;
		}

		/// <summary>The main menu, the top screen and the open dialogs, in that order from the bottom.</summary>
		private void RefreshMain(ScreenStack stack)
		{
			RemoveAllViews();
			foreach (var screen in new[] { stack.MainMenu as MAbstractScreen, stack.Last as MAbstractScreen })
			{
				var view = ViewOf(screen?.Proxy as AScreenProxy);
				if (view != null)
					AddView(view);
			}
			foreach (var dialogView in _dialogs.Values)
				AddView(dialogView);
		}

		// The page's web view is made once, on first show, and stays the screen's content until the screen is disposed.
		private View ViewOf(AScreenProxy proxy)
		{
			if (proxy != null && proxy.Content == null && proxy.Page != null)
				proxy.Content = new DroidWebView(Context, proxy.Page, proxy.WebViewHandler.ViewModel, proxy.WebViewHandler);
			return proxy?.Content;
		}

		public void ShowDialog(ScreenStack stack, XDialog dlg)
		{
			if (!(dlg.Proxy is ADesktopDialogProxy proxy) || _dialogs.ContainsKey(dlg))
				return;
			proxy.SetDialog(dlg);
			var view = new DroidWebView(Context, proxy.Page, proxy.WebViewHandler.ViewModel, proxy.WebViewHandler);
			_dialogs[dlg] = view;
			AddView(view);
		}

		public void CloseDialog(ScreenStack stack, XDialog dlg)
		{
			if (!_dialogs.TryGetValue(dlg, out var view))
				return;
			_dialogs.Remove(dlg);
			RemoveView(view);
			view.Dispose();
		}

		public void ScreenAdded(ScreenStack stack, List<XScreen> screens) => RefreshMain(stack);

		public void ScreenRemoved(ScreenStack stack, List<XScreen> screens) => RefreshMain(stack);

		public void ContentChanged(ScreenStack stack) => RefreshMain(stack);

		public void Invalidated(ScreenStack stack) => RefreshMain(stack);

		/// <summary>What the stack holds when the desktop comes is shown at once, as later changes are.</summary>
		public void Attach(ScreenStack stack)
		{
			foreach (var dlg in stack.Dialogs)
				ShowDialog(stack, dlg);
			RefreshMain(stack);
		}

		public void Detach(ScreenStack stack)
		{
		}

		public void MenuAdded(ScreenStack stack, IXMenuScreen menu) => RefreshMain(stack);

		public void MenuRemoved(ScreenStack stack) => RefreshMain(stack);
	}
}
