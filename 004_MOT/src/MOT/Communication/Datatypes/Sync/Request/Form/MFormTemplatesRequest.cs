/*
 * Sync request for form templates. It extends MSyncRequest with three filter lists: template ids,
 * form type names and form version ids. Each setter passes its list to the inherited SetProperty.
 * The request still carries the base key, last-sync markers and sync list.
 */
using MOT.Communication.Datatypes.Form;
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync.Request.Form
{

    public class MFormTemplatesRequest : MSyncRequest
    {
        /// <summary>
        /// The three lists are independent and all start null. The ids are nullable Int64, so a
        /// list may hold null entries. Nothing here requires any list to be set.
        /// </summary>
        private System.Collections.Generic.List<System.Nullable<System.Int64>> _FormTemplateIds;
        private System.Collections.Generic.List<string> _FormTypes;
        private System.Collections.Generic.List<System.Nullable<System.Int64>> _FormVersionIds;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.form.MFormTemplatesRequest"; }

        public System.Collections.Generic.List<System.Nullable<System.Int64>> FormTemplateIds
        {
            get { return this._FormTemplateIds; }
            set { SetProperty(ref this._FormTemplateIds, value); }
        }

        public System.Collections.Generic.List<string> FormTypes
        {
            get { return this._FormTypes; }
            set { SetProperty(ref this._FormTypes, value); }
        }

        public System.Collections.Generic.List<System.Nullable<System.Int64>> FormVersionIds
        {
            get { return this._FormVersionIds; }
            set { SetProperty(ref this._FormVersionIds, value); }
        }

    }
}
