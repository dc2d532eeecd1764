/*
 * Hosts a named page in an Android WebView and ties it to a WebViewHandler. The constructor
 * inflates the layout and enables JavaScript, plus DOM storage, database and app cache when the
 * activity flags allow them. It then registers a new page id with JsBridge, installs
 * MyWebViewClient, joins WebPageSynchronizationRegistry and loads the page under a fixed fake
 * host. ExecuteScript posts scripts through the WebView's queue, and a synchronization event
 * disposes bindings and reloads. Dispose destroys the WebView and leaves the registry. Touch
 * handling closes the menu drawer on a tap, and a rapid run of presses unlocks a one-time debug
 * context menu.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using AppBase.Utils;
using EvviRel.AppBase;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Skin;
using System;
using System.Collections.Generic;

using Console = System.Console;
using Environment = System.Environment;

namespace EvviRel.PlatformAndroid.Controls
{
	public class DroidWebView : BaseDroidWebView, IDroidWebView
	{
		private string _name;
		private XViewModel _vm;
		private JsInteropBridge _jsInterOpBridge;
		private WebViewHandler _handler;
		private MyWebViewClient _myWebViewClient;
		private ViewConfiguration config;
		/// <summary>
		/// EventTime of the previous down event; the starting value of -1 makes the first press
		/// count as a long gap, so it normally resets the counter.
		/// </summary>
		private long lastPressTime = -1;
		private Context _context;

		private bool disposed;
		public bool CloseMenuDrawerOnTouchUp { get; set; }

		/// <summary>
		/// Positions recorded on the down event and compared on the up event to tell a tap from a
		/// drag.
		/// </summary>
		private float mLastMotionY;
		private float mInitialMotionY;
		private float mLastMotionX;
		private bool mIsBeingDragged = false;

		public DroidWebView(Context context, string name, XViewModel vm,
			WebViewHandler handler) : base(context)
		{
			_name = name;
			_vm = vm;
			_handler = handler;
			_context = context;

			LayoutInflater.From(_context).
				Inflate(Resource.Layout.droidWebView, this, true);
			webView = (Android.Webkit.WebView)this.FindViewById(Resource.Id.WebView);
			webView.Clickable = true;
			webView.LongClickable = true;
			webView.Settings.JavaScriptEnabled = true;

			// The context is cast to MainActivity here and in CreateContextMenu, so any other
			// context throws InvalidCastException.
			var activity = (MainActivity)_context;
			if (activity.IsWebViewDbEnabled())
			{
				webView.Settings.DomStorageEnabled = true;
				webView.Settings.DatabaseEnabled = true;
			}
			if(activity.IsAppCacheEnabled())
			{
				webView.Settings.SetAppCacheEnabled(true);
			}

			// A fresh GUID per view keys both the interop bridge and the handler in JsBridge, and
			// the handler keeps the same value as PageId.
			var pageId = Guid.NewGuid().ToString();
			_jsInterOpBridge = new JsInteropBridge() {WvHandler = handler};
			Logger.info("------------------ " + pageId + " " + name);
			JsBridge.RegisterHandler(_jsInterOpBridge, pageId);
			JsBridge.RegisterWebViewHandler(handler, pageId);

			handler.WebView = this;
			handler.PageId = pageId;

			webView.SetWebViewClient(
				_myWebViewClient = new MyWebViewClient(
						handler,
						MApplication.Instance.ServiceContainer,
						InjectRegisteredPlugins));

			if ((int) Build.VERSION.SdkInt >= (int) BuildVersionCodes.Kitkat)
			{
				SetLayerType(LayerType.Hardware, null);
			}
			else
			{
				SetLayerType(LayerType.Software, null);
			}

			WebPageSynchronizationRegistry.Register(this);
			webView.RequestFocus(FocusSearchDirection.Down);

			var jsInterop = new JsInterop();
			webView.AddJavascriptInterface(jsInterop, "CsJsInterop");

			// Loading after SetWebViewClient and AddJavascriptInterface lets the first load pass
			// through the client and see CsJsInterop; config is used only by
			// OnInterceptTouchEvent.
			Load(name);
			config = ViewConfiguration.Get(Context);
		}

		public override void CreateContextMenu(IContextMenu menu)
		{
			base.CreateContextMenu(menu);

			addDebug(menu);
			var activity = (MainActivity)_context;

			// With the flag on, a long press in a text field on Lollipop or later, outside the
			// desktop skin, puts "#" into an empty clipboard so it holds text when the menu shows.
			if (activity.IsBasrcodeEnabled())
			{
				var clickedItem = webView.GetHitTestResult();
				if (clickedItem != null && 
				    clickedItem.Type == HitTestResult.EditTextType && 
				    Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop &&
					!(MainActivity.Instance.AApplication.Skin is ICSSkinDesktop))
				{
					var cm = (ClipboardManager)Context.GetSystemService("clipboard");
					if (cm != null && string.IsNullOrEmpty(cm.Text))
					{
						cm.Text = "#";
					}
				}
			}
		}

		/// <summary>
		/// The action-mode callbacks accept every request and do nothing on click or destroy.
		/// </summary>
		public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			return true;
		}

		public bool OnCreateActionMode(ActionMode mode, IMenu menu)
		{
			return true;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
		}

		public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			return true;
		}

		#region WEB PAGE SYNCHRONIZATION

		protected override void Dispose(bool disposing)
		{
			// The flag makes a second Dispose call return at once, so the view is not destroyed
			// twice.
			if (disposed)
				return;
			disposed = true;

			// The WebView is destroyed whether or not it is still attached. Detach it and clear the
			// field before Destroy, so ExecuteScript and queued posts see null and skip instead of
			// touching a destroyed view.
			if (webView != null)
			{
				this.RemoveAllViews();
				_myWebViewClient.Dispose();

				var w = webView;
				webView = null;
				w.Destroy();
			}
			// Handler bindings are released and the registry entry removed even when webView was
			// already null.
			base.Dispose(disposing);
			_handler.DisposeBindings();
			WebPageSynchronizationRegistry.Unregister((IWebPageSynchronized) this);
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			switch (ev.Action)
			{
				case MotionEventActions.Down:
					//Always record the last motion y because it is possible that the user does not mvoe
					mLastMotionY = mInitialMotionY = ev.GetY();
					mLastMotionX = ev.GetX();
					mIsBeingDragged = false;
					break;
				case MotionEventActions.Up:
					var y = ev.GetY();
					var x = ev.GetX();
					var diff = Math.Abs(y - mLastMotionY);
					// Only vertical movement counts: with a touch slop of 24 px, an up event 30 px
					// from the down point is a drag and one 10 px away is a tap.
					if (diff > config.ScaledTouchSlop && diff >= 1)
					{
						mLastMotionY = y;
						mLastMotionX = x;
						mIsBeingDragged = true;
					}

					// Only a tap closes the menu drawer, and only when the flag is set; the event
					// still reaches the base class either way.
					if (CloseMenuDrawerOnTouchUp && !mIsBeingDragged)
					{
						MainActivity.Instance.AApplication.Skin.OnMenuItemClicked();
					}

					break;
			}

			return base.OnInterceptTouchEvent(ev);
		}

		private void Load(string name)
		{
			if (!name.StartsWith("/"))
				name = "/" + name;

			webView.LoadUrl("http://this.is.fake" + name);
		}

		public string PageName => _name;

		public WebViewHandler WebViewHandler => _handler;

		public void OnSynchronization(IEnumerable<string> pageSynched)
		{
			// Deferred to the UI queue; the null checks cover a view disposed before the queued
			// action runs.
			MApplication.Instance.PostponeExecuteInUI( () =>
			{
				_handler?.DisposeBindings();
				webView?.Reload();
			});
		}

		#endregion

		#region scriptSrc

		// This is intended only for debugging!!!
		public void Execute(string javaScript)
		{
			_handler.ExecuteScript(javaScript);
		}
		#endregion

		private void addDebug(IContextMenu menu)
		{
			// The debug menu shows once: it replaces the normal menu items, then debug is cleared
			// until the press sequence is repeated.
			if (debug == false)
				return;

			debug = false;

			menu.Clear();

			menu.Add(MApplication.Instance.Nls.Disabled ? "Set SE language" : "Set default language")
			    .SetOnMenuItemClickListener(new NLSDisableView());

			menu.Add(MApplication.NLSDebug ?
				"Set SE language" :
				"Set nls keys").
				SetOnMenuItemClickListener(new NLSKeysView());

			menu.Add("Reload").
				SetOnMenuItemClickListener(new ReloadView());

			menu.Add("Dump View Model").
				SetOnMenuItemClickListener(new DumpViewModel());

			menu.Add("Show logs").
				SetOnMenuItemClickListener(new LogFiles());
		}

		public override bool DispatchTouchEvent(MotionEvent ev)
		{
			// Fire at dispatch to ensure it runs regardless of
			// where in our subtree the event may be consumed.
			if (ev.Action == MotionEventActions.Down)
			{
				// Only down events count toward the debug gesture.
				checkForDebugMode(ev);
			}

			return base.DispatchTouchEvent(ev);
		}

		private		int counter = 0;
		private		bool debug = false;
		private void checkForDebugMode(MotionEvent ev)
		{
			// Presses less than 500 ms apart raise the counter, and a longer gap resets it and
			// clears debug. The first press of a run resets the counter to 0, so it reaches 9 and
			// turns debug on at the tenth press, each within 500 ms of the one before.
			if (ev.EventTime - lastPressTime < 500)
			{
				counter++;
			}
			else
			{
				counter = 0;
				debug = false;
			}
			if (counter > 8)
				debug = true;

			lastPressTime = ev.EventTime;
		}

		public void ExecuteScript(string scriptSrc, string pageId)
		{

			// webView is checked here and again inside the posted action, because Dispose may
			// clear it between posting and running.
			if (webView == null)
			{
				return;
			}

			// Post runs the script on the view's UI thread, so this can be called from other
			// threads.
			webView.Post(() =>
			{
				if (webView == null)
				{
					return;
				}
				webView.EvaluateJavascript(scriptSrc, null);
			});
		}

		#region DEBUG

		/// <summary>
		/// Each listener runs one DebugUtil or application action, closes the context menu and
		/// returns true to mark the click as handled.
		/// </summary>
		private class NLSDisableView : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.ToggleSELanguage();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class NLSKeysView : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.ToggleNLSKey();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class ReloadView : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.ReloadPage();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class DebugInWorkCompleteReport : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.DebugInWorkCompleteReport();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class DebugInWorkInWork : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.DebugInWorkInWork();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class DebugInWorkOnHoldReport : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.DebugInWorkOnHoldReport();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class DebugCompleteToClose : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.DebugCompleteToClose();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class LoadTask : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				MApplication.Instance.LoadTask();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class DumpViewModel : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.DumpViewModel();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		private class LogFiles : Java.Lang.Object, IMenuItemOnMenuItemClickListener
		{
			public bool OnMenuItemClick(IMenuItem item)
			{
				DebugUtil.ShowLogs();
				MainActivity.Instance.CloseContextMenu();
				return true;
			}
		}

		#endregion
	}
}
