/*
 * Sync request that extends MSyncRequest with an application version string, which starts null and
 * is stored through SetProperty.
 */
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request {
    public class MNlsSyncRequest : MSyncRequest {
        private string _AppVersion;

        public override System.String getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MNlsSyncRequest"; }

        public System.String AppVersion {
            get { return this._AppVersion; }
            set { SetProperty(ref this._AppVersion, value); }
        }

    }
}
