/*
 * Sync result that returns form templates. It extends MSyncResult with a list of MFormTemplate
 * objects and a separate list of nullable Int64 values named FormTemplateErrors. Both lists start
 * null and are set through the inherited SetProperty.
 */
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Template;
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync.Request.Form
{

    public class MFormTemplatesResponse : MSyncResult
    {
        /// <summary>
        /// Holds only numeric ids, not messages. It is kept apart from FormTemplates, and nothing
        /// here pairs an error id with a template.
        /// </summary>
        private System.Collections.Generic.List<System.Nullable<System.Int64>> _FormTemplateErrors;
        private System.Collections.Generic.List<MOT.Communication.Datatypes.Form.Template.MFormTemplate> _FormTemplates;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.form.MFormTemplatesResponse"; }

        public System.Collections.Generic.List<System.Nullable<System.Int64>> FormTemplateErrors
        {
            get { return this._FormTemplateErrors; }
            set { SetProperty(ref this._FormTemplateErrors, value); }
        }

        public System.Collections.Generic.List<MOT.Communication.Datatypes.Form.Template.MFormTemplate> FormTemplates
        {
            get { return this._FormTemplates; }
            set { SetProperty(ref this._FormTemplates, value); }
        }

    }
}
