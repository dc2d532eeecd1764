/*
 * Stores lists of MLOVEntry values per task and key in the tbcustomlov table, with each entry
 * serialized into its own row. Initialize creates the table at schema version 1 and logs an error
 * when CreateTable returns false. StoreGroupForTask writes a group, the two getters read entries
 * back, and RemoveAll drops a task's rows; all calls go through the shared Instance.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Lov;
using MOT.DB;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    public class CustomLovStorage
    {
        private MLDatabase Db => MLApplication.MLInstance.DB;

        public static CustomLovStorage Instance { get; } = new CustomLovStorage();

        private CustomLovStorage()
        {
        }


        public void Initialize()
        {
            var sql = $"create table tbcustomlov(id integer primary key autoincrement, taskid integer, key text, value blob not null)";
            if (!Db.CreateTable("tbcustomlov", sql, 1))
                Log.Logger.error($"[{nameof(CustomLovStorage)}] Cannot create table");
        }


        public void StoreGroupForTask(int taskId, MLOVGroup g, bool skipDelete = false)
        {
            // Unless skipDelete is true, rows with the same task and key are deleted first.
            // Otherwise the new entries are added to those already stored.
            if (!skipDelete)
                Db.ExecSql($"delete from {CustomLovEntry.TableName} " + $" where taskId = {taskId} and key = '{g.Key?.Replace("'", "''")}'");

            // Each entry of the group becomes one row with the task id and the group key; this
            // query is lazy and is enumerated by CreateBulk.
            var ee = g.LovEntries.Select(e => new CustomLovEntry
            {
                TaskId = taskId,
                Key = g.Key,
                Value = e
            });
            Db.CreateBulk(ee);
        }

        public IEnumerable<MLOVEntry> GetAll()
        {
            // Returns the entries of every task and key, deserialized from Value.
            return Db.ExecuteQuery<CustomLovEntry>("select * from tbcustomlov")
                     .Select(e => e.Value);
        }

        public IEnumerable<MLOVEntry> GetByTaskIdAndKey(int taskId, string key)
        {
            // Single quotes in key are doubled; a null key interpolates as an empty string, so the
            // condition becomes key = ''.
            var sql = $"select * " +
                      $"  from {CustomLovEntry.TableName} " +
                      $" where taskId = {taskId} " +
                      $"   and key = '{key?.Replace("'", "''")}' ";
            return Db.ExecuteQuery<CustomLovEntry>(sql)
                     .Select(e => e.Value);
        }

        public void RemoveAll(int taskId)
        {
            // Removes the task's rows under every key.
            Db.ExecSql($"delete from {CustomLovEntry.TableName} where taskId = {taskId}");
        }
    }

    /// <summary>
    /// Row type for tbcustomlov; the database assigns the id, and Value is kept as a serialized
    /// blob.
    /// </summary>
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    internal class CustomLovEntry
    {
        public const string TableName = "tbcustomlov";

        public int Id { get; set; }

        public int TaskId { get; set; }

        public string Key { get; set; }

        [BlobSerialized]
        public MLOVEntry Value { get; set; }
    }
}
