/*
 * Checks that a page call, given by page id and JavaScript method name with its arguments as JSON
 * array text, reaches the matching attributed method of the handler registered for that id and
 * returns its result (null for a void method).
 */
using System;
using EvviRel.PlatformAndroid.Controls;
using Xunit;

namespace Tests.Android
{
	public class JsBridgeTests
	{
		private sealed class PageHandler
		{
			public string Updated;

			[JsMethod("updateProperty")]
			public void UpdateProperty(string obsPath, string newValue) => Updated = obsPath + "=" + newValue;

			[JsMethod("GetLanguage")]
			public string GetLanguage() => "de";
		}

		[Fact]
		public void PageCallReachesTheNamedMethodOfItsPageHandler()
		{
			var handler = new PageHandler();
			// A fresh Guid as page id keeps this handler apart from any other handler registered
			// on the static JsBridge.
			var pageId = Guid.NewGuid().ToString();
			JsBridge.RegisterHandler(handler, pageId);
			var csJsInterop = new JsInterop();

			Assert.Null(csJsInterop.Call(pageId, "updateProperty", "[\"task.Status\",\"done\"]"));
			Assert.Equal("task.Status=done", handler.Updated);
			Assert.Equal("de", csJsInterop.Call(pageId, "GetLanguage", "[]"));
			// A one-element array matches no two-parameter method, so the call fails rather than
			// padding the missing argument.
			Assert.Throws<MissingMethodException>(() => csJsInterop.Call(pageId, "updateProperty", "[\"x\"]"));
			Assert.Throws<InvalidOperationException>(() => csJsInterop.Call(Guid.NewGuid().ToString(), "GetLanguage", "[]"));
		}
	}
}
