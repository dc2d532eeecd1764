/*
 * Wraps one IPropertyInfo together with a fixed model and argument array so that it can serve as a
 * Bind. Reading Value calls the wrapped GetValue afresh on every access, so the result is
 * recomputed each time rather than cached. The binding is read-only and silent: its change-handler
 * methods and SetValue do nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Dynamic;
using System.ComponentModel;

namespace EvviRel.AppBase.HtmlBinding
{
    public class FuncCallBind : Bind
    {
        object[] parameters;
        IPropertyInfo mi;
        /// <summary>
        /// The handler methods below keep no delegate, so subscribers to this binding are never
        /// called.
        /// </summary>
        public override void AddPropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
        {
        }

        public override void RemovePropertyChangedHandler(EventHandler<PropertyChangedEventArgs> value)
        {
        }

        public override void AddCollectionChangedHandler(EventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs> value)
        {
        }

        public override void RemoveCollectionChangedHandler(EventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs> value)
        {
        }
        public override void SetValue(string newvalue)
        {
        }
        public FuncCallBind(IPropertyInfo mi, object model, object[] parameters)
        {
            this.mi = mi;
            this.parameters = parameters;
            this.Model = model;
        }
        bool isvalidParam(ParameterInfo param)
        {
            return param.CustomAttributes.FirstOrDefault(attr => attr.AttributeType.FullName == "System.Runtime.CompilerServices.DynamicAttribute") != null;
        }
        /// <summary>
        /// Each read calls mi.GetValue with the Model and parameters stored by the constructor.
        /// </summary>
        public override Object Value
        {
            get
            {
                return mi.GetValue(Model, parameters);
            }
        }

        public override string BindName
        {
            get
            {
                return null;
            }
        }
    }
}
