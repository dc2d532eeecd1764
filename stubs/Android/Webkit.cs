// Stand-in (see Android.cs): Android.Webkit. No browser engine here: a WebView keeps its URL, settings, client and
// the objects bound to it, records the scripts it is asked to run, and passes web messages between the two ends of
// a message channel, so the page's side can be played by a test or host.
namespace Android.Webkit
{
	using System;
	using System.Collections.Generic;
	using Android.Content;
	using Android.Graphics;
	using Android.Runtime;

	public enum HitTestResult { Unknown = 0, UnknownType = 0, Anchor = 1, Phone = 2, Geo = 3, Email = 4, Image = 5, ImageAnchor = 6, SrcAnchor = 7, SrcImageAnchor = 8, EditText = 9, EditTextType = 9 }
	public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }
	public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class JavascriptInterfaceAttribute : Attribute { }

	public interface IValueCallback : IJavaObject { void OnReceiveValue(Java.Lang.Object value); }

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }
		public bool DatabaseEnabled { get; set; }
		public bool AllowFileAccess { get; set; } = true;
		public bool AllowContentAccess { get; set; } = true;
		public bool AllowFileAccessFromFileURLs { get; set; }
		public bool AllowUniversalAccessFromFileURLs { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool DisplayZoomControls { get; set; } = true;
		public bool LoadWithOverviewMode { get; set; }
		public bool UseWideViewPort { get; set; }
		public bool SaveFormData { get; set; }
		public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
		public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
		public bool AppCacheEnabled { get; private set; }
		public CacheModes CacheMode { get; set; }
		public MixedContentHandling MixedContentMode { get; set; }
		public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 14) stand-in";
		public int TextZoom { get; set; } = 100;
		public string DefaultTextEncodingName { get; set; } = "UTF-8";
		public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
		public void SetAppCachePath(string path) { }
		public void SetSupportZoom(bool support) { }
		public void SetRenderPriority(RenderPriority priority) { }
		public void SetGeolocationEnabled(bool flag) { }
		public enum RenderPriority { Normal = 0, High = 1, Low = 2 }
	}

	public class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
	{
		public WebResourceRequest(Android.Net.Uri url) { Url = url; }
		public Android.Net.Uri Url { get; }
		/// <summary>
		/// Every request reports the GET method and the main frame here, whatever was loaded,
		/// whereas Android reports the real method and frame.
		/// </summary>
		public string Method => "GET";
		public bool IsForMainFrame => true;
		public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
	}

	public interface IWebResourceRequest : IJavaObject
	{
		Android.Net.Uri Url { get; }
		string Method { get; }
		bool IsForMainFrame { get; }
		IDictionary<string, string> RequestHeaders { get; }
	}

	public class WebResourceResponse : Java.Lang.Object
	{
		public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data) { MimeType = mimeType; Encoding = encoding; Data = data; }
		public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, System.IO.Stream data)
			: this(mimeType, encoding, data) { StatusCode = statusCode; ReasonPhrase = reasonPhrase; ResponseHeaders = responseHeaders; }
		public string MimeType { get; }
		public string Encoding { get; }
		public System.IO.Stream Data { get; }
		public int StatusCode { get; } = 200;
		public string ReasonPhrase { get; } = "OK";
		public IDictionary<string, string> ResponseHeaders { get; }
	}

	public class WebResourceError : Java.Lang.Object { public string Description { get; set; } public ClientError ErrorCode { get; set; } }
	public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8, FileNotFound = -14 }

	public class WebViewClient : Java.Lang.Object
	{
		public WebViewClient() { }
		protected WebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url?.ToString());
		public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => ShouldInterceptRequest(view, request.Url?.ToString());
		public virtual WebResourceResponse ShouldInterceptRequest(WebView view, string url) => null;
		public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
		public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
		public virtual void OnLoadResource(WebView view, string url) { }
	}

	public class SslErrorHandler : Java.Lang.Object { public void Proceed() { } public void Cancel() { } }

	public class WebChromeClient : Java.Lang.Object
	{
		public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
		public virtual void OnProgressChanged(WebView view, int newProgress) { }
		public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;
		public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
		public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
		public abstract class FileChooserParams : Java.Lang.Object { }
	}

	public class ConsoleMessage : Java.Lang.Object { public string Message() => ""; public int LineNumber() => 0; public string SourceId() => ""; }
	public class JsResult : Java.Lang.Object { public void Confirm() { } public void Cancel() { } }
	public class GeolocationPermissions : Java.Lang.Object { public interface ICallback : IJavaObject { void Invoke(string origin, bool allow, bool retain); } }

	public class WebMessage : Java.Lang.Object
	{
		public WebMessage(string data) { Data = data; }
		public WebMessage(string data, WebMessagePort[] ports) { Data = data; Ports = ports; }
		public string Data { get; }
		public WebMessagePort[] Ports { get; }
		public WebMessagePort[] GetPorts() => Ports;
	}

	/// <summary>One end of a message channel: what is posted here arrives at the other end's callback.</summary>
	public class WebMessagePort : Java.Lang.Object
	{
		WebMessagePort other;
		WebMessageCallback callback;
		readonly List<WebMessage> pending = new List<WebMessage>();
		internal static WebMessagePort[] CreatePair()
		{
			var a = new WebMessagePort();
			var b = new WebMessagePort();
			a.other = b;
			b.other = a;
			return new[] { a, b };
		}
		public bool IsClosed { get; private set; }
		public void PostMessage(WebMessage message)
		{
			if (IsClosed) throw new Java.Lang.IllegalStateException("Port is closed");
			other?.Deliver(message);
		}
		void Deliver(WebMessage message)
		{
			WebMessageCallback cb;
			lock (pending)
			{
				cb = callback;
				if (cb == null) { pending.Add(message); return; }
			}
			cb.OnMessage(this, message);
		}
		public void SetWebMessageCallback(WebMessageCallback callback) => SetWebMessageCallback(callback, null);
		/// <summary>
		/// The handler is ignored here: queued and later messages reach the callback on the posting
		/// thread, whereas Android runs it on the handler's thread or, for null, on the UI thread.
		/// </summary>
		public void SetWebMessageCallback(WebMessageCallback callback, Android.OS.Handler handler)
		{
			WebMessage[] queued;
			lock (pending) { this.callback = callback; queued = pending.ToArray(); pending.Clear(); }
			foreach (var m in queued) callback?.OnMessage(this, m);
		}
		public void Close() => IsClosed = true;

		public abstract class WebMessageCallback : Java.Lang.Object
		{
			public virtual void OnMessage(WebMessagePort port, WebMessage message) { }
		}
	}

	/// <summary>
	/// The web view. It records what the app asks of the page (URL loads, scripts, posted messages) and keeps the
	/// objects bound for the page's script; Page plays the page's side.
	/// </summary>
	public class WebView : Android.Widget.AbsoluteLayout
	{
		WebViewClient client;
		readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
		readonly List<string> scripts = new List<string>();
		readonly List<WebMessage> posted = new List<WebMessage>();
		public WebView(Context context) : base(context) { }
		public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		public string OriginalUrl => Url;
		public string Title { get; private set; }
		public int Progress { get; private set; }
		public int ContentHeight => 0;
		public float Scale => 1f;
		public bool IsDestroyed { get; private set; }
		public WebViewClient WebViewClient => client;
		public WebChromeClient WebChromeClient { get; private set; }
		/// <summary>Scripts the app ran in the page, in order.</summary>
		public IReadOnlyList<string> EvaluatedScripts => scripts;
		/// <summary>Messages the app posted to the page, in order.</summary>
		public IReadOnlyList<WebMessage> PostedMessages => posted;
		public static void SetWebContentsDebuggingEnabled(bool enabled) { }
		public void SetWebViewClient(WebViewClient client) => this.client = client;
		public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
		public void AddJavascriptInterface(Java.Lang.Object @object, string name) => interfaces[name] = @object;
		public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);
		/// <summary>The object bound under the name, as the page's script sees it.</summary>
		public Java.Lang.Object GetJavascriptInterface(string name) => interfaces.TryGetValue(name, out var o) ? o : null;
		/// <summary>The document of the last load: what the client served for the URL (the page), or the data given.</summary>
		public string Document { get; private set; }
		/// <summary>
		/// This runs synchronously on the calling thread. The client is asked for the document,
		/// then OnPageStarted and OnPageFinished run before this returns, whereas Android loads
		/// asynchronously and calls the client later.
		/// </summary>
		public void LoadUrl(string url)
		{
			Url = url;
			Progress = 0;
			// As a browser does, the main document is first asked of the client, which may serve it itself.
			var uri = Android.Net.Uri.Parse(url);
			var response = uri == null ? null : client?.ShouldInterceptRequest(this, new WebResourceRequest(uri));
			using (var reader = response?.Data == null ? null : new System.IO.StreamReader(response.Data))
				Document = reader?.ReadToEnd();
			client?.OnPageStarted(this, url, null);
			Progress = 100;
			client?.OnPageFinished(this, url);
		}
		public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => LoadUrl(url);
		/// <summary>
		/// The data and encoding are not used here. Only "data:" plus the MIME type goes through
		/// LoadUrl, so Document comes from the client, unlike Android, which shows the given data.
		/// </summary>
		public void LoadData(string data, string mimeType, string encoding) => LoadUrl("data:" + mimeType);
		/// <summary>
		/// Only the base URL is loaded here, through LoadUrl and the client. The data, MIME type,
		/// encoding and history URL are ignored, whereas Android shows the given data under that
		/// base.
		/// </summary>
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => LoadUrl(baseUrl);
		public void Reload() { if (Url != null) LoadUrl(Url); }
		public void StopLoading() { }
		public bool CanGoBack() => false;
		public void GoBack() { }
		public void ClearCache(bool includeDiskFiles) { }
		public void ClearHistory() { }
		public void ClearFormData() { }
		public void OnPause() { }
		public void OnResume() { }
		public void PauseTimers() { }
		public void ResumeTimers() { }
		public void Destroy() { IsDestroyed = true; interfaces.Clear(); }
		/// <summary>
		/// The script is only recorded, and the callback at once gets the string "null", whereas
		/// Android runs the script and later passes its JSON-encoded result.
		/// </summary>
		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			lock (scripts) scripts.Add(script);
			resultCallback?.OnReceiveValue(new Java.Lang.String("null"));
		}
		public WebMessagePort[] CreateWebMessageChannel() => WebMessagePort.CreatePair();
		/// <summary>
		/// The message is only recorded in PostedMessages. The target origin is ignored and nothing
		/// reaches a page, unlike Android, which delivers it to the main frame when the origin
		/// matches.
		/// </summary>
		public void PostWebMessage(WebMessage message, Android.Net.Uri targetOrigin)
		{
			lock (posted) posted.Add(message);
		}
		HitTestResult hitTest;
		public HitTestResult GetHitTestResult() => hitTest;
		/// <summary>What a long press hit; the host sets it.</summary>
		public void SetHitTestResult(Android.Webkit.HitTestResult type, string extra) => hitTest = new HitTestResult(type, extra);

		public class HitTestResult : Java.Lang.Object
		{
			internal HitTestResult(Android.Webkit.HitTestResult type, string extra) { Type = type; Extra = extra; }
			public Android.Webkit.HitTestResult Type { get; }
			public string Extra { get; }
		}
	}

	public class CookieManager : Java.Lang.Object
	{
		static readonly CookieManager instance = new CookieManager();
		public static CookieManager Instance => instance;
		public void SetAcceptCookie(bool accept) { }
		public void RemoveAllCookies(IValueCallback callback) { }
		public void Flush() { }
	}

	public class MimeTypeMap : Java.Lang.Object
	{
		static readonly Dictionary<string, string> types = new Dictionary<string, string>
		{
			["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["pdf"] = "application/pdf",
			["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["xml"] = "text/xml", ["json"] = "application/json",
			["zip"] = "application/zip", ["mp4"] = "video/mp4", ["3gp"] = "video/3gpp", ["mp3"] = "audio/mpeg", ["m4a"] = "audio/mp4",
			["wav"] = "audio/x-wav", ["apk"] = "application/vnd.android.package-archive", ["csv"] = "text/csv",
			["doc"] = "application/msword", ["xls"] = "application/vnd.ms-excel"
		};
		public static MimeTypeMap Singleton { get; } = new MimeTypeMap();
		/// <summary>
		/// Path.GetExtension keeps any query or fragment, so "a.pdf?x=1" gives "pdf?x=1" here,
		/// while Android strips them first.
		/// </summary>
		public static string GetFileExtensionFromUrl(string url) => System.IO.Path.GetExtension(url ?? "").TrimStart('.');
		public string GetMimeTypeFromExtension(string extension) => extension != null && types.TryGetValue(extension.ToLowerInvariant(), out var t) ? t : null;
		public string GetExtensionFromMimeType(string mimeType) { foreach (var kv in types) if (kv.Value == mimeType) return kv.Key; return null; }
		public bool HasExtension(string extension) => GetMimeTypeFromExtension(extension) != null;
	}
}

namespace Android.Widget
{
	using Android.Content;
	using Android.Views;

	public class AbsoluteLayout : ViewGroup
	{
		public AbsoluteLayout(Context context) : base(context) { }
		public AbsoluteLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Android.Net.Http
{
	public class SslError : Java.Lang.Object { public int PrimaryError => 0; public string Url => null; }
}
