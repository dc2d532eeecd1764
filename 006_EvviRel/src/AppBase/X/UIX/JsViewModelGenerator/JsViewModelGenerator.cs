/*
 * Builds JavaScript text by reflection over a view model type. It emits one function for each
 * public method marked JsCallableFunctionBind, followed by a methodUpdateFromViewModel function.
 * That function feeds values from a dictionary into the PropertyBind and
 * ObservableCollectionPropertyBind properties. The text ends with a closing brace and semicolon
 * but opens none.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using AppBase.Utils;
using AppBase.X.UIX.BindAttributes;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;

namespace AppBase.X.UIX.JsViewModelGenerator
{
    public class JsViewModelGenerator
    {

        public static string Generate<T>() where T : XViewModel
        {

            StringBuilder b = new StringBuilder();
            Type t = typeof(T);

            var mis = t.GetMethods().Where(a => a.GetCustomAttributesCommon(typeof(JsCallableFunctionBind), true).Cast<JsCallableFunctionBind>().Count() > 0).ToArray();
            var pis = t.GetProperties().Where(a => a.GetCustomAttributesCommon(typeof(PropertyBind), true).Cast<PropertyBind>().Count() > 0).ToArray();
            var ocs = t.GetProperties().Where(a => a.GetCustomAttributesCommon(typeof(ObservableCollectionPropertyBind), true).Cast<ObservableCollectionPropertyBind>().Count() > 0).ToArray();


            for (int i = 0; i < mis.Length; i++)
            {
                var mi = mis[i];
                // Never null here, because the filter above kept only methods that carry the
                // attribute.
                var fb = mi.GetCustomAttributesCommon(typeof(JsCallableFunctionBind), true).Cast<JsCallableFunctionBind>().FirstOrDefault();
                // The JS key falls back to the C# name when no name is mapped, while the invoke
                // call always uses the C# name: a method DoIt mapped to "doIt" yields "doIt" :
                // function() { return this._InvokeParams("DoIt", arguments); }.
                string name = string.IsNullOrEmpty(fb.JsPropertyName) ? mi.Name : fb.JsPropertyName;
                // A null JsCallParams gives an empty parameter list; every call argument still
                // passes through the arguments object.
                string callParams = fb.JsCallParams ?? "";
                StringBuilder sb = b;
                sb.Append($"	\"{name}\" : function({callParams}) {{\n");
                sb.Append($"		return this._InvokeParams(\"{mi.Name}\", arguments);\n");
                sb.Append($"	}},\n");
            }
            b.Append($"	'methodUpdateFromViewModel' : function(dict) {{\n");
            // The flag is set before any of the setter calls below run.
            b.Append($"		this._NoViewModelBroadcast = true;\n");
            foreach (var pi in pis)
            {
                var fb = pi.GetCustomAttributesCommon(typeof(PropertyBind), true).Cast<PropertyBind>().FirstOrDefault();
                string name = string.IsNullOrEmpty(fb.JsPropertyName) ? pi.Name : fb.JsPropertyName;

                StringBuilder sb = b;
                // The JS member is named after the C# property, while the value is read by the
                // mapped key, e.g. Title mapped to "title" gives this["Title"](dict["title"]).
                sb.Append($"		this[\"{pi.Name}\"](dict[\"{name}\"]);\n");
            }

            foreach (var pi in ocs)
            {
                var fb = pi.GetCustomAttributesCommon(typeof(ObservableCollectionPropertyBind), true).Cast<ObservableCollectionPropertyBind>().FirstOrDefault();
                string name = string.IsNullOrEmpty(fb.JsPropertyName) ? pi.Name : fb.JsPropertyName;

                StringBuilder sb = b;
                // Collections go through a setter named with the setObservableCollection_ prefix
                // rather than through the property's own member.
                sb.Append($"		this[\"setObservableCollection_{pi.Name}\"](dict[\"{name}\"]);\n");
            }
            b.Append($"	}},\n");

            b.Append($"}};\n");


            return b.ToString();

        }
    }
}
