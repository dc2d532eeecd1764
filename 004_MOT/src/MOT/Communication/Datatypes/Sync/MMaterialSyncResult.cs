/*
 * Extends MSyncResult for material data, adding a SyncFile string and a SyncValues list of
 * MBinaryMaterialMaster entries, both of which start null. Nothing here ties the two together, so
 * a result may carry either, both or neither.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync
{
    public class MMaterialSyncResult : MSyncResult
    {
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MMaterialSyncResult";
        }

        public string SyncFile
        {
            get
            {
                return _SyncFile;
            }
            set
            {
                SetProperty(ref _SyncFile, value, "SyncFile");
            }
        }
        /// <summary>
        /// The list is stored by reference through SetProperty, and items added to it later do not
        /// pass through this setter.
        /// </summary>
        public List<MBinaryMaterialMaster> SyncValues
        {
            get
            {
                return _SyncValues;
            }
            set
            {
                SetProperty(ref _SyncValues, value, "SyncValues");
            }
        }

        #region
        private string _SyncFile;
        private List<MBinaryMaterialMaster> _SyncValues;

        #endregion
    }
}
