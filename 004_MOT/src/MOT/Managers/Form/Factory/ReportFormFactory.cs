/*
 * Report-specific factory: GetForm gathers the binders a subclass supplies through
 * CreateCustomBinders, none by default, runs the shared context build and returns the filled form,
 * whose FormInstance is a report instance built from the entity map.
 */
using System.Collections.Generic;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Managers.Form.PropertyField.Binder;
using MOT.Model;
using MOT.Communication.Datatypes.Form;

namespace MOT.Managers.Form.Factory
{
    public class ReportFormFactory : FormFactory
    {
        public MForm GetForm(
           string reportName,
           long formTemplateId,
           IEntity entity,
           long? etrtId = null)
        {
            var binderList = new List<AbstractBinder>(CreateCustomBinders() ?? []);

            var ctx = GetFormFactoryContext(reportName, formTemplateId, binderList, entity, etrtId);
            return ctx.form;
        }

        public override MFormIns? GetMFormIns(MForm form)
        {
            // Both map entries must be present: EntityTemplReportTempl is written only when an
            // etrtId was passed, and the long ids are narrowed to int.
            return new MFormIns
            {
                FormType = "Report",
                OwnerId = (int)form.FormContext.EntityMap["Entity"]!,
                ConfigId = (int)form.FormContext.EntityMap["EntityTemplReportTempl"]!
            };
        }

        protected virtual IEnumerable<AbstractBinder>? CreateCustomBinders()
        {
            return null;
        }
    }
}
