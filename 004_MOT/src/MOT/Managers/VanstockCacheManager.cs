/*
 * Synchronization handler for the cached list of vanstocks; it exposes the cached entries and
 * passes current-vanstock changes on to VanstockCacheStorage. A sync sends the storage's CRC
 * together with a master request for all ids and a sub-request for changed rows. It then hands the
 * changed rows, the CRC response and the deleted ids back to storage. Sync does nothing unless the
 * user holds both the logistics grant and the vanstock grant.
 */
using System.Collections.Generic;
using MOT.Storage.OM;
using MOT.Storage;
using MOT.Sql.sync;
using MOT.Query;
using MOT.Synchronization;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Managers
{
    public class VanstockCacheManager: IQuerySyncHandler
    {
        public const string SyncKey = "VANSTOCK_CACHE";

        public static IEnumerable<VanstockCache> Vanstocks
        {
            get
            {
                return VanstockCacheStorage.Vanstocks();
            }
        }

        public static void CurrentVanstockChanged(Vanstock oldVanstock, int newVanstockId)
        {
            VanstockCacheStorage.CurrentVanstockChanged(oldVanstock, newVanstockId);
        }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.VanstockList", "List of vanstock");
        }

        public string GetKey()
        {
            return SyncKey;
        }

        public int Frequency()
        {
            return 12;
        }

        /// <summary>
        /// Virtual so a subclass can supply a different master query; Sync clears the MaxRecord of
        /// whatever request this returns.
        /// </summary>
        public virtual QueryRequest GetMasterRequest()
        {
            return QrVanstockCacheSyncAllIds.GetQueryRequest();
        }

        public virtual void Sync(bool forced, object pars)
        {
            if(!AllowSynch())
            {
                return;
            }
            var vsRequest = new MultipleQueryRequest();
            vsRequest.MasterRequest = GetMasterRequest();
            vsRequest.MasterRequest.MaxRecord = null;
            vsRequest.CrcRequest = VanstockCacheStorage.GetCrc();
            var vsChangedReq = QrVanstockCacheSync.GetQueryRequest();
            vsChangedReq.MaxRecord = null;
            vsRequest.AddSubRequest<QrVanstockCacheSync>(vsChangedReq);
            vsRequest.ExecuteSync();
            // Storage reconciles its cache using the changed rows, the CRC response and the ids
            // the server reported deleted.
            VanstockCacheStorage.Synchronize(vsRequest.GetQueryList<QrVanstockCacheSync>(), vsRequest.CrcResponse, vsRequest.Deleted);
        }

        protected virtual bool AllowSynch()
        {
            return MLApplication.MLInstance.UserGrants.CanLOGISTICS_ENABLED(false) && MLApplication.MLInstance.UserGrants.CanVANSTOCK(false);
        }
 
    }
}
