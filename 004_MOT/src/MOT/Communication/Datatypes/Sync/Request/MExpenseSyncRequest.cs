/*
 * Sync request for expenses. It extends MSyncRequest with an optional Begin and End time range.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request {
    public class MExpenseSyncRequest : MSyncRequest {
        /// <summary>
        /// Both bounds are nullable, and this class does not check their order.
        /// </summary>
        System.Nullable<System.DateTime> _Begin;
        System.Nullable<System.DateTime> _End;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MExpenseSyncRequest"; }

        public System.Nullable<System.DateTime> Begin {
            get { return this._Begin; }
            set { SetProperty(ref this._Begin, value); }
        }

        public System.Nullable<System.DateTime> End {
            get { return this._End; }
            set { SetProperty(ref this._End, value); }
        }

    }
}
