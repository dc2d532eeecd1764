/*
 * Prepares each page in an Android WebView for two-way messaging with the app as soon as the page
 * starts loading. OnPageStarted evaluates a bridge script read from the app assets, then opens a
 * WebMessage channel. It posts a WebReady message that carries one port to the page, and listens
 * on the other port. Each message the page sends on that port is queued to the UI thread and
 * posted back to the page's origin, using a small state object that holds the WebView and its Uri.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Webkit;
using EvviRel.AppBase;
using EvviRel.AppBase.InteropManager;
using EvviRel.AppBase.ServiceManager;
using EvviRel.PlatformAndroid.Controls.WebView;
using System;
using System.IO;

using Console = System.Console;
namespace EvviRel.PlatformAndroid.Controls
{
	public class BaseWebViewClient : WebViewClient
	{
		private readonly IServiceContainer serviceContainer;
		private readonly Action onPageStarted;

		public BaseWebViewClient(IServiceContainer serviceContainer, Action onPageStarted)
		{
			this.serviceContainer = serviceContainer;
			this.onPageStarted = onPageStarted;
		}

		/// <summary>
		/// JNI constructor for wrapping an existing Java peer; it sets neither serviceContainer nor
		/// onPageStarted.
		/// </summary>
		public BaseWebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
		{
			// Setup comes first, so the bridge script is queued for evaluation before the caller's
			// callback and the second script.
			InitWebView(view);
			onPageStarted();
			view.EvaluateJavascript(StringLookup.a(30646), null);
			base.OnPageStarted(view, url, favicon);
		}

		private void InitWebView(Android.Webkit.WebView webView)
		{
			InjectJS(webView);
			SetUp(webView);
		}

		private void InjectJS(Android.Webkit.WebView webView)
		{
			Context context = serviceContainer.Get<Context>();
			using Stream inputStream = context.Assets.Open("Scripts/webviewbridge.js");
			using var reader = new StreamReader(inputStream);
			var js = reader.ReadToEnd();
			webView.EvaluateJavascript(js, null);
		}

		private static void SetUp(Android.Webkit.WebView webView)
		{
			Android.Webkit.WebMessage webMessage = null;
			WebMessagePort[] channel;
			MessageChannelState param = new MessageChannelState() {WebView = webView};

			// The current Url becomes the target origin for every PostWebMessage on this channel,
			// so messages are delivered only to a page on that origin.
			param.PageUri = Android.Net.Uri.Parse(param.WebView.Url);
			if (param.PageUri == null)
				throw new Exception("WebView Url is not a valid Uri: " + param.WebView.Url + StringLookup.a(28797));

			channel = param.WebView.CreateWebMessageChannel();
			// Port 0 travels to the page inside the WebReady message; port 1 stays on the app side
			// and receives whatever the page sends.
			webMessage = new Android.Webkit.WebMessage(
				InteropSerializer.SerializeToSend(new CoreMessage()
				{
					CommandType = "WebReady"
				}),
				new[]
				{
					channel[0]
				});
			param.WebView.PostWebMessage(webMessage, param.PageUri);

			var jsCallback = new WebMessageCallbackHandler(param.OnChannelMessage); 
			channel[1].SetWebMessageCallback(jsCallback);
		}

		private sealed class MessageChannelState
		{
			public Android.Webkit.WebView WebView;
			public Android.Net.Uri PageUri;

			internal void OnChannelMessage(string message)
			{
				var pending = new PendingMessage() {owner = this, message = message};
				// The echo is not posted from inside the port callback but deferred through the
				// app's UI queue.
				MApplication.Instance.PostponeExecuteInUI(pending.PostMessage);
			}
		}

		private sealed class PendingMessage
		{
			public string message;
			public MessageChannelState owner;

			internal void PostMessage()
			{
				owner.WebView.PostWebMessage(new Android.Webkit.WebMessage(message), owner.PageUri);
			}
		}
	}
}
