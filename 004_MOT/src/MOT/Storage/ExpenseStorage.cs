/*
 * Stores expenses as rows of tbexpense and reports changes through a StorageChanged event backed
 * by a SmartWeakEvent. Each row holds an id, sync hash, modified flag, approval status, date,
 * attachment columns and a value column carrying the expense. Initialize creates the table and
 * arranges for it to be emptied whenever the resource model's UserInfo changes, and a
 * database-create notification creates the table again. Synchronize applies a server sync result
 * by deleting and re-creating rows, and GetSyncExpenses lists id and hash pairs. Local edits go
 * through CreateExpense, UpdateExpense, SetModified and DeleteExpense, and
 * GetModifiedExpensesCount counts rows still flagged as modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.DB;
using MOT.Model;

namespace MOT.Storage
{
    /// <summary>
    /// Within this class, only Type is set when the event is raised.
    /// </summary>
    public class ExpenseStorageChangeArgs : EventArgs
    {
        public bool ModifiedFlagsChanged { get;  set; }
        public bool EntriesChanged { get;  set; }
        public ExpenseStorageChangeType Type { get;  set; }
    }

    public class ExpenseStorage
    {
        public event EventHandler<ExpenseStorageChangeArgs> StorageChanged
        {
            add => _storageChanged.Add(value);
            remove => _storageChanged.Remove(value);
        }

        private readonly SmartWeakEvent<ExpenseStorageChangeArgs> _storageChanged = new SmartWeakEvent<ExpenseStorageChangeArgs>();

        /// <summary>
        /// The table is not created here, only on Initialize or on a database-create event.
        /// </summary>
        public ExpenseStorage()
        {
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDatabaseEvent;
        }

        private void OnDatabaseEvent(object sender, MOT.DB.DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DatabaseCreate)
            {
                InitializeTBL();
            }
        }

        private void InitializeTBL()
        {
            // Table declaration passed to CreateTable with version 8.
            string tableDeclare = string.Format("CREATE TABLE {0} (id integer primary key, hash integer, modified integer,approvalstatus integer, date integer,attachment blob,attachmentName varchar, value blob)", "tbexpense");

            MLApplication.MLInstance.DB.CreateTable("tbexpense", tableDeclare, 8);
        }

        public void Initialize()
        {
            InitializeTBL();

            // Removing before adding keeps the handler registered once, however often Initialize
            // runs.
            MLApplication.MLInstance.ResourceModel.PropertyChanged -= OnRsourcePropertyChanged;
            MLApplication.MLInstance.ResourceModel.PropertyChanged += OnRsourcePropertyChanged;
        }

        private void OnRsourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a UserInfo change clears the table, and only if the table exists. Every row is
            // deleted, including those still flagged modified, and one Removed event follows.
            if (e.PropertyName != nameof(ResourceModel.UserInfo))
            {
                return;
            }

            if (!MLApplication.MLInstance.DB.TableExists("tbexpense"))
            {
                return;
            }

            MLApplication.MLInstance.DB.ExecSql($"delete from {"tbexpense"}");

            _storageChanged.Raise(this, new ExpenseStorageChangeArgs { Type = ExpenseStorageChangeType.Removed }, true);

        }

        /// <summary>
        /// Columns used for selecting expenses, without the attachment columns.
        /// </summary>
        protected string fastColumsForSelect()
        {
            return "id, hash, modified,approvalstatus, date, value";
        }

        public void Synchronize(MSyncResult value)
        {
            if (value.SyncList == null || value.SyncList.Count == 0)
            {
                return;
            }

            var db = MLApplication.MLInstance.DB;

            // Joins a caller's open transaction. It only starts, commits or rolls back when it
            // opened the transaction itself.
            bool transaktionExists = db.InTransaction();

            if (!transaktionExists)
            {
                db.StartTransaction();
            }

            try
            {
                foreach (var syncObject in value.SyncList)
                {
                    if (syncObject.Deleted)
                    {
                        var selectQuery = $@"delete from {"tbexpense"} where id={syncObject.Id}";
                        db.ExecSql(selectQuery);
                        continue;
                    }

                    // This lookup only decides whether a row exists. Both branches end in
                    // CreateExpense with modified false, so a synced row loses any local modified
                    // flag. An existing row is first deleted.
                    var selectQuery1 = $"select " + fastColumsForSelect() + $" from {"tbexpense"} where id = {syncObject.Id}";

                    var cursor = db.ExecuteQuerySingle<ExpenseStorageEntry>(selectQuery1);
                    if (cursor == null)
                    {
                        // CreateExpense stores the row with Modified = false and raises Added once
                        // per row, before the commit.
                        CreateExpense(syncObject.Value as MExpense, false, syncObject.Hash);
                        continue;
                    }

                    {
                        {
                            var selectQuery2 = $@"delete from {"tbexpense"} where id={syncObject.Id}";
                            db.ExecSql(selectQuery2);
                            CreateExpense(syncObject.Value as MExpense, false, syncObject.Hash);
                        }
                    }
                }

                if (!transaktionExists)
                {
                    db.CommitTransaction();
                }

                // When joined to an outer transaction, Synchronized is raised before that outer
                // transaction commits.
                _storageChanged.Raise(this, new ExpenseStorageChangeArgs { Type = ExpenseStorageChangeType.Synchronized }, true);
            }
            catch (Exception ex)
            {
                if (!transaktionExists)
                {
                    db.RollbackTransaction();
                }
                // Rethrows wrapped, keeping the original message and exception as inner.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs the lookup on the thread pool. It returns null when the expense, its value, its
        /// attachments or a matching attachment id is missing.
        /// </summary>
        public async Task<byte[]> getAttachmentBodyAsync(int expenseId, int attachmentId)
        {
            return await Task.Run(() =>
            {
                var entry = MLApplication.MLInstance.DB.FindById<ExpenseStorageEntry>(expenseId);

                return entry?.Value?.Attachments?.FirstOrDefault(x => x.Id == attachmentId)?.Body;
            });
        }

        public async Task<MAttachment> getAttachmentAsync(int expenseId, int attachmentId)
        {
            return await Task.Run(() =>
            {
                var entry = MLApplication.MLInstance.DB.FindById<ExpenseStorageEntry>(expenseId);

                return entry?.Value?.Attachments?.FirstOrDefault(x => x.Id == attachmentId);
            });
        }

        /// <summary>
        /// Synchronous form of the same lookup, with the same null results.
        /// </summary>
        public byte[] getAttachment(int expenseId, int attachmentId)
        {
            var db = MLApplication.MLInstance.DB;

            var entry = db.FindById<ExpenseStorageEntry>(expenseId);

            if (entry == null)
            {
                return null;
            }

            var mx = entry.Value;

            if (mx == null)
            {
                return null;
            }

            return mx.Attachments?.FirstOrDefault(x => x.Id == attachmentId)?.Body;
        }

        public IEnumerable<MExpenseObject> GetExpenses(DateTime? start, DateTime? end, bool discarded)
        {
            var selectQuery = $@"select " + fastColumsForSelect() + $" from {"tbexpense"} ";

            // Dates are compared as Java milliseconds and both bounds are inclusive. With only
            // start given, the query ends in "where date >= <millis>".
            string restrictionForStart = start == null ? null : $@"date >= {start.Value.ToJavaMillis()}";
            string restrictionForEnd = end == null ? null : $@"date <= {end.Value.ToJavaMillis()}";

            if (restrictionForStart != null && end != null)
            {
                selectQuery = selectQuery + " where " + restrictionForStart + " and " + restrictionForEnd;
            }
            else if (restrictionForStart != null)
            {
                selectQuery = selectQuery + " where " + restrictionForStart;
            }
            else if (restrictionForEnd != null)
            {
                selectQuery = selectQuery + " where " + restrictionForEnd;
            }

            var cursor = MLApplication.MLInstance.DB.ExecuteQuery<ExpenseStorageEntry>(selectQuery, int.MaxValue, 0);

            // The projection is lazy, so each enumeration re-runs the Select over the loaded list.
            return cursor.Select(e => new MExpenseObject { MExpense = e.Value, Modified = e.Modified });
        }

        /// <summary>
        /// Reads only id and hash from every row, including rows not modified.
        /// </summary>
        public List<MSyncRequestObject> GetSyncExpenses()
        {
            var selectQuery = $@"select id,hash from {"tbexpense"}";

            using (var cursor = MLApplication.MLInstance.DB.ExecuteQuery(selectQuery))
            {
                List<MSyncRequestObject> list = new List<MSyncRequestObject>();

                while (cursor.Next())
                {
                    var mSyncRequestObject = new MSyncRequestObject
                    {
                        Id = cursor.GetInt("id"),
                        Hash = cursor.GetLong("hash")
                    };

                    list.Add(mSyncRequestObject);
                }

                return list;
            }
        }

        /// <summary>
        /// Clears the row's modified flag, then raises ModifiedFlag.
        /// </summary>
        public void ResetSyncFlag(MExpenseObject e)
        {
            SetModified(e.MExpense.Id, false);
            _storageChanged.Raise(this, new ExpenseStorageChangeArgs { Type = ExpenseStorageChangeType.ModifiedFlag }, true);
        }

        internal void DeleteExpense(int id)
        {
            var selectQuery = $@"delete from {"tbexpense"} where id = {id}";
            MLApplication.MLInstance.DB.ExecSql(selectQuery);

            _storageChanged.Raise(this, new ExpenseStorageChangeArgs { Type = ExpenseStorageChangeType.Removed }, true);
        }

        /// <summary>
        /// A hash of 0 means the hash is computed from e. Added is raised after every call,
        /// including each one from Synchronize.
        /// </summary>
        internal void CreateExpense(MExpense e, bool modified, long hash = 0)
        {
            var db = MLApplication.MLInstance.DB;

            ExpenseStorageEntry entry = new ExpenseStorageEntry
            {
                Date = e.Begin.Value,
                Id = e.Id,
                Modified = modified,
                Value = e,
                ApprovalStatus = e.ApprovalStatus,
                Hash = hash == 0 ? CalculateHash(e) : hash,
            };

            db.Create(entry, false);

            _storageChanged.Raise(this, new ExpenseStorageChangeArgs { Type = ExpenseStorageChangeType.Added }, true);
        }

        /// <summary>
        /// CRC32 over the id, approval status and the non-empty text fields in this fixed order,
        /// with Comment trimmed. Begin, AttachmentPresent and each attachment's id and path follow.
        /// Any attachment with a negative id makes the result -1 instead of a hash.
        /// </summary>
        private static long CalculateHash(MExpense mExpense)
        {
            var hasher = new JavaCompatibleCrc32Writer();
            hasher.Update(mExpense.Id);
            hasher.Update(mExpense.ApprovalStatus);

            if (!string.IsNullOrEmpty(mExpense.Amount))
            {
                hasher.Update(mExpense.Amount);
            }
            if (!string.IsNullOrEmpty(mExpense.Unit))
            {
                hasher.Update(mExpense.Unit);
            }
            if (!string.IsNullOrEmpty(mExpense.ExpName))
            {
                hasher.Update(mExpense.ExpName);
            }
            if (!string.IsNullOrEmpty(mExpense.ExpType))
            {
                hasher.Update(mExpense.ExpType);
            }
            if (!string.IsNullOrEmpty(mExpense.Comment))
            {
                hasher.Update(mExpense.Comment.Trim());
            }
            hasher.Update(mExpense.Begin);

            hasher.Update(mExpense.AttachmentPresent);

            foreach (var item in mExpense.Attachments)
            {
                if (item.Id < 0)
                {
                    return -1;
                }

                hasher.Update(item.Id);
                hasher.Update(item.PathURL);
            }

            return (long)hasher.Value;
        }

        /// <summary>
        /// Loads the row by id, flips only Modified, and writes the whole entry back.
        /// </summary>
        internal void SetModified(int id, bool modified)
        {
            var db = MLApplication.MLInstance.DB;

            var e = db.FindByID<ExpenseStorageEntry>(id);
            e.Modified = modified;

            db.Update(e);
        }

        internal void UpdateExpense(MExpense e, bool modified, long hash = 0)
        {
            var db = MLApplication.MLInstance.DB;

            // A hash of 0 means the hash is computed from e. Raises no event.
            ExpenseStorageEntry entry = new ExpenseStorageEntry
            {
                Date = e.Begin.Value,
                Id = e.Id,
                Modified = modified,
                ApprovalStatus = e.ApprovalStatus,
                Value = e,
                Hash = hash == 0 ? CalculateHash(e) : hash
            };

            db.Update(entry);
        }

        internal int GetModifiedExpensesCount()
        {

            // The modified flag is stored as an integer, with 1 for true.
            var selectQuery = $"select count(*) from {"tbexpense"} where modified = 1";

            using (var cursor = MLApplication.MLInstance.DB.ExecuteQuery(selectQuery))
            {
                var count = 0;

                // Returns 0 if the count query yields no row.
                if (cursor.Next())
                {
                    count = cursor.GetInt(0);
                }

                return count;
            }
        }
    }
}
