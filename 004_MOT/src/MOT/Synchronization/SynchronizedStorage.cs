/*
 * Keeps a cache of synchronized objects in a database table and mirrors it in the in-memory list
 * Hash. Each entry holds an id, a hash of its content and the serialized value. The constructor
 * resolves the table name from TB's attribute, creates the table and re-creates it whenever the
 * database is recreated. Synchronize applies a server result inside a transaction, using the same
 * Add, Update and Remove methods that callers can use directly. GetHashForSync gives back the
 * id/hash pairs that describe the current cache contents.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync;
using MOT.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Synchronization
{
    public class SynchronizedStorage<TB, T> where TB: StorageSyncObject<T>, new() where T : IBean
    {
        public SynchronizedStorage()
        {
            Hash = new List<TB>();

            // Find table name
            Type ts = typeof(TB);
            // The attribute must be declared on TB itself, because inherited attributes are not
            // searched (the last argument is false).
            System.Attribute[] annotations = System.Attribute.GetCustomAttributes(ts, typeof(TableNameAttribute), false);
            if (annotations != null && annotations.Length > 0)
            {
                TableName = ((TableNameAttribute)annotations[0]).TableName;
            } else
            {
                throw new Exception("Cannot find " + ts.FullName + " table name");
            }

            // Creating table if does not exists
            InitializeDBTable();

            // Subscribing here means that a fresh database gets the table again and the list is
            // reloaded from it.
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDatabaseEvent;
        }

        private void OnDatabaseEvent(object sender, DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DatabaseCreate)
            {
                InitializeDBTable();
                Load();
            }
        }

        public List<TB> Hash { get; internal set; }

        public string TableName { get; internal set; }

        protected void InitializeDBTable()
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            // The value column stores Value as a blob, following the BlobSerialized attribute on
            // StorageSyncObject.
            string createTableSQL = String.Format(@"create table {0}
                                        ( id integer primary key autoincrement,
                                          hash integer not null,
                                          value blob not null)", TableName);

            db.CreateTable(TableName, createTableSQL);
        }

        public void Load()
        {
            // The list is cleared only after the query returns, so a failing query leaves the
            // current contents untouched.
            List<TB> list = MLApplication.MLInstance.DB.ExecuteQuery<TB>("select * from " + TableName);
            Hash.Clear();
            foreach (TB o in list)
            {
                Hash.Add(o);
            }
        }

        public virtual void Add(T o, int id, long hash)
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            
            // Ids must be unique within the list. Duplicates are rejected here, before anything is
            // written to the database.
            if (Hash.FirstOrDefault(x => x.Id == id) != null)
            {
                throw new SynchronizedStorageException("Object " + id + " already present!");
            }

            TB n = new TB();
            n.Hash = hash;
            n.Id = id;
            n.Value = o;

            // The database write comes first. If it throws, the entry is never added to the
            // in-memory list.
            db.Create(n);
            Hash.Add(n);
        }

        public virtual void Update(T o, int id, long hash)
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            // An id that is not cached yet is treated as an insert, so Update works as an upsert.
            TB h = Hash.FirstOrDefault(x => x.Id == id);
            if (h == null)
            {
                Add(o, id, hash);
                return;
            }

            h.Hash = hash;
            h.Value = o;

            db.Update(h);
        }

        public virtual void Remove(int id)
        {
            // The row is deleted by id. An id that is not present deletes nothing and leaves the
            // list unchanged.
            MLApplication.MLInstance.DB.ExecSql(String.Format("delete from {0} where id={1}", TableName, id));
            Hash.RemoveAll(e => e.Id == id);
        }

        public virtual void Synchronize(MSyncResult value)
        {
            List<MSyncObject> ld = value.SyncList;
            
            // Snapshot of separate TB copies, made so that the catch block can restore the list
            // after in-place hash changes. It is taken before Load, so a list that starts empty is
            // restored as empty.
            List<TB> hash = Hash.Select(x => new TB { Id = x.Id, Hash = x.Hash, Value = x.Value }).ToList();
            if (Hash.Count == 0)
            {
                Load();
            }

            MLDatabase db = MLApplication.MLInstance.DB;

            // A transaction is started, committed or rolled back here only when none is already
            // open. Otherwise the caller owns the outcome.
            bool outerTransaction = db.InTransaction();
            try
            {
                if (!outerTransaction)
                {
                    db.StartTransaction();
                }

                if (ld != null)
                {
                    foreach (MSyncObject so in ld)
                    {
                        // Deleted entries are removed. Other entries are updated only when their
                        // hash differs, and unknown ids are added. For example, cached id 5 with
                        // hash 10 and incoming hash 12 is updated, while incoming hash 10 is left
                        // alone.
                        if (so.Deleted)
                        {
                            Remove(so.Id);
                        }
                        else
                        {
                            MSyncObject newso1 = so;

                            TB h = Hash.FirstOrDefault(x => x.Id == newso1.Id);
                            if (h != null)
                            {
                                if (h.Hash != so.Hash)
                                {
                                    h.Hash = so.Hash;
                                    Update((T)so.Value, so.Id, so.Hash);
                                }
                            }
                            else
                            {
                                Add((T)so.Value, so.Id, so.Hash);
                            }
                        }
                    }
                }

                if (!outerTransaction)
                {
                    db.CommitTransaction();
                }

                hash = null;                
            }
            catch (Exception e)
            {
                if (!outerTransaction)
                {
                    db.RollbackTransaction();
                }
                // Puts back the pre-sync list so that memory matches the rolled-back database,
                // then rethrows the failure wrapped in SynchronizedStorageException.
                Hash = hash;
                throw new SynchronizedStorageException(e.Message, e);
            }
        }

        public List<MOT.Communication.Datatypes.Sync.Request.MSyncRequestObject> GetHashForSync()
        {
            // Only the Id and Hash of each entry are included; values are left out.
            return Hash.Select(o => new MOT.Communication.Datatypes.Sync.Request.MSyncRequestObject { Id = o.Id, Hash = o.Hash }).ToList();
        }

    }

    [AutoIncrementalId(false)]
    public class StorageSyncObject<T> where T : IBean
    {
        /// <summary>
        /// Add and Update set this from the caller's id, and the list is looked up by it.
        /// </summary>
        public int Id { get; set; }

        public long Hash { get; set; }

        [BlobSerialized]
        public virtual T Value { get; set; }

    }

    public class SynchronizedStorageException : Exception
    {
        public SynchronizedStorageException()
        {
        }

        public SynchronizedStorageException(string message): base(message)
        {

        }

        public SynchronizedStorageException(string message, Exception ex):base(message, ex)
        {

        }
    }

}
