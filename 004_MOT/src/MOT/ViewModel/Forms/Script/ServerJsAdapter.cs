/*
 * Forwards form script calls to the server. call packs the form instance identity, version,
 * function name and argument into a request, then ExecuteJms runs it in the background and hands
 * the converted result to the callback given at construction, tagged with the script's handler
 * name. All instances share one static serializer configuration.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes.Form;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Forms.Script.Remote;
using MOT.ViewModel.Forms.Script.Remote.Datatypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MOT.ViewModel.Forms.Script
{
    public class ServerJsAdapter
    {
		protected readonly MFormIns FormIns;
		protected readonly long VersionId;
        private readonly AsyncServerJsCallHandler _onCallReturn;

        public static readonly JsonSerializer JsonSerializer;
        
        private static readonly JsonSerializerSettings Settings;

        /// <summary>
        /// The settings are built once per type and used both for the public JsonSerializer and for
        /// deserializing every response in ExecuteJms.
        /// </summary>
        static ServerJsAdapter()
        {
            Settings = new JsonSerializerSettings();
            Settings.TypeNameHandling = TypeNameHandling.None; //NEEDED FOR REMOTE CALL
            Settings.ContractResolver = new JmsContractResolver();

            JsonSerializer = JsonSerializer.Create(Settings);
        }

        public ServerJsAdapter(MFormIns formIns, long versionId, AsyncServerJsCallHandler onCallReturn)
        {
            FormIns = formIns;
            VersionId = versionId;
            _onCallReturn = onCallReturn;
        }
		
		public void call(string handler, string function, string arg)
        {
            ExecuteFormCallRequest req = new ExecuteFormCallRequest
            {
                FormId = FormIns.FormId,
                FormType = FormIns.FormType,
                OwnerId = FormIns.OwnerId,
                ConfigId = FormIns.ConfigId,
                VersionId = VersionId,
                Function = function,
                Argument = arg
            };

            // A response maps to a one-element array holding its Result, and a null response maps
            // to null, which the callback receives unchanged.
            ExecuteJms<ExecuteFormCallResponse>(handler, req, res => res == null ? null : new object[] { res.Result });
        }
        
        public void call(string handler, string function)
        {
            call(handler, function, null);
        }

        /// <summary>
        /// The request is converted on the calling thread. The server call, deserialization and
        /// callback all run later through PostponeExecuteBack, so call returns before any result,
        /// and exceptions raised there are not caught by this method.
        /// </summary>
        protected void ExecuteJms<T>(string handler, JmsRequestBase req, JmsResponseConverterHandler<T> converter)
        {
            MJmsRequest request = req.ToJmsRequest();
            MApplication.Instance.PostponeExecuteBack(() => //FORCES ASYNC CALL
            {
                T res = JsonConvert.DeserializeObject<T>(MonoService.Instance.ExecuteJms(request).JsonJmsResponse, Settings);
                object[] convertedRes = converter(res);
                
                _onCallReturn(handler, convertedRes);
            }, true);
        }
    }
}
