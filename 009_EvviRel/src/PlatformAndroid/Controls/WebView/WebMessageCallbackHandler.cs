/*
 * Receives JSON requests from a WebView message port and runs each through InteropManager on a
 * background task. It posts a JSON response back on the same port, tagged with the request's Id so
 * replies can be matched to requests. Plugin invocation errors and any other exception from
 * handling become failure responses.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Webkit;
using EvviRel.AppBase.InteropManager;
using Exception = System.Exception;

namespace EvviRel.PlatformAndroid.Controls.WebView
{
    public class WebMessageCallbackHandler : WebMessagePort.WebMessageCallback
    {
        readonly Action<string> postCoreMessage;

        public WebMessageCallbackHandler(Action<string> postCoreMessage)
        {
            this.postCoreMessage = postCoreMessage;
        }

        public override void OnMessage(WebMessagePort port, WebMessage message)
        {
            // Task.Run lets the callback return at once; because each message runs on its own
            // task, replies may come back in any order.
            Task.Run(() => HandleWebView2Message(port, message.Data));
        }

        void HandleWebView2Message(WebMessagePort replyPort, string json)
        {
            // Deserialization runs outside the try, so a malformed message throws inside the task
            // and gets no reply.
            var request = InteropSerializer.DeserializeInteropRequest(json, postCoreMessage);
            try
            {
                var res = InteropManager.HandleInteropRequest(request);
                SendResult(replyPort, request.Id, res);
            }
            catch (AppBase.PluginManager.Invoker.PluginInvokerException e)
            {
                // Lists argument type names, so a call with a string and an int reads "with
                // arguments String,Int32, cause: ..." before the invoker's message.
                SendFailed(replyPort, request.Id, $"Cannot invoke plugin method {request.ServiceName}.{request.MethodName} with arguments {string.Join(",", request.Arguments.Select(a=>a.GetType().Name))}, cause: {e.Message}");
            }
            catch (Exception e)
            {
                SendFailed(replyPort, request.Id, $"Unexpected error occured: {e}");
            }
        }

        static void SendFailed(WebMessagePort port, int id, string cause)
        {
            var response = InteropResponse.Failed(id, cause);
            Send(port, response);
        }

        static void SendResult(WebMessagePort port, int id, object result)
        {
            var response = InteropResponse.Success(id, result);
            Send(port, response);
        }

        static void Send(WebMessagePort port, InteropResponse response)
        {
            var m = new WebMessage(InteropSerializer.SerializeToSend(response));
            port.PostMessage(m);
        }
    }
}
