/*
 * Json.NET converter that writes an ExpandoObject as a JSON object with one property per member;
 * reading always yields null.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MOT.ViewModel.Forms.Script.Remote
{

    [Obsolete("this class is not usable due to iOS limitations ")]
    class DynamicConverter : JsonConverter
    {

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Any other value writes nothing.
            if (!(value is ExpandoObject ex))
            {
                return;
            }
            writer.WriteStartObject();
            foreach (KeyValuePair<string, object> item in ex)
            {
                writer.WritePropertyName(item.Key);
                // Each member value goes back through the serializer, so nested values use the
                // same settings.
                serializer.Serialize(writer, item.Value);
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ExpandoObject);
        }
    }

}
