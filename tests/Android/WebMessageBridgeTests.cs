/*
 * Drives a plugin call over an Android web message channel. The test posts a JSON request with id,
 * service name, method name and arguments on the page's port. The handler on the other port
 * resolves the plugin from the container given to InteropManager. It then answers on the same
 * channel with the request's id and a result object carrying a status and, on success, the value.
 * An unknown service name still gets an answer under its own id, only with a Failed status.
 */
using System.Threading.Tasks;
using Android.Webkit;
using EvviRel.AppBase.InteropManager;
using EvviRel.AppBase.PluginManager;
using EvviRel.AppBase.ServiceManager;
using EvviRel.PlatformAndroid.Controls.WebView;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Android
{
	public class WebMessageBridgeTests
	{
		[Plugin("calc")]
		public class CalcPlugin : IPlugin
		{
			public bool Mutex => false;
			public bool ArePermissionsRequired(params int[] permissionDescriptors) => false;
			public bool RequestPermissions(params int[] permissionDescriptors) => true;
			public int Add(int a, int b) => a + b;
		}

		/// <summary>
		/// Completes its task with the first message's data; TrySetResult drops any later message,
		/// which is why each request below gets a new PageSide.
		/// </summary>
		private sealed class PageSide : WebMessagePort.WebMessageCallback
		{
			public readonly TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();
			public override void OnMessage(WebMessagePort port, WebMessage message) => Answer.TrySetResult(message.Data);
		}

		private static JObject Call(WebMessagePort page, PageSide answers, string request)
		{
			page.PostMessage(new WebMessage(request));
			// The ten-second limit turns a request that is never answered into a failed assertion
			// instead of a hung test.
			Assert.True(answers.Answer.Task.Wait(10000));
			return JObject.Parse(answers.Answer.Task.Result);
		}

		[Fact]
		public void PageRequestOnThePortIsAnsweredWithThePluginsResult()
		{
			// The container as the application builds it, with one plugin registered under its name.
			InteropManager.Initialize(ServiceContainer2.Configure(r => r.Register<IPlugin, CalcPlugin>("calc")));

			// The page holds port 0 of the channel, the platform's handler listens on port 1.
			var ports = new global::Android.Webkit.WebView(new global::Android.App.Application()).CreateWebMessageChannel();
			ports[1].SetWebMessageCallback(new WebMessageCallbackHandler(_ => { }));

			var answers = new PageSide();
			ports[0].SetWebMessageCallback(answers);
			// Add(2, 3) yields 5, and the answer must echo id 7 so the page can match it to its
			// request.
			var ok = Call(ports[0], answers, "{\"id\":7,\"serviceName\":\"calc\",\"methodName\":\"Add\",\"arguments\":[2,3]}");
			Assert.Equal(7, (int)ok["id"]);
			Assert.Equal(Status.Success, (string)ok["result"]["status"]);
			Assert.Equal(5, (int)ok["result"]["value"]);

			answers = new PageSide();
			ports[0].SetWebMessageCallback(answers);
			// No plugin is registered under "nothing", so resolution fails, yet the reply still
			// carries id 8.
			var failed = Call(ports[0], answers, "{\"id\":8,\"serviceName\":\"nothing\",\"methodName\":\"Add\",\"arguments\":[]}");
			Assert.Equal(8, (int)failed["id"]);
			Assert.Equal(Status.Failed, (string)failed["result"]["status"]);
		}
	}
}
