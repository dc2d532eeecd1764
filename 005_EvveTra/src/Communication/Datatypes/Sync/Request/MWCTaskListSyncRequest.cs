/*
 * Extends the task-list sync request with one extra flag, ForceSapSync, serialized under the same
 * element name and set through the inherited SetProperty.
 */
using MOT.Communication.Datatypes.Sync.Request;
using System;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Sync.Request
{
    public class MWCTaskListSyncRequest : MTaskListSyncRequest
    {
        /// <summary>
        /// Defaults to false, so a request that never sets it or omits the element does not ask for
        /// the forced resync.
        /// </summary>
        private Boolean _ForceSapSync;
        /// <summary>
        /// If true, all Sections that are configured in SAP will be synchronizes again.
        ///</summary>
        [XmlElement(ElementName = "ForceSapSync")]
        public Boolean ForceSapSync
        {
            get { return _ForceSapSync; }
            set { SetProperty(ref _ForceSapSync, value); }
        }
        #region abstract Java Entity - Class Name
        public override String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.sync.request.MWCTaskListSyncRequest";
        }
        #endregion
    }
}
