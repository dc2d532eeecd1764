/*
 * Base for server requests: ToJmsRequest packs the message class path and the request's own
 * properties, as JSON, into an MJmsRequest.
 */
using MOT.Communication.Datatypes.Form;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MOT.ViewModel.Forms.Script.Remote
{

    public abstract class JmsRequestBase
    {

        public abstract string JmsClassPath { get; }

        public MJmsRequest ToJmsRequest()
        {
            return new MJmsRequest
            {
                JmsMessageClassPath = JmsClassPath,
                JsonJmsParameters = ToJsonJmsParameters()
            };
        }

        private string ToJsonJmsParameters()
        {
            // Uses the shared ServerJsAdapter serializer; Formatting.None writes compact one-line
            // JSON.
            return JObject.FromObject(this, ServerJsAdapter.JsonSerializer).ToString(Formatting.None);
        }

    }

}
