/*
 * Marks a property as an observable collection for the generated JavaScript view model;
 * JsPropertyName, when set, is the dictionary key used for its value instead of the C# property
 * name.
 */
using System;
using AppBase.X;

namespace AppBase.X.UIX.BindAttributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ObservableCollectionPropertyBind : Attribute
    {

        private string mapTo;

        public ObservableCollectionPropertyBind()
        {
        }

        public ObservableCollectionPropertyBind(string mapTo)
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
