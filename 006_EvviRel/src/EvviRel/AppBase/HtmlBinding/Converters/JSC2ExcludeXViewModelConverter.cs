/*
 * A Json.NET converter that writes any non-null object as a JSON object of its public properties.
 * It skips properties marked JsonIgnore and those declared by XViewModel. Because CanConvert
 * accepts every type, it applies wherever it is registered. Reading JSON back is not supported.
 */
namespace EvviRel.AppBase.HtmlBinding.Converters
{
    using System;
    using System.Reflection;
    using Newtonsoft.Json;
    using Utils;
    using X;
    using System.Linq;

    public class JSC2ExcludeXViewModelConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, 
            object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            
            var properties = value.GetType().GetProperties().Where(
                a => !Attribute.IsDefined(a, typeof(JsonIgnoreAttribute))).Where(a => a.DeclaringType != typeof(XViewModel));

            writer.WriteStartObject();
            foreach (var p in properties)
            {
                writer.WritePropertyName(p.Name);
                // Each value goes back through the same serializer, so nested objects use its
                // settings and converters.
                serializer.Serialize(writer, p.GetValue(value, null));
            }
            writer.WriteEndObject();
        }
    }
}
