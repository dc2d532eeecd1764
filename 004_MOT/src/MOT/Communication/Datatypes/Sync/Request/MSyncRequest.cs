/*
 * Base sync request bean. It holds a key, the date and numeric id of the last sync, and a list of
 * per-item request objects. The other sync request types derive from it and override
 * getJavaEntityClassName.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync.Request {

    public class MSyncRequest : BindableBase, IBean {
        string _Key;
        DateTime? _LastSyncDate;
        System.Int32 _LastSyncId;
        /// <summary>
        /// Typed as MSyncRequestObject, so it can also hold derived objects such as delivery, task
        /// or calendar item request objects. It starts null.
        /// </summary>
        List<MSyncRequestObject> _SyncList;

        public virtual System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MSyncRequest"; }

        public string Key {
            get { return this._Key; }
            set { SetProperty(ref this._Key, value); }
        }

        public DateTime? LastSyncDate {
            get { return this._LastSyncDate; }
            set { SetProperty(ref this._LastSyncDate, value); }
        }

        public System.Int32 LastSyncId {
            get { return this._LastSyncId; }
            set { SetProperty(ref this._LastSyncId, value); }
        }

        public List<MSyncRequestObject> SyncList {
            get { return this._SyncList; }
            set { SetProperty(ref this._SyncList, value); }
        }

    }
}
