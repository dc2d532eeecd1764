/*
 * Synchronizes form templates of type "Report" under the FORM_TEMPLATES key and looks them up by
 * id. Each request lists the version ids already in FormTemplateStorage. Accept hands every
 * template in the response to the storage's Update. One instance is created on first call to
 * GetInstance and shared afterwards.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync.Request.Form;
using MOT.Storage;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Managers
{
    class FormTemplateManager : ISynchronizationHandler
    {
        static FormTemplateManager _instance = null;
        private static readonly IList<string> FORM_TYPES = new string[] { "Report" };

        private FormTemplateManager() { }

        private static FormTemplateStorage Storage()
        {
            return FormTemplateStorage.Instance;
        }

        public static FormTemplateManager GetInstance()
        {

            if (_instance == null)
                _instance = new FormTemplateManager();

            return _instance;
        }

        /// <summary>
        /// The result must be an MFormTemplatesResponse, since any other type makes the cast null
        /// and the member access throws. Always returns null.
        /// </summary>
        public MSyncRequest Accept(MSyncResult value)
        {
            (value as MFormTemplatesResponse).FormTemplates.ForEach(Storage().Update);
            return null;
        }

        public MSyncRequest CreateSyncRequest()
        {
            // Version ids are converted to nullable longs to match the request's list type.
            return new MFormTemplatesRequest()
            {
                FormTypes = new List<string>(FORM_TYPES),
                FormVersionIds = Storage().GetVersonIds().Select(id => (long?)id).ToList(),
                Key = GetKey()
            };
        }

        public int Frequency()
        {
            return 1;
        }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.FormTemplates", "Form Templates");
        }

        public string GetKey()
        {
            return "FORM_TEMPLATES";
        }

        /// <summary>
        /// Throws a translated message naming the report when storage has no template with this id.
        /// reportName is used only in that message.
        /// </summary>
        public MFormTemplate GetFormTemplate(string reportName, long formTemplateId)
        {
            var f = Storage().Find(formTemplateId);
            if (f == null)
            {
                throw new Exception(MApplication.Translate("Form.Unable to match reportForm", "Unable to match the form for this report.\nMake sure the form for report {0} has 'Mot template' flag set", reportName));
            }

            return f;
        }
    }
}
