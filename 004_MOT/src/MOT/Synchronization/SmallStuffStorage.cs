/*
 * Keeps small named values in the tbsmallstuff table, each with a hash, and answers reads from an
 * in-memory dictionary that is filled from the table on first read. One shared instance is created
 * on first use and gets its SmallStuffSync attached; Sync runs that and then raises
 * StorageEventNotification on the UI thread. Store writes through to the database and touches the
 * cache only once it is loaded, and a database recreation empties the cache so the next read
 * reloads. Store and the read methods hold lockObj while they work.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using MOT.DB;
using MOT.Storage;
using System;
using System.Collections.Generic;

namespace MOT.Synchronization
{
    public class SmallStuffStorageChangeArgs : EventArgs
    {
    }

    /// <summary>
    /// Small Stuff Storage
    /// </summary>
    public class SmallStuffStorage : IQuerySyncHandler
    {
        #region Singleton

        public const string SyncKey = "SmallStuff";

        /// <summary>
        /// Hash stored with values whose changes are not tracked by hash.
        /// </summary>
        public const long DEFAULT_PARTITION = 0;

        /// <summary>
        /// Guards the cache, the loaded flag and table writes; the read methods take it and then
        /// call Load, which takes it again, which works because C# locks are re-entrant on the same
        /// thread.
        /// </summary>
        private readonly object lockObj = new object();

        public const string SMALL_STUFF_CRC = "SMALL_STUFF_CRC";

        public const string GRANTS = "GRANTS";

        public const string PARAMETERS = "PARAMETERS";

        public const string DEFAULT_WAREHOUSE = "DEFAULT_WAREHOUSE";

        public const string LANGUAGE = "LANGUAGE";

        public const string PERSONAL_TEXT = "PERSONAL_TEXT";

        public const string MLOGISTICS_ALERT = "MLOGISTICS_ALERT";

        public const string RESOURCE_LAST_USED_BARCODE = "RESOURCE_LAST_USED_BARCODE";

        public const string NOTIFICATION_MESSAGE = "NOTIFICATION_MESSAGE";

        public const string CALENDAR_ACTIVITY = "CALENDAR_ACTIVITY";

        public const string SCHED_PART_PARAMETERS = "SCHED_PART_PARAMETERS";

        public const string CALENDAR_RANGE = "CALENDAR_RANGE";

        public const string CALENDAR_TIME_INTERVAL = "CALENDAR_TIME_INTERVAL";

        private static SmallStuffStorage _Instance;

        /// <summary>
        /// False until Load has copied the table into inMemCache; while false, Store leaves the
        /// cache alone because the next read reloads everything.
        /// </summary>
        private bool loaded;

        public static SmallStuffStorage Instance
        {
            get
            {
                // Built on first access; the constructor creates the table and subscribes to
                // database events, and SmallStuffSync is attached afterwards.
                if (_Instance == null)
                {
                    _Instance = new SmallStuffStorage();
                    _Instance.SmallStuffSync = MLApplication.MLInstance.CreateSmallStuffSync();
                }
                return _Instance;
            }
        }

        #endregion

        protected SmallStuffStorage()
        {
            this.InitializeDBTable();
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDatabaseEvent;
        }

        private void OnDatabaseEvent(object sender, DatabaseEvent e)
        {
            // After the database is recreated the table is made again and the cache is emptied and
            // marked unloaded, so no stale values are served and the next read reloads from the
            // new table.
            if (e.EventType == DatabaseEventType.DatabaseCreate)
            {
                InitializeDBTable();
                if (inMemCache != null)
                    inMemCache.Clear();
                this.loaded = false;
            }
        }

        public event EventHandler<SmallStuffStorageChangeArgs> StorageEventNotification
        {
            add { _storageEventNotification.Add(value); }
            remove { _storageEventNotification.Remove(value); }
        }

        /// <summary>
        /// Handlers are held in a SmartWeakEvent and added or removed through the custom accessors
        /// above.
        /// </summary>
        protected SmartWeakEvent<SmallStuffStorageChangeArgs> _storageEventNotification = new SmartWeakEvent<SmallStuffStorageChangeArgs>();

        public SmallStuffSync SmallStuffSync { get; set; }

        private Dictionary<string, SmallStuff> inMemCache = new Dictionary<string, SmallStuff>();

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.OtherStuffs", "more data...");
        }
        public string GetKey()
        {
            return SyncKey;
        }

        /// <summary>
        /// The forced flag goes to SmallStuffSync; the change notification is queued to the UI only
        /// after that call returns.
        /// </summary>
        public void Sync(bool forced, object pars)
        {
            this.SmallStuffSync.Sync(forced);
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                _storageEventNotification.Raise(this, new SmallStuffStorageChangeArgs());
            });
        }

        public void Store(string key, long hash, object value, bool raiseStorageNotification = false)
        {
            MLDatabase database = MLApplication.MLInstance.DB;
            lock (this.lockObj)
            {
                // Any existing row is deleted first because the key column is unique; single
                // quotes in the key are doubled so the SQL text stays well formed, e.g. it's
                // becomes 'it''s'.
                database.ExecSql($"delete from tbsmallstuff where key='{key?.Replace("'", "''")}'");
                // A null value turns Store into a delete: the row is already gone, the key leaves
                // the cache, and no notification is raised on this path.
                if (value == null)
                {
                    if (this.inMemCache.ContainsKey(key))
                    {
                        this.inMemCache.Remove(key);
                    }
                    return;
                }
                var smallStuff = new SmallStuff
                {
                    Key = key,
                    Hash = hash,
                    Value = value
                };
                database.Save(smallStuff);
                // Only a loaded cache is updated; an unloaded one picks the new row up when Load
                // reads the table.
                if (this.loaded)
                {
                    if (this.inMemCache.ContainsKey(smallStuff.Key))
                    {
                        this.inMemCache[smallStuff.Key] = smallStuff;
                    }
                    else
                    {
                        this.inMemCache.Add(smallStuff.Key, smallStuff);
                    }
                }
            }
            // Raised outside the lock, and only when the caller asks for it.
            if (raiseStorageNotification)
            {
                _storageEventNotification.Raise(this, new SmallStuffStorageChangeArgs());
            }
        }

        private void Load()
        {
            MLDatabase database = MLApplication.MLInstance.DB;



            lock (this.lockObj)
            {
                // Returns at once when the cache has already been filled, so repeated calls do not
                // reread the table.
                if (this.loaded)
                {
                    return;
                }

                // Each row read is copied into the cache, replacing any entry with the same key.
                List<SmallStuff> objs = database.ExecuteQuery<SmallStuff>("select * from tbsmallstuff", 100, 0);
                foreach (SmallStuff obj in objs)
                {
                    if (this.inMemCache.ContainsKey(obj.Key))
                    {
                        this.inMemCache[obj.Key] = obj;
                    }
                    else
                    {
                        this.inMemCache.Add(obj.Key, obj);
                    }
                }
                this.loaded = true;
            }
        }

        public bool HasValue(string key)
        {
            MLDatabase mLDatabase = MLApplication.MLInstance.DB;
            lock (this.lockObj)
            {
                if (!this.loaded)
                {
                    this.Load();
                }
                // A key is present only if a non-null value was stored, because null values are
                // never written.
                return this.inMemCache.ContainsKey(key);
            }
        }

        public T Get<T>(string key)
        {
            MLDatabase mLDatabase = MLApplication.MLInstance.DB;
            lock (this.lockObj)
            {
                if (!this.loaded)
                {
                    this.Load();
                }
                SmallStuff smallStuff;
                if (!this.inMemCache.TryGetValue(key, out smallStuff))
                {
                    return default(T);
                }
                // Missing keys give default(T), e.g. null for GetAsInt; found values go through
                // MOTypeConvert.ConvertToValidResult before the cast to T.
                return (T)MOTypeConvert.ConvertToValidResult<T>(smallStuff.Value);
            }
        }

        public int? GetAsInt(string key)
        {
            return this.Get<int?>(key);
        }

        public List<string> GetAsStringList(string key)
        {
            return this.Get<List<string>>(key);
        }

        public long GetHash(string key)
        {
            lock (lockObj)
            {
                if (!loaded)
                {
                    Load();
                }
                SmallStuff value = null;
                if (!inMemCache.TryGetValue(key, out value))
                {
                    // A missing key reports 0, the same value as DEFAULT_PARTITION.
                    return 0;
                }
                else
                {
                    return value.Hash;
                }
            }
        }

        public void InitializeDBTable()
        {
            MLDatabase database = MLApplication.MLInstance.DB;
            // unique(key) allows one row per key, which is why Store deletes before saving; value
            // must not be null, matching Store's refusal to write null.
            string script = "create table tbsmallstuff ( id integer primary key autoincrement, key text not null, hash integer not null, value blob not null, unique(key))";
            database.CreateTable("tbsmallstuff", script, 3);
        }

        /// <summary>
        /// Row type for tbsmallstuff; Id is filled by the autoincrement column and Value is stored
        /// as a serialized blob marked Protected.
        /// </summary>
        [TableName("tbsmallstuff")]
        [AutoIncrementalId]
        private class SmallStuff
        {
            public int Id { get; set; }
            public string Key { get; set; }
            public long Hash { get; set; }
            [BlobSerialized(Protected = true)]
            public object Value { get; set; }
        }
    }
}
