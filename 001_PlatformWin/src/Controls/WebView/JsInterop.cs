using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Platform_Win.Controls.WebView
{
    /// <summary>
    /// The object bound into every page as "CsJsInterop". A page names itself by the page id
    /// written into it when it was served, and calls
    /// <c>CsJsInterop.call(pageId, "bindKoObservable", JSON.stringify([obsPath, propPath]))</c>;
    /// the call goes to the [JsMethod] of that page's registered handler. The Android platform's
    /// CsJsInterop takes the same call.
    /// </summary>
    public class JsInterop
    {
        /// <summary>
        /// jsonArgs is a JSON array; string items are passed as they are, null as null, and any
        /// other item as its JSON text.
        /// </summary>
        public string Call(string pageId, string methodName, string jsonArgs)
        {
            object[] args = string.IsNullOrEmpty(jsonArgs)
                ? new object[0]
                : JArray.Parse(jsonArgs).Select(ToArgument).ToArray();
            return JsBridge.Invoke(pageId, methodName, args);
        }

        private static object ToArgument(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.String:
                    return (string)token;
                default:
                    return token.ToString(Formatting.None);
            }
        }
    }
}
