using System;
using System.Collections.Generic;
using EvviRel.AppBase.Db;

namespace MOT.DB
{
    /// <summary>
    /// Notification sent by <see cref="MLDatabase"/> to the storages that keep tables or cached rows.
    /// </summary>
    public class DatabaseEvent : EventArgs
    {
        public DatabaseEvent(DatabaseEventType eventType)
        {
            EventType = eventType;
        }

        public DatabaseEventType EventType { get; private set; }
    }

    /// <summary>
    /// The application database of MOT. It tells the storages when the data is cleared, replaced or
    /// attached, so they can empty their caches and create their tables again.
    /// </summary>
    public class MLDatabase : Database
    {
        public MLDatabase(string name) : base(name, DatabasePoolStategy.ThreadSafe)
        {
        }

        public event EventHandler<DatabaseEvent> DatabaseEventNotification;

        /// <summary>
        /// Tables that ClearAll leaves untouched.
        /// </summary>
        public List<string> ExludeTableNames { get; } = new List<string>();

        public void OnDatabaseEvent(DatabaseEventType eventType)
        {
            DatabaseEventNotification?.Invoke(this, new DatabaseEvent(eventType));
        }

        public override void RebuildTables()
        {
            base.RebuildTables();
            OnDatabaseEvent(DatabaseEventType.DatabaseCreate);
        }

        /// <summary>
        /// Deletes the rows of every table but the excluded ones.
        /// </summary>
        public void ClearAll()
        {
            ClearAllTables(ExludeTableNames);
            OnDatabaseEvent(DatabaseEventType.DBCleared);
        }

        public new void Replace(string dbalias, string dbFile)
        {
            base.Replace(dbalias, dbFile);
            OnDatabaseEvent(DatabaseEventType.DBReplaced);
            OnDatabaseEvent(DatabaseEventType.DatabaseCreate);
        }

        public new void Attach(string dbalias, string dbpath)
        {
            base.Attach(dbalias, dbpath);
            OnDatabaseEvent(DatabaseEventType.DbAttached);
        }

        /// <summary>
        /// Creates the table with the statement unless it exists (version 1 of the table).
        /// </summary>
        public bool CreateTable(string tableName, string createSql)
        {
            return CreateTable(tableName, createSql, 1);
        }

        public void Close()
        {
            DatabasePool.ClearPool(true);
        }
    }
}
