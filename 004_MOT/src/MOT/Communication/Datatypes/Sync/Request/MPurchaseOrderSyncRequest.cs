/*
 * Sync request for purchase orders. It extends MSyncRequest with a list of status codes.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync.Request {

    public class MPurchaseOrderSyncRequest : MSyncRequest {
        /// <summary>
        /// A list of nullable ints, so entries may be null. The list starts null.
        /// </summary>
        List<System.Nullable<System.Int32>> _Status;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MPurchaseOrderSyncRequest"; }

        public List<System.Nullable<System.Int32>> Status {
            get { return this._Status; }
            set { SetProperty(ref this._Status, value); }
        }

    }
}
