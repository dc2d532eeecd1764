/*
 * Sync request for deliveries. It adds nothing to MSyncRequest except its own class name.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Sync.Request {
	public class MDeliverySyncRequest : MSyncRequest {

		public override System.String getJavaEntityClassName () { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.request.MDeliverySyncRequest"; } 
	}
}
