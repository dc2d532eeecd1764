/*
 * Binder registered under "CurrentDate" that returns the local time at the moment GetValue runs,
 * ignoring the property field.
 */
using MOT.Communication.Datatypes.Form.Template;
using MOT.Managers.Form.Factory;
using System;
using MOT.Communication.Datatypes.Form.Template;

namespace MOT.Managers.Form.PropertyField.Binder
{
    public class CurrentDateBinder: AbstractBinder
    {
        private const string NAME = "CurrentDate";

        public override string GetName()
        {
            return NAME;
        }

        public override object GetValue(FormFactoryContext ctx, MPropertyField propertyFIeld)
        {  
            return DateTime.Now;
        }
    }
}
