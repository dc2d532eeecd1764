/*
 * Holds one division record as a bindable bean: a numeric id, an external id, a name, a short
 * name, accounting info and an optional validity window. Each setter hands the new value to the
 * inherited SetProperty. getJavaEntityClassName returns a fixed Java-style qualified class name
 * for the type.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resource {

    public class MDivision : BindableBase, IBean {
        private string _AccountingInfo;
        private string _ExternalId;
        private int _Id;
        private string _Name;
        private string _ShortName;
        /// <summary>
        /// Both validity bounds are nullable, so a division can carry either bound, both or
        /// neither. Nothing here checks that the start comes before the end.
        /// </summary>
        private DateTime? _ValidityEndDt;
        private DateTime? _ValidityStartDt;

        public virtual System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MDivision"; }

        public string AccountingInfo {
            get { return this._AccountingInfo; }
            set { SetProperty(ref this._AccountingInfo, value); }
        }

        public string ExternalId
        {
            get { return this._ExternalId; }
            set { SetProperty(ref this._ExternalId, value); }
        }

        public int Id {
            get { return this._Id; }
            set { SetProperty(ref this._Id, value); }
        }

        public string Name {
            get { return this._Name; }
            set { SetProperty(ref this._Name, value); }
        }

        public string ShortName
        {
            get { return this._ShortName; }
            set { SetProperty(ref this._ShortName, value); }
        }

        public DateTime? ValidityEndDt
        {
            get { return this._ValidityEndDt; }
            set { SetProperty(ref this._ValidityEndDt, value); }
        }

        public DateTime? ValidityStartDt
        {
            get { return this._ValidityStartDt; }
            set { SetProperty(ref this._ValidityStartDt, value); }
        }

    }
}
