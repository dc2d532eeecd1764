/*
 * Property accessor contract: gets or sets a named, typed property on a model object, with index
 * arguments.
 */
using System;

namespace EvviRel.AppBase.HtmlBinding
{
    public interface IPropertyInfo
    {
        Type PropertyType { get; }
        Type DeclaringType { get; }
        string Name { get; }

        object GetValue(object model, System.Object[] pars);
        void SetValue(object model, Object val, Object[] pars);
    }


}
