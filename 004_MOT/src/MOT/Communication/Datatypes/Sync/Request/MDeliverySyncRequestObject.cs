/*
 * Sync request object for a delivery. It extends MSyncRequestObject with one flag, StartedOnMOT,
 * which defaults to false.
 */
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request {

    public class MDeliverySyncRequestObject : MSyncRequestObject {
        bool _StartedOnMOT;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MDeliverySyncRequestObject"; }

        public bool StartedOnMOT {
            get { return this._StartedOnMOT; }
            set { SetProperty(ref this._StartedOnMOT, value); }
        }
        
    }
}
