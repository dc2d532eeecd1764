/*
 * Persists P2C offers in a local database table through the shared MLInstance.DB connection, one
 * row per WcSeOfferP2C with the offer payload stored as a serialized blob. Constructing the
 * storage sets up the table, after which callers save, look up by task, update status or delete
 * rows. Every write runs inside its own transaction. On an exception that transaction is rolled
 * back and the exception is not passed on, so the caller returns normally without the change.
 */
using EvviRel.AppBase.Db;
using System;
using System.Collections.Generic;
using EvveTra.Communication.Datatypes.OfferP2C;
using static MOT.MLApplication;


namespace LordaTia.Storage
{
    public class WcSeOfferP2CStorage
    {
        public WcSeOfferP2CStorage()
        {
            MLInstance.DB.CreateTable(typeof(WcSeOfferP2C), 3);
        }


        /// <summary>
        /// Compiles the delete once and reuses it for each id, clearing the previous binding before
        /// binding the next one. The whole batch therefore commits or rolls back together, and an
        /// empty sequence commits an empty transaction.
        /// </summary>
        public void Remove(IEnumerable<int> ids)
        {
            var ml = MLInstance.DB;
            var du = string.Format("DELETE FROM {0} WHERE id = :id", WcSeOfferP2C.TableName);
            using (var cs = ml.CompileSql(du))
            {
                ml.StartTransaction();
                try
                {
                    foreach (var id in ids)
                    {
                        cs.ClearBindings();
                        cs.BindInt("id", id);
                        cs.ExecuteNonQuery();
                    }
                    ml.CommitTransaction();
                }
                catch (Exception)
                {
                    ml.RollbackTransaction();
                }
            }
        }


        public void Store(WcSeOfferP2C offer)
        {
            var ml = MLInstance.DB;
            ml.StartTransaction();
            try
            {
                ml.Save(offer);
                ml.CommitTransaction();
            }
            catch (Exception)
            {
                ml.RollbackTransaction();
            }
        }


        public WcSeOfferP2C FindByTaskId(int taskId)
        {
            var ml = MLInstance.DB;
            // Looks up by TaskId, not by the row Id, and the query has no ordering, so when a task
            // has several offers the row returned depends on ExecuteQuerySingle.
            var query = $"SELECT * FROM {WcSeOfferP2C.TableName} WHERE TaskId = {taskId}";
            return ml.ExecuteQuerySingle<WcSeOfferP2C>(query);
        }


        public void RemoveAllByTaskId(int taskId)
        {
            var ml = MLInstance.DB;
            var query = $"DELETE FROM {WcSeOfferP2C.TableName} WHERE taskid = {taskId}";
            ml.StartTransaction();
            try
            {
                ml.ExecSql(query);
                ml.CommitTransaction();
            }
            catch (Exception)
            {
                ml.RollbackTransaction();
            }
        }


        /// <summary>
        /// Deletes every offer whose taskid differs from the given one, so afterwards only that
        /// task's offers remain. For example, with rows for tasks 7, 8 and 9 and taskId 8, the rows
        /// for 7 and 9 are removed.
        /// </summary>
        public void RemoveAllNofForTaskId(int taskId)
        {
            var ml = MLInstance.DB;
            var query = $"DELETE FROM {WcSeOfferP2C.TableName} WHERE taskid <> {taskId}";
            ml.StartTransaction();
            try
            {
                ml.ExecSql(query);
                ml.CommitTransaction();
            }
            catch (Exception)
            {
                ml.RollbackTransaction();
            }
        }


        /// <summary>
        /// Changes only the status column of the row with this id. If no row has that id, the
        /// statement changes nothing and the transaction still commits.
        /// </summary>
        public void UpdateOfferStatus(int id, int status)
        {
            var ml = MLInstance.DB;
            var query = $"UPDATE {WcSeOfferP2C.TableName} SET status = {status} WHERE id = {id}";
            ml.StartTransaction();
            try
            {
                ml.ExecSql(query);
                ml.CommitTransaction();
            }
            catch (Exception)
            {
                ml.RollbackTransaction();
            }
        }
    }


    [TableNameAttribute(TableName)]
    [AutoIncrementalId(true)]
    public class WcSeOfferP2C
    {
        public const string TableName = "tbp2cofferdata";
        public int Id { get; set; }
        public int TaskId { get; set; }
        public int Status { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// OfferData is kept as one serialized blob column, so only Id, TaskId, Status and Type are
        /// plain columns that the SQL in this class can filter or update.
        /// </summary>
        [BlobSerialized]
        public MOfferP2C OfferData { get; set; }

        /// <summary>
        /// A fresh instance never has a null OfferData and starts with Status -1 until the caller
        /// or UpdateOfferStatus sets another value.
        /// </summary>
        public WcSeOfferP2C()
        {
            OfferData = new MOfferP2C();
            Status = -1;
        }
    }
}
