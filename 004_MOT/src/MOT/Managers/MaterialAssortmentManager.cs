/*
 * Keeps a local material-assortment database in step with the server as a synchronization handler.
 * CreateSyncRequest sends the last stored hash under the MATERIAL_ASSORTMENT key. Accept passes
 * the result to UtilityManager to fetch the SQLite database, along with a progress callback and a
 * callback that attaches the database to MaterialAssortmentStorage. It then saves the returned
 * hash in TempEntityStorage for the next request. Init must run before Instance is used, because
 * it creates the single instance and initializes storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using static EvviRel.AppBase.MApplication;
using MOT.Synchronization;
using static EvviRel.AppBase.Log.Logger;

namespace MOT.Managers
{
    public class MaterialAssortmentManager : ISynchronizationHandler
    {
        #region Variables

        private const string KEY = "MATERIAL_ASSORTMENT";
        private const string HASH_KEY = "MATERIAL_ASSORTMENT_HASH";

        /// <summary>
        /// Stays null until Init runs; the lock in Init keeps concurrent callers from creating two
        /// instances.
        /// </summary>
        private static MaterialAssortmentManager _instance;
        private static object locker = new object();

        public static MaterialAssortmentManager Instance => _instance;

        #endregion

        #region Initialization

        public static void Init()
        {
            lock (locker)
            {
                if (_instance == null)
                    _instance = new MaterialAssortmentManager();
            }
        }

        private MaterialAssortmentManager() => MaterialAssortmentStorage.Init();

        #endregion

        #region Implementation of ISynchronizationHandler
    
        public MSyncRequest Accept(MSyncResult syncResult)
        {
            UtilityManager.GetSQLiteDBFromServer(syncResult, GetKey(), "materialassortmentdb", _downloadingProgressMsg, 
                () =>
                {
                    MaterialAssortmentStorage.Instance.AttachDB();
                });
            _storeHash(syncResult);

            return null;
        }

        public MSyncRequest CreateSyncRequest()
        {
            // A missing or unparsable stored value gives -1, so the first sync sends -1.
            long hash = _getHash();
            info($"Synchronizing EnvCode, last hash: {hash}");
            return new MSyncRequest
            {
                Key = KEY,
                SyncList = new List<MSyncRequestObject>(0)
                {
                    new MSyncRequestObject
                    {
                        Hash = hash
                    }
                }
            };
        }

        public int Frequency()
        {
            return 6;
        }

        private void _downloadingProgressMsg(long progress, long total)
        {
            if (total == 0)
                total = 1;
            // The longs are divided before the result becomes a decimal, so the percentage is
            // truncated: progress 512 of 2048 gives 51200 / 2048 = 25. A zero total is set to 1
            // above to avoid dividing by zero.
            decimal step = 100 * progress / total;
            MApplication.Instance.SetProgressMessage(
                $"{Translate("Synchronization.Info.DownloadMaterialAssortment", "Material Assortment")} {Math.Round(step, 0)}%", true);
        }

        private long _getHash()
        {
            if (!long.TryParse(TempEntityStorage.Get<string>(HASH_KEY), out long hash))
                return -1;
            return hash;
        }

        private void _storeHash(MSyncResult syncResult)
        {
            // A null or empty list leaves the earlier hash in place, so the next request sends it
            // again.
            if (syncResult.SyncList.IsNullOrEmpty())
                return;
            // Only the first entry's hash is kept.
            long hash = syncResult.SyncList.FirstOrDefault().Hash;
            TempEntityStorage.Set(HASH_KEY, $"{hash}");
        }

        public string GetDisplayLabel()
        {
            return Translate("MaterialAssortmentManager.Key", "Download Material Assortments");
        }

        public string GetKey()
        {
            return KEY;
        }

        #endregion
    }
}
