/*
 * Checks the Windows CefSharp bridge. The first test calls "call" on the JsInterop object in the
 * browser's JavaScript object repository, as the page would, with page id, method name and JSON
 * array arguments. The call reaches only the handler registered for that id, up to UnregisterAll.
 * The second test loads a temp file through the local.mot host after CefInitialization and expects
 * its source back, and a load error for a path with no file.
 */
using System;
using System.IO;
using CefSharp;
using Platform_Win.Controls.WebView;
using Xunit;

namespace Tests.PlatformWin
{
	public class WebViewBridgeTests
	{
		private sealed class PageHandler
		{
			public string Bound;

			[JsMethod("bindKoObservable")]
			public string BindKoObservable(string obsPath, string propPath) => Bound = obsPath + "->" + propPath;

			/// <summary>
			/// Shares its JavaScript name with the overload above; the argument count picks one:
			/// two elements reach the first, four this one, one element neither
			/// (MissingMethodException).
			/// </summary>
			[JsMethod("bindKoObservable")]
			public string BindKoObservable(string obsPath, string propPath, string bindStructure, string enabledebug) => Bound = obsPath + "->" + propPath + ":" + bindStructure;
		}

		[Fact]
		public void PageCallThroughCsJsInteropReachesItsPageHandlerUntilUnregistered()
		{
			var browser = new CChromiumWebBrowser("http://this.is.fake/test.html");
			// The calls below name the object "CsJsInterop", so they reach this registration only
			// while InteropObjectName has that value.
			browser.JavascriptObjectRepository.Register(BaseCefWebView.InteropObjectName, new JsInterop(), BindingOptions.DefaultBinder);
			var page = new PageHandler();
			var other = new PageHandler();
			var pageId = Guid.NewGuid().ToString();
			JsBridge.RegisterHandler(page, pageId);
			JsBridge.RegisterHandler(other, Guid.NewGuid().ToString());

			var repository = browser.JavascriptObjectRepository;
			Assert.Equal("task->Status", repository.Call("CsJsInterop", "call", pageId, "bindKoObservable", "[\"task\",\"Status\"]"));
			// The JSON object argument arrives as its JSON text {"a":1}, and null fills
			// enabledebug.
			Assert.Equal("task->Status:{\"a\":1}", repository.Call("CsJsInterop", "call", pageId, "bindKoObservable", "[\"task\",\"Status\",{\"a\":1},null]"));
			// Registered under another page id, this handler is never called.
			Assert.Null(other.Bound);
			Assert.Throws<MissingMethodException>(() => repository.Call("CsJsInterop", "call", pageId, "bindKoObservable", "[\"task\"]"));

			JsBridge.UnregisterAll(pageId);
			// Once unregistered, the page id fails like one that was never registered.
			Assert.Throws<InvalidOperationException>(() => repository.Call("CsJsInterop", "call", pageId, "bindKoObservable", "[\"task\",\"Status\"]"));
		}

		[Fact]
		public async System.Threading.Tasks.Task BrowserGetsLocalFilesThroughThePlatformSchemeHandler()
		{
			CefInitialization.Initialize();
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
			File.WriteAllText(file, "<p>served</p>");
			try
			{
				// The URL is the local.mot host followed directly by the file's full path, which
				// the platform scheme handler serves from disk.
				var browser = new CChromiumWebBrowser("http://local.mot" + file);
				string error = null;
				browser.LoadError += (s, e) => error = e.ErrorText;
				Assert.NotEqual(IntPtr.Zero, browser.Handle);

				Assert.Null(error);
				Assert.Equal("<p>served</p>", await browser.GetSourceAsync());

				// No file exists at this path, so LoadError must fire and set error.
				browser.Load("http://local.mot" + file + ".missing");
				Assert.NotNull(error);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
