/*
 * Base for binders that supply a property field's preload value; GetName is the key
 * FormFactoryContext registers it under, and GetValue computes the value.
 */
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Managers.Form.Factory;
using System;
using MOT.Communication.Datatypes.Form.Template;

namespace MOT.Managers.Form.PropertyField.Binder
{
    public abstract class AbstractBinder
    {
        public abstract string GetName();

        public abstract Object GetValue(FormFactoryContext ctx, MPropertyField propertyField);

        protected void LogDefaultCaseMapping(FormFactoryContext ctx, MPropertyField propertyField)
        {
            // Subclasses call this for properties they have no mapping for; the form name is read
            // null-safely.
            Logger.error("=======================================================");
            Logger.error($"{this}.GetValue: MISSING MAPPING FOR {propertyField.Property} - FormName: '{ctx?.form?.FormName}'");
            Logger.error("=======================================================");
        }
    }
}
