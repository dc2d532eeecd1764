using System;
using System.Windows.Input;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvviRel.AppBase.WebView
{
    public partial class WebViewHandler
    {
        /// <summary>
        /// Called from the page (execute and executeImmediate): runs the command bound under
        /// obsKey with the parameters as its argument. When obsKey is null the parameters are an
        /// object naming the key ("key") and the argument ("param"). Returns the command's result
        /// as JSON, or null when nothing ran or the command returns nothing.
        /// </summary>
        public string execute(string obsKey, string jsonSerializedParams)
        {
            try
            {
                var args = string.IsNullOrEmpty(jsonSerializedParams)
                    ? null
                    : JsonConvert.DeserializeObject<JToken>(jsonSerializedParams, JSONSettings);
                var key = obsKey ?? (string)(args as JObject)?["key"];
                var parameter = obsKey == null ? (args as JObject)?["param"] : args;
                var argument = parameter?.ToObject<object>();

                var hnd = key == null ? null : BindingManager.Instance.FindHandler<ObservableBindingHandler>(this, key);
                var target = hnd?.Bind?.Value;
                switch (target)
                {
                    case ICommand command:
                        if (command.CanExecute(argument))
                            command.Execute(argument);
                        return null;
                    case Delegate function:
                        var result = function.DynamicInvoke(function.Method.GetParameters().Length == 0 ? new object[0] : new[] { argument });
                        return result == null ? null : JsonConvert.SerializeObject(result, JSONSettings);
                    default:
                        Logger.info("execute: no command bound under " + (key ?? "null"));
                        return null;
                }
            }
            catch (Exception ex)
            {
                Logger.error("execute " + (obsKey ?? "") + " " + jsonSerializedParams + " failed");
                Logger.error(ex);
                return null;
            }
        }
    }
}
