/*
 * Deserializes interop requests arriving from JavaScript and serializes replies with
 * Newtonsoft.Json. DeserializeInteropRequest enables type-name handling, plugs in a binder that
 * accepts only the JsCallback type name, and adds a contract resolver that builds any IJsCallback
 * through a creator holding the postCoreMessage delegate. Each resulting JsCallback is then
 * stamped with the request id. Invoking it later wraps its arguments in a "cb" CoreMessage and
 * posts that JSON back through the same delegate.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using System.Reflection;

namespace EvviRel.AppBase.InteropManager;

/// <summary>
/// 提供针对宿主与Core端互操作平台的序列化与反序列化服务的静态类
/// </summary>
public static class InteropSerializer
{
    private class CbContractResolver : DefaultContractResolver
    {
        private readonly Action<string> doCoreAction;

        public CbContractResolver(Action<string> a)
        {
            this.doCoreAction = a;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var c = base.CreateObjectContract(objectType);

            if (typeof(IJsCallback).IsAssignableFrom(objectType))
            {
                // Replacing the default creator lets each deserialized callback capture the
                // delegate, which the JSON itself cannot supply.
                c.DefaultCreator = ins;
            }
            return c;

            object ins()
            {
                return new JsCallback(doCoreAction);
            }
        }
    }


    private class DefaultCbBinder : DefaultSerializationBinder
    {
        const string cb = "<cb>";

        /// <summary>
        /// Any type name other than JsCallback throws, so a $type entry in a message can never name
        /// another type; the first parameter, the assembly name, is ignored.
        /// </summary>
        public override Type BindToType(string a, string b)
        {
            if (b != typeof(JsCallback).Name)
                throw new JsonSerializationException($"Type '{b}' is not supported in interop messages.");
            return typeof(JsCallback);
        }
    }

    private sealed class JsCallback : IJsCallback
    {
        const string tag = "<callback>";

        private readonly Action<string> doCoreAction;

        public JsCallback(Action<string> doCoreAction)
        {
            this.doCoreAction = doCoreAction;
        }

        public int MessageId { get; set; }

        public int CbId { get; set; }

        public void Invoke(params object[] args)
        {
            var callObject = new CallbackArgs()
            {
                MessageId = MessageId,
                CbId = CbId,
                Args = args
            };

            var json = JsonConvert.SerializeObject(new CoreMessage()
            {
                CommandType = "cb",
                Command = callObject
            });

            doCoreAction(json);
        }

        private class CallbackArgs
        {
            [JsonProperty("msgId")]
            public int MessageId { get; set; }

            [JsonProperty("cbId")]
            public int CbId { get; set; }

            [JsonProperty("args")]
            public object[] Args { get; set; }
        }
    }

    public static InteropRequest DeserializeInteropRequest(string message, Action<string> postCoreMessage)
    {
        var serializationSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,

            SerializationBinder = new DefaultCbBinder(),
            ContractResolver = new CbContractResolver(postCoreMessage)
        };

        var request = JsonConvert.DeserializeObject<InteropRequest>(message ?? string.Empty, serializationSettings);

        // The JSON gives a callback only its own CbId. Copying the request Id in lets Invoke
        // report which message the callback answers.
        request.Arguments.OfType<JsCallback>().ToList().ForEach(a =>
        {
            a.MessageId = request.Id;
        });

        return request;
    }

    public static string SerializeToSend<T>(T response)
    {
        var json = JsonConvert.SerializeObject(response);

        return json;
    }
}
