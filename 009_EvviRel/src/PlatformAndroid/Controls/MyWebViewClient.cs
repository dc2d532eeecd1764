using System;
using System.IO;
using Android.Webkit;
using EvviRel.AppBase.ServiceManager;
using EvviRel.AppBase.WebView;

namespace EvviRel.PlatformAndroid.Controls
{
	/// <summary>
	/// Serves the pages of the fixed host (http://this.is.fake/...) from the web view cache, in the
	/// language of the page's view model and with the page id filled in, as the Windows resource
	/// handler does; a page the cache does not hold gets PageNotLoaded.html.
	/// </summary>
	public class MyWebViewClient : BaseWebViewClient
	{
		private readonly WebViewHandler handler;

		public MyWebViewClient(WebViewHandler handler, IServiceContainer serviceContainer, Action onPageStarted)
			: base(serviceContainer, onPageStarted)
		{
			this.handler = handler;
		}

		public override WebResourceResponse ShouldInterceptRequest(Android.Webkit.WebView view, IWebResourceRequest request)
		{
			var url = request.Url;
			if (url == null || url.Host != "this.is.fake")
				return base.ShouldInterceptRequest(view, request);

			var language = handler?.ViewModel?.Language;
			var bytes = WebViewCacheManager.Instance.Get(url.Path, false, handler?.PageId, language)
			            ?? WebViewCacheManager.Instance.Get("/PageNotLoaded.html", false, handler?.PageId, null);
			if (bytes == null)
				return null;
			var mime = MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(url.Path)) ?? "text/html";
			return new WebResourceResponse(mime, "UTF-8", new MemoryStream(bytes));
		}
	}
}
