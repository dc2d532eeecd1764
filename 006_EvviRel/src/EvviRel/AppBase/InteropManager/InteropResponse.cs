/*
 * Serializable reply that pairs a request id with a result, built through factories that either
 * attach a value on success or a reason on failure.
 */
using Newtonsoft.Json;

namespace EvviRel.AppBase.InteropManager
{
    public struct InteropResponse
    {
        int id;
        InteropResult result;

        /// <summary>
        /// These attributes fix the JSON keys as "id" and "result".
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { readonly get => this.id; set => this.id = value; }

        [JsonProperty(PropertyName = "result")]
        public InteropResult Result { readonly get => this.result; set => this.result = value; }

        public static InteropResponse Success(int id, object value)
        {
            return new InteropResponse { Id = id, Result = new InteropResult { Status = Status.Success, Value = value } };
        }

        /// <summary>
        /// The id is echoed back, and no value is set.
        /// </summary>
        public static InteropResponse Failed(int id, string reason)
        {
            return new InteropResponse { Id = id, Result = new InteropResult { Status = Status.Failed, Reason = reason } };
        }
    }
}
