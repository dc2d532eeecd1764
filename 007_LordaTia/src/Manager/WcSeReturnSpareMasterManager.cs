/*
 * Synchronization handler for return-spare master rows. Initialize registers the
 * WC-SE-RETSPAREMASTER key and creates the storage, whose constructor creates the table. Accept
 * removes the ids of deleted sync objects, converts and upserts the rest, then stamps the sync
 * date with local time.
 */
using MOT;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using EvveTra.Communication.Datatypes;
using LordaTia.Storage;

namespace LordaTia.Manager
{
    public class WcSeReturnSpareMasterManager : ISynchronizationHandler
    {
        private WcSeReturnSpareMasterStorage _storage;

        public void Initialize()
        {
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RegisterSynchronizationKey(GetKey());
            _storage = new WcSeReturnSpareMasterStorage();
        }

        public string GetKey()
        {
            return "WC-SE-RETSPAREMASTER";
        }

        public MSyncRequest CreateSyncRequest()
        {
            return new MSyncRequest
            {
                Key = GetKey(),
                LastSyncDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey())
            };
        }

        public MSyncRequest Accept(MSyncResult value)
        {
            // Both queries are deferred and run inside the storage's transactions. Removal happens
            // before storing.
            var removed = from so in value.SyncList
                          where (so.Deleted)
                          select so.Id;
            var updated = from so in value.SyncList
                          where !so.Deleted
                          select Convert(so.Id, so.Value as MWCReturnSpareMaster);


            _storage.Remove(removed);
            _storage.Store(updated);

            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), DateTime.Now);

            return (null);
        }

        public int Frequency()
        {
            return 2;
        }

        public IEnumerable<WcSeReturnSpareMaster> GetReturnSpareMasters()
        {
            return _storage.GetAll().AsEnumerable();
        }

        private WcSeReturnSpareMaster Convert(int id, MWCReturnSpareMaster rsm)
        {
            // Id is taken from the sync object, not from the payload.
            return new WcSeReturnSpareMaster
            {
                Id = id,
                MaterialMasterid = rsm.MaterialMasterId,
                ProductionFrom = rsm.ProductionFrom,
                ProductionTo = rsm.ProductionTo,
            };
        }

        public string GetDisplayLabel()
        {
            return EvviRel.AppBase.MApplication.Translate("Synchronization.Info.ReturnSparePart", "Return Spare part");
        }
    }
}
