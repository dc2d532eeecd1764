/*
 * Application-level view model tracking the main menu, dark mode and legacy-view flags. On
 * construction it registers as a screen-stack listener, copies both flags from the application and
 * subscribes to their change notifications. Those notifications pass the new value as the sender
 * and raise PropertyChanged later on the UI thread. Menu add and remove callbacks set
 * MainMenuVisible on the UI thread, and stack changes update back-command visibility.
 * ExecuteJSScript runs script in the most recently registered view's web view.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;

namespace AppBase.X
{
	public class XAppViewModel : XViewModel, IScreenStackListener
	{
		private bool _mainMenuVisible;

		public bool MainMenuVisible
		{
			get => _mainMenuVisible;
			set => this.SetProperty(ref _mainMenuVisible, value, nameof(MainMenuVisible));
		}

		/// <summary>
		/// Plain auto-properties: setting them raises no change notification, so the handlers below
		/// raise it explicitly.
		/// </summary>
		public bool DarkMode { get; set; }

		public bool LegacyView { get; set; }

		public XAppViewModel()
		{
			MApplication.Instance.Platform.NavigationHandler.ScreenStack.AddScreenStackListener(this);
			DarkMode = MApplication.Instance.DarkMode;
			LegacyView = MApplication.Instance.UIXStyleForceLegacy;

			MApplication.Instance.DarkModeNotification += (sender, e) =>
			{
				var isDarkMode = (bool)sender;

				DarkMode = isDarkMode;

				MApplication.Instance.PostponeExecuteInUI(() => { this.OnPropertyChanged(nameof(DarkMode)); }, null);
			};
			
			MApplication.Instance.LegacyViewNotification += (sender, e) =>
			{
				var isLegacyView = (bool)sender;

				LegacyView = isLegacyView;

				MApplication.Instance.PostponeExecuteInUI(() => { this.OnPropertyChanged(nameof(LegacyView)); }, null);
			};
		}

		protected void ExecuteJSScript(string js)
		{
			// The last registered view is treated as the active screen; if there is none, or it
			// has no web view handler, the script is dropped with a warning.
			var lastScreen = RegisteredViews.LastOrDefault();
			if (lastScreen == null)
			{
				Logger.warn("active module not found");
				return;
			}

			var webViewHandler = lastScreen.Proxy.WebViewHandler;
			if (webViewHandler == null)
			{
				Logger.warn("webview handler not found");
				return;
			}
			webViewHandler.ExecuteScript(js);
		}

		private ObservableRangeCollection<MMenuCommand> _menuCommands = new ObservableRangeCollection<MMenuCommand>();

		public ObservableRangeCollection<MMenuCommand> MenuCommands
		{
			get => _menuCommands;
			set => _menuCommands = value;
		}

		protected override void OnScreenStackChanged(object sender, System.EventArgs e)
		{
			// Copies the stack's back visibility onto BackCommand each time the stack changes.
			this.BackCommand.IsVisible = MApplication.Instance.Platform.NavigationHandler.ScreenStack.BackVisibility;
		}

		public void Attach(ScreenStack stack)
		{
		}

		public void ContentChanged(ScreenStack stack)
		{
		}

		public void Detach(ScreenStack stack)
		{
		}

		public void Invalidated(ScreenStack stack)
		{
		}

		public void MenuAdded(ScreenStack stack, IXMenuScreen menu)
		{
			MApplication.Instance.ExecuteInUI(()=>{MainMenuVisible = true;});
		}

		public void MenuRemoved(ScreenStack stack)
		{
			MApplication.Instance.ExecuteInUI(()=>{MainMenuVisible = false;});
		}

		void IScreenStackListener.ScreenAdded(ScreenStack a, List<XScreen> b)
		{
			var isRoot = b.Any();
		}

		void IScreenStackListener.ScreenRemoved(ScreenStack a, List<XScreen> b)
		{
			var isRoot = b.Any();
		}

		public void ShowDialog(ScreenStack @stack, XDialog dlg)
		{
		}

		public void CloseDialog(ScreenStack @stack, XDialog dlg)
		{
		}
	}
}
