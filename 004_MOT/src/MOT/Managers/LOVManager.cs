/*
 * Serves lists of values (LOVs) to the app and keeps their local store in step with the server. As
 * a synchronization handler, it sends the highest stored hash. When the result arrives, it
 * downloads a SQLite database through UtilityManager and reinitializes LovStorage, showing a
 * percentage as it goes. Lookups go through GetLov, which tries the active task's custom entries
 * first, then an optional per-login cache, then LovStorage, and may put a default entry first. The
 * sort helpers wrap GetLov and order entries recursively. Both dictionaries are created lazily in
 * GetLov and emptied on each database Login event.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync;
using MOT.DB;
using MOT.Query;
using MOT.Storage;
using MOT.Synchronization;
using System;
using System.Linq;
using MOT.Communication.Datatypes.Task;
using Log = EvviRel.AppBase.Log;

namespace MOT.Managers
{
    public class LOVManager : ISynchronizationHandler
    {
        private const string SyncKeySQLite = "LOV_SQLITE";

        /// <summary>
        /// Backing store for every lookup; Initialize replaces it, and the download callback in
        /// Accept reinitializes it in place.
        /// </summary>
        protected LovStorage _lovStorage;

        public LOVManager()
        {
            Initialize();
        }

        /// <summary>
        /// Called from the constructor. Calling it again creates a new storage and subscribes
        /// OnDBNotification a second time, so the handler would then run twice per event.
        /// </summary>
        public void Initialize()
        {
            _lovStorage = new LovStorage();
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBNotification;
        }

        private void OnDBNotification(object sender, DatabaseEvent e)
        {
            // Only Login resets state, so the cached lists and miss records of one session do not
            // carry into the next. The null-conditional calls cover a login before the first
            // GetLov, when both dictionaries are still null.
            if (e.EventType == DatabaseEventType.Login)
            {
                cachedLovs?.Clear();
                missedLovsLogged?.Clear();
            }
        }

        /// <summary>
        /// Keyed by masterType + "_" + groupType. Holds lists read with fromCache set, including
        /// any default row that was inserted at that time.
        /// </summary>
        private Dictionary<string, List<MLOVEntry>> cachedLovs;
        /// <summary>
        /// Same key format. GetLov records a key here after every storage read, found or not. A
        /// miss is logged only while the dictionary exists and lacks the key.
        /// </summary>
        private Dictionary<string, List<MLOVEntry>> missedLovsLogged;

        #region ISynchronizationHandler

        public virtual string GetDisplayLabel()
        {

            return MApplication.Translate("Synchronization.Info.LOVs", "List of values");
        }

        public string GetKey()
        {
            return SyncKeySQLite;
        }


        public MSyncRequest CreateSyncRequest()
        {
            MLOVSyncRequest mSyncRequest = new MLOVSyncRequest();
            // The single request object carries the largest hash currently in LovStorage as the
            // sync position; that value is also logged.
            mSyncRequest.Key = GetKey();
            mSyncRequest.SyncList = new List<MSyncRequestObject>();
            MSyncRequestObject mSyncRequestObject = new MSyncRequestObject();
            mSyncRequestObject.Hash = _lovStorage.GetMaxHash();
            mSyncRequest.SyncList.Add(mSyncRequestObject);
            Log.Logger.info("Synchronizing LOV, last hash: {0}", mSyncRequestObject.Hash);
            return mSyncRequest;
        }

        public MSyncRequest Accept(MSyncResult syncResult)
        {
            // Downloads the database file named lovdb for this handler's key. The final callback
            // reinitializes _lovStorage so later lookups read the new data. Returns null in every
            // case.
            UtilityManager.GetSQLiteDBFromServer(syncResult, SyncKeySQLite, "lovdb",
                OnServerFileDownloadProgress,
                () =>
                {
                    _lovStorage.Initialize();
                });

            return null;
        }

        private void OnServerFileDownloadProgress(long progress, long total)
        {
            // Guards the division below. With total 0 it becomes 1, so the percentage is simply
            // 100 * progress.
            if(total==0) total = 1;
            // The division is done on long values before the decimal conversion. For example,
            // progress 1,500 of total 4,000 gives 150000 / 4000 = 37, not 37.5. Math.Round then
            // leaves the whole number unchanged.
            decimal percent = (100 * progress) / total;
            MApplication.Instance.SetProgressMessage(string.Format(MApplication.Translate("Synchronization.Info.DownloadLov", "Download LOV") +" {0}%", Math.Round(percent, 0)));
        }

        public int Frequency()
        {
            return 2;
        }

        #endregion

        public int GetLovEntryCount(string masterType, string groupType, string masterValue = null, string codeRegEx = null)
        {
            return _lovStorage.GetLovEntryCount(masterType, groupType, masterValue, codeRegEx);
        }

        public MLOVEntry FindSingleEntry(string masterType, string groupType, string codeValue)
        {
            return _lovStorage.FindSingleEntry(masterType, groupType, codeValue);
        }

        public MLOVEntry FindMasterEntry(string masterType, string groupType, string codeValue)
        {
            return _lovStorage.FindMasterEntry(masterType, groupType, codeValue);
        }

        public MLOVEntry FindMasterEntry(int lovEntryId)
        {
            return _lovStorage.FindMasterEntry(lovEntryId);
        }

        /// <summary>
        /// Gets lov from active task or returns an empty list
        /// </summary>
        private List<MLOVEntry> GetCustomLovFromActiveTask(string masterType, string groupType)
        {
            // masterType is not used here; custom entries are looked up by the active task's Id
            // and by groupType only.
            MTask activeTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;

            if (activeTask == null)
            {
                return new List<MLOVEntry>();
            }

            var lovs = Storage.CustomLovStorage.Instance.GetByTaskIdAndKey(activeTask.Id, groupType);

            return lovs.ToList();
        }

        public List<MLOVEntry> GetLov(string masterType, string groupType)
        {
            // Root entries only, no default row, no cache and no count limit, following the
            // LovParameters defaults.
            return GetLov(masterType, groupType, new LovParameters(onlyRoot: true));
        }

        public List<MLOVEntry> GetLov(string masterType, string groupType, bool withDefault)
        {
            return GetLov(masterType, groupType, new LovParameters(onlyRoot: true, defaultFirstValue: withDefault));
        }

        public virtual List<MLOVEntry> GetLov(string masterType, string groupType, LovParameters lovParameters)
        {
            // Resolution order: custom task entries, then the cache (only when fromCache is set),
            // then LovStorage with all filters from lovParameters.
            List<MLOVEntry> customLov = GetCustomLovFromActiveTask(masterType, groupType);

            // A non-empty custom list wins outright. A blank MLOVEntry is put first, and
            // lovParameters (default text, cache, filters) is ignored.
            if (!customLov.IsNullOrEmpty())
            {
                customLov.Insert(0, new MLOVEntry());
                return customLov;
            }

            if(lovParameters.fromCache)
            {
                // A hit returns the stored list object itself. Rows a caller inserts into it stay
                // there for later hits, and the caller's defaultFirstValue is not applied.
                if (cachedLovs != null && cachedLovs.TryGetValue(masterType + "_" + groupType, out var cachedEntry))
                {
                    return cachedEntry;
                }
            }

            List<MLOVEntry> list = _lovStorage.Find(masterType, groupType, lovParameters.masterValue, lovParameters.count, lovParameters.subLovs, lovParameters.filter, lovParameters.searchCode, lovParameters.searchText, lovParameters.onlyRoot, lovParameters.regExfilter);
            if (list == null || list.Count == 0)
            {
                // Logs at most once per key, because every read records its key below. Before the
                // dictionary first exists, nothing is logged; after a Login clears it, each key
                // logs again.
                if (missedLovsLogged != null && !missedLovsLogged.ContainsKey(masterType + "_" + groupType))
                {
                    Log.Logger.info("!!!!!!!!!!!!  LOV " + masterType + " - " + groupType + " not found!!" + (String.IsNullOrEmpty(lovParameters.filter)?"":(" filter: " + lovParameters.filter)));
                }
            }
            // The default row goes to index 0 when requested, even when the result is empty; a
            // null result gets no row.
            if (list != null && lovParameters.defaultFirstValue)
            {
                list.Insert(0, lovParameters.defaultFirstText == null ? new DefaultMLOVEntry() : new DefaultMLOVEntry(lovParameters.defaultFirstText));
            }

            if (cachedLovs == null)
                cachedLovs = new Dictionary<string, List<MLOVEntry>>();

            if (missedLovsLogged == null)
                missedLovsLogged = new Dictionary<string, List<MLOVEntry>>();

            // With fromCache set, reaching this point means the key was not found above. The
            // freshly read list, possibly null or carrying its default row, is stored for later
            // calls.
            if (lovParameters.fromCache)
            {
                if (cachedLovs.TryGetValue(masterType + "_" + groupType, out var cachedEntry))
                {
                    cachedLovs[masterType + "_" + groupType] = cachedEntry;
                }
                else
                {
                    cachedLovs.Add(masterType + "_" + groupType, list);
                }
            }

            // Every storage read records its key here, whether or not entries were found.
            if (missedLovsLogged.TryGetValue(masterType + "_" + groupType, out var missedEntry))
            {
                missedLovsLogged[masterType + "_" + groupType] = missedEntry;
            }
            else
            {
                missedLovsLogged.Add(masterType + "_" + groupType, list);
            }

            return list;
        }

        private List<MLOVEntry> GetLovSort(Comparison<MLOVEntry> comp, string masterType, string groupType, bool defaultFirstValue = false, string defaultFirstText = null, string masterValue = null, int count = 200)
        {
            // The parameters ask for no default row, so sorting cannot move it; the requested
            // default is inserted afterwards at index 0. The other LovParameters defaults still
            // apply: root only, sub-lists included, no cache.
            LovParameters lovParameters = new LovParameters()
            {
                defaultFirstValue = false,
                defaultFirstText = null,
                masterValue = masterValue,
                count = count
            };

            List<MLOVEntry> list = GetLov(masterType, groupType, lovParameters);
            if (comp != null)
            {
                Sort(list, comp);
            }
            if (list != null && defaultFirstValue)
            {
                list.Insert(0, defaultFirstText == null ? new DefaultMLOVEntry() : new DefaultMLOVEntry(defaultFirstText));
            }
            return list;
        }

        /// <summary>
        /// Sorts in place and recurses into each entry's SubLOVList, so every level uses the same
        /// comparison; a null list ends that branch.
        /// </summary>
        private void Sort(List<MLOVEntry> list, Comparison<MLOVEntry> comp)
        {
            if (list == null)
            {
                return;
            }
            list.Sort(comp);
            foreach (MLOVEntry current in list)
            {
                Sort(current.SubLOVList, comp);
            }
        }

        public virtual List<MLOVEntry> GetLovSortOnSequence(string masterType, string groupType, bool defaultFirstValue = false, string defaultFirstText = null, string masterValue = null, int count = 200)
        {
            // A null comparison skips sorting, keeping the order LovStorage returns.
            return GetLovSort(null, masterType, groupType, defaultFirstValue, defaultFirstText, masterValue, count);
        }

        public virtual List<MLOVEntry> GetLovSortOnCode(string masterType, string groupType, bool defaultFirstValue = false, string defaultFirstText = null, string masterValue = null, int count = 200)
        {
            // Culture-aware, case-insensitive order by Code, applied at every sub-list level as
            // well.
            return GetLovSort((x, y) => string.Compare(x.Code, y.Code, StringComparison.CurrentCultureIgnoreCase), masterType, groupType, defaultFirstValue, defaultFirstText, masterValue, count);
        }

        public virtual List<MLOVEntry> GetLovSortOnText(string masterType, string groupType, bool defaultFirstValue = false, string defaultFirstText = null, string masterValue = null, int count = 200)
        {
            return GetLovSort((x, y) => string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase), masterType, groupType, defaultFirstValue, defaultFirstText, masterValue, count);
        }

        /// <summary>
        /// Checks only top-level entries, with case-sensitive Equals on Code, and returns the first
        /// match's Text. Null inputs or no match give an empty string.
        /// </summary>
        public virtual string GetTextFromCode(List<MLOVEntry> list, string code)
        {
            if (list == null || code == null)
            {
                return "";
            }
            foreach (MLOVEntry current in list.Where((MLOVEntry lovEntry) => code.Equals(lovEntry.Code)))
            {
                return current.Text;
            }
            return "";
        }
    }

    /// <summary>
    /// Placeholder row with a null Code, which GetLov and the sort helpers put first.
    /// </summary>
    [IgnoreAsBean]
    public class DefaultMLOVEntry : MLOVEntry
    {
        public DefaultMLOVEntry()
        {
            Code = null;
            Text = MApplication.Translate("DefaultMLOVEntry", "Select entry");
        }

        public DefaultMLOVEntry(string Text)
        {
            Code = null;
            this.Text = Text;
        }

        /// <summary>
        /// Always false, so the placeholder never passes a restriction check.
        /// </summary>
        public override bool IsRestrictionConformant(object value)
        {
            return false;
        }
    }
}
