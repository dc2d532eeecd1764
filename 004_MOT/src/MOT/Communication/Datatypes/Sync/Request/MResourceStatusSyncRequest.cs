/*
 * Sync request that extends MSyncRequest with one 64-bit Hash value.
 */
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Sync.Request {

    public class MResourceStatusSyncRequest : MSyncRequest {
        /// <summary>
        /// Defaults to 0 until a value is set.
        /// </summary>
        private long _Hash;

        public override string getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MResourceStatusSyncRequest"; }

        public long Hash {
            get { return this._Hash; }
            set { SetProperty(ref this._Hash, value); }
        }

    }
}
