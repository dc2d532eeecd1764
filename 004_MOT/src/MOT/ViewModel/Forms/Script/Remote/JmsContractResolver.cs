/*
 * Contract resolver that serializes only properties marked with JmsParameterAttribute, using the
 * attribute's JavaName as the JSON key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jint.Native;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MOT.ViewModel.Forms.Script.Remote
{

    class JmsContractResolver : DefaultContractResolver
    {

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // Reads public properties and ignores memberSerialization; unmarked ones drop out, so
            // on ExecuteFormCallRequest JmsClassPath is not written while FormId appears as
            // formId.
            return type.GetProperties()
                .Select(p => new { p, attr = p.GetCustomAttribute<JmsParameterAttribute>() })
                .Where(a => a.attr != null)
                .Select(a => new JsonProperty
                {
                    PropertyName = a.attr.JavaName,
                    PropertyType = a.p.PropertyType,
                    Readable = true,
                    Writable = true,
                    ValueProvider = base.CreateMemberValueProvider(a.p)
                })
                .ToList();
        }
        
    }

}
