/*
 * Builds a ready-to-show form from a stored template. GetFactory picks a subclass by form type,
 * which asks GetFormFactoryContext for a clone of the template form with a fresh context.
 * FormFactoryContext registers the binders by name and writes the entity ids into the context's
 * entity map. ComputeValues then fills field defaults, pulling preloaded values through the
 * matching binder, and when an entity is given, the subclass's GetMFormIns may attach a form
 * instance built from that map.
 */
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Ctx;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Managers.Form.PropertyField.Binder;
using MOT.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Communication.Datatypes.Form;

namespace MOT.Managers.Form.Factory
{
    public abstract class FormFactory
    {
        private static FormTemplateManager FM()
        {
            return FormTemplateManager.GetInstance();
        }

        /// <summary>
        /// Only "Report" is recognised; any other type, null included, throws.
        /// </summary>
        public static FormFactory GetFactory(string formType)
        {
            if (formType == "Report")
            {
                return new ReportFormFactory();
            }

            throw new System.Exception("form type not handled " + formType);
        }

        protected FormFactoryContext GetFormFactoryContext(string reportName, long formTemplateId, List<AbstractBinder> binderList, IEntity? entity = null, long? etrtId = null)
        {
            var template = FM().GetFormTemplate(reportName, formTemplateId); ;
            // Edits go to a clone of the template form; the clone's MonoFormTemplate is cleared,
            // so GetPropertyFieldValue reads property fields from ctx.template.Form instead.
            var form = Cloner.Clone(template.Form);
            form.IsFromTemplate = true;

            form.MonoFormTemplate = null;
            form.FormContext = new MFormContext();
            form.FormContext.EntityMap = new Dictionary<string, System.Nullable<long>>();
            form.FormContext.EntityHidMap = new Dictionary<string, string>();
            form.FormContext.BaseContext = new MFormBaseContext();

            // The context must be built before GetMFormIns runs, because its constructor writes
            // the Entity and EntityTemplReportTempl ids into the EntityMap that the report
            // instance reads.
            var ctx = new FormFactoryContext(template, form, binderList, entity, etrtId);

            ComputeValues(ctx, ctx.form);

            if (entity != null)
            {
                form.FormInstance = GetMFormIns(form);
            }

            return ctx;
        }

        public virtual MFormIns? GetMFormIns(MForm form)
        {
            return null;
        }

        protected void ComputeValues(FormFactoryContext ctx, MForm form)
        {
            foreach (var screen in form.Screens)
            {
                foreach (var field in screen.Fields)
                {
                    // A preload field is asked for only when no default is set; otherwise a
                    // non-null DefaultValue2 replaces DefaultValue, even one already set.
                    if (field.DefaultValue == null && field.PreloadFieldId != null)
                    {
                        field.DefaultValue = GetPropertyFieldValue(ctx, field.PreloadFieldId.Value);
                    }
                    else if (field.DefaultValue2 != null)
                    {
                        field.DefaultValue = field.DefaultValue2;
                    }

                    // An empty string counts as no value: e.g. a binder returning "" clears
                    // DefaultValue, DataValue, SubmitValue and DefaultValue2 together.
                    if (field.DefaultValue is string && string.IsNullOrEmpty((string)field.DefaultValue))
                    {
                        field.DefaultValue = null;
                        field.DataValue = null;
                        field.SubmitValue = null;
                        field.DefaultValue2 = null;
                    }
                }
            }
        }
        
        private Object? GetPropertyFieldValue(FormFactoryContext ctx, long propertyFieldId)
        {
            // Property fields come from the original template, since the form clone no longer
            // carries MonoFormTemplate; an unknown id yields null.
            var propertyField = ctx.template.Form.MonoFormTemplate.PropertyFields.Find(f => f.Id == propertyFieldId); ;

            if (propertyField == null)
            {
                return null;
            }

            AbstractBinder binder = null;

            // Binders are looked up by the name stored on the property field; a name with no
            // registered binder logs a warning and leaves the field without a default.
            if (!ctx.binders.TryGetValue(propertyField.Binder, out binder))
            {
                Logger.warn($"{this}.GetPropertyFieldValue: BINDER '{propertyField?.Binder}' NOT FOUND!!");
                return null;
            }

            if (binder == null)
            {
                return null;
            }

            return binder.GetValue(ctx, propertyField);
        }
    }
    
    public class FormFactoryContext
    {
        public readonly MFormTemplate template;
        public readonly MForm form;
        public readonly IEntity? entity;
        public readonly ReadOnlyDictionary<string, AbstractBinder> binders;

        public FormFactoryContext(
           MFormTemplate template,
           MForm form,
           List<AbstractBinder> binderList,
           IEntity? entity = null,
           long? etrtId = null
        )
        {
            this.template = template;
            this.form = form;
            this.entity = entity;

            // Keys are each binder's GetName; ToDictionary throws if two binders share a name.
            this.binders = new ReadOnlyDictionary<string, AbstractBinder>(
                binderList.ToDictionary(b => b.GetName()));

            if (entity != null)
            {
                form.FormContext.EntityMap["Entity"] = entity.Id;
            }
            
            if (etrtId != null)
            {
                form.FormContext.EntityMap["EntityTemplReportTempl"] = etrtId;            
            }
        }
    }
}
