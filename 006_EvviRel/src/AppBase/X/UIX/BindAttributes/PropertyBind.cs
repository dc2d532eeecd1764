/*
 * Marks a property whose value the generated JavaScript view model copies in on update;
 * JsPropertyName, when set, names the dictionary key to read instead of the property name.
 */
using System;
using AppBase.X;

namespace AppBase.X.UIX.BindAttributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class PropertyBind : Attribute
    {

        private string mapTo;

        public PropertyBind()
        {

        }

        public PropertyBind(string mapTo)
        {
            this.JsPropertyName = mapTo;
        }

        public string JsPropertyName {
            get
            {
                return this.mapTo;
            }
            set
            {
                this.mapTo = value;
            }
        }
    }
}
