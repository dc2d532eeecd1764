/*
 * Keeps a local database of environment codes in step with the server and turns its rows into
 * list-of-values entries. As a synchronization handler, CreateSyncRequest sends the last stored
 * hash under the fixed key. Accept asks UtilityManager to download the database, passing a
 * callback that attaches it through the storage, and then saves the hash the server returned so
 * the next request carries it. The hash is kept in TempEntityStorage as text. One instance is
 * shared through Instance.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync;
using MOT.Helpers;
using MOT.Storage.OM;
using MOT.Synchronization;
using System.Collections.Generic;
using System.Linq;
using MOT.Storage;
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Lov;
using EvviRel.AppBase.Utils;
using Log = EvviRel.AppBase.Log;

namespace MOT.Managers
{
    public class EnvCodeManager : ISynchronizationHandler
    {
        /// <summary>
        /// Created on first read of Instance.
        /// </summary>
        static EnvCodeManager _instance;

        const string KEY = "ENV_CODE_SQLITE";
        /// <summary>
        /// TempEntityStorage key under which the last server hash is kept as a string.
        /// </summary>
        const string HASH_KEY = "ENV_CODE_HASH";

        private readonly EnvCodeStorage _storage;

        public static EnvCodeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EnvCodeManager();
                }
                return _instance;
            }
        }

        private EnvCodeManager()
        {
            _storage = EnvCodeStorage.Instance;
        }

        /// <summary>
        /// Always returns null. The hash is stored only after the download call has returned.
        /// </summary>
        public MSyncRequest Accept(MSyncResult syncResult)
        {
            UtilityManager.GetSQLiteDBFromServer(syncResult,
                                                 GetKey(),
                                                 "envcodedb",
                                                  _downloadingProgressMsg,
                                                 () =>
                                                 {
                                                     _storage.AttachDB();

                                                 });

            _storeHash(syncResult);

            return null;
        }

        private void _downloadingProgressMsg(long progress, long total)
        {

            // A zero total is turned into 1 so the division below cannot divide by zero.
            if (total == 0) total = 1;
            // The division is done in long arithmetic and truncates before conversion to decimal,
            // so progress 1 of 3 gives 33 and Math.Round has nothing left to round.
            decimal perc = 100 * progress / total;
            MApplication.Instance.SetProgressMessage($"{MApplication.Translate("Synchronization.Info.DownloadEnvCode", "Download EnvCode")} {System.Math.Round(perc, 0)}%", true);
        }

        public MSyncRequest CreateSyncRequest()
        {
            var hash = _getHash();

            Log.Logger.info($"Synchronizing EnvCode, last hash: {hash}");

            return new MSyncRequest()
            {
                Key = KEY,
                SyncList = new System.Collections.Generic.List<MSyncRequestObject>()
                        {
                            new MSyncRequestObject() {Hash = hash }
                        }
            };
        }

        public int Frequency()
        {
            return 2;
        }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.EnvCodes", "List of values");
        }

        public string GetKey()
        {
            return KEY;
        }

        /// <summary>
        /// Returns -1 when no hash is stored or the stored text is not a valid long, as on a first
        /// sync.
        /// </summary>
        private long _getHash()
        {
            string val = TempEntityStorage.Get<string>(HASH_KEY, null);
            if (!long.TryParse(val, out long hash))
            {
                return -1;
            }
            return hash;
        }

        private void _storeHash(MSyncResult syncResult)
        {
            // A null or empty result list leaves the previously stored hash unchanged.
            if (syncResult.SyncList.IsNullOrEmpty())
            {
                return;
            }

            // Only the first entry's hash is kept, and any others are ignored.
            long hash = syncResult.SyncList.FirstOrDefault().Hash;
            TempEntityStorage.Set(HASH_KEY, hash.ToString());
        }

        /// <summary>
        /// Select is deferred, so rows are mapped to entries only when the caller enumerates them.
        /// SHOWSEQUENCE is cast to int.
        /// </summary>
        internal IEnumerable<MLOVEntry> GetLov(string mastertype, string codetype)
        {
            return _storage.Get(mastertype, codetype)
                .Select(e => new MLOVEntry()
                {
                    Code = e.CODEVALUE,
                    Text = e.CAPTION,
                    ShowSequence = (int)e.SHOWSEQUENCE

                });
        }

        /// <summary>
        /// Same mapping as the two-argument overload, with the query also narrowed by the master
        /// value.
        /// </summary>
        internal IEnumerable<MLOVEntry> GetLov(string mastertype, string masterValue, string codetype)
        {
            return _storage.Get(mastertype, masterValue, codetype)
                .Select(e => new MLOVEntry()
                {
                    Code = e.CODEVALUE,
                    Text = e.CAPTION,
                    ShowSequence = (int)e.SHOWSEQUENCE
                });
        }
    }
}
