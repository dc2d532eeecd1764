/*
 * Keeps a local table of scheduler partitions in step with the server through id/hash
 * synchronization. A lazily created single instance subscribes to database events so the table is
 * recreated whenever the database itself is created. CreateSyncRequest reports every stored id
 * with its hash under the handler key. Accept then applies the server's answer, deleting the ids
 * it marks as deleted and saving the partitions it sends. FindAll returns the stored partition
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using MOT.DB;
using MOT.Communication.Datatypes.Scheduling;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;

namespace MOT.Storage
{
    public class SchedulerPartitionsStorage : MOT.Synchronization.ISynchronizationHandler
    {
        /// <summary>
        /// Created on first access to Instance; the constructor runs only then, so the database
        /// event subscription happens once per instance.
        /// </summary>
        private static SchedulerPartitionsStorage _Instance;
        public static SchedulerPartitionsStorage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SchedulerPartitionsStorage();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to get the storage, which keeps the event
        /// handler from being attached more than once.
        /// </summary>
        private SchedulerPartitionsStorage()
        {
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDatabaseEvent;
        }

        public void Initialize()
        {
            // The 3 is passed to CreateTable together with the partition table type.
            MLApplication.MLInstance.DB.CreateTable(typeof(MOT.Storage.OM.SchedulerPartition), 3);
        }

        /// <summary>
        /// Rebuilds the partition table when a new database is created, since the constructor runs
        /// only once and cannot do it again.
        /// </summary>
        private void OnDatabaseEvent(object sender, DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DatabaseCreate)
            {
                Initialize();
            }
        }


        public List<MSchedulerPartition> FindAll()
        {
            // Passes no filter and 0 to ExecuteQuery and returns only the stored Value of each
            // row, not its id or hash.
            return MLApplication.MLInstance.DB.ExecuteQuery<MOT.Storage.OM.SchedulerPartition>(null, 0).Select(x => x.Value).ToList();
        }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.SchedulerPartitions", "Scheduler partitions");
        }

        public string GetKey()
        {
            return "SCHEDULER_PARTITIONS";
        }

        public int Frequency()
        {
            return 12;
        }

        public MSyncRequest CreateSyncRequest()
        {
            MSyncRequest request = new MSyncRequest();
            request.SyncList = new List<MSyncRequestObject>();
            // Sends the stored hash for each id so the server can compare them with its own and
            // answer only with what differs.
            IMCursor cur = MLApplication.MLInstance.DB.ExecuteQuery(string.Format("select id,hash from {0}", "tbschedulerpartition"));
            try
            {
                while (cur.Next())
                {
                    request.SyncList.Add(new MSyncRequestObject
                    {
                        Id = cur.GetInt("id"),
                        Hash = cur.GetLong("hash")
                    });
                }
            }
            finally
            {
                // Closes the cursor in finally so it is released even if reading a row throws.
                cur.Close();
            }
            request.Key = GetKey();
            return request;
        }

        public MSyncRequest Accept(MSyncResult value)
        {
            // anything changed?
            if (value == null || value.SyncList == null || value.SyncList.Count == 0)
            {
                return null;
            }

            MLDatabase db = MLApplication.MLInstance.DB;

            // Deleted entries are removed by id; any other entry is cast to MSchedulerPartition
            // and saved with the hash the server sent, so the next request reports that hash.
            foreach (var sync in value.SyncList)
            {
                if (sync.Deleted)
                {
                    db.ExecSql(string.Format("delete from {0} where id = {1}", "tbschedulerpartition", sync.Id));
                }
                else
                {
                    MSchedulerPartition newPartition = (MSchedulerPartition)sync.Value;
                    MOT.Storage.OM.SchedulerPartition oPartition = new MOT.Storage.OM.SchedulerPartition()
                    {
                        Id = newPartition.Id,
                        Hash = sync.Hash,
                        Value = newPartition
                    };
                    db.Save(oPartition);
                }
            }

            // Returns null in every case, so no follow-up request is built from this answer.
            return null;
        }
    }
}
