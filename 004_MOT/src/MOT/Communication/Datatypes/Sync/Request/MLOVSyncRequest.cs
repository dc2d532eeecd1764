/*
 * Sync request that adds only its own Java-style class name to MSyncRequest.
 */
namespace MOT.Communication.Datatypes.Sync.Request {
    public class MLOVSyncRequest : MSyncRequest {
        public override string getJavaEntityClassName() { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MLOVSyncRequest"; }
    }
}
