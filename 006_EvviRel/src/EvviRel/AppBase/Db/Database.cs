/*
 * SQLite application data storage and retrieval on top of a connection pool.
 * 
 * Unchecked exceptions will be thrown in the event of any errors.
 * */

using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.Utils;
using AppBase.Utils;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Log;

namespace EvviRel.AppBase.Db
{
    /// <summary>
    /// Database instance for an app. You don't talk to this directly -- the database classes do, e.g. Entity etc.
    /// </summary>
    public class Database {
        private AuditLogger auditLogger;

        public static void DBLog(string message)
        {
        }

        public DatabasePool DatabasePool { private set; get; }

        public Database(string name, DatabasePoolStategy strategy)
        {
            DatabasePool = new DatabasePool(name, strategy);
            auditLogger = new AuditLogger();
            // Every Database keeps a dbversion table holding one version per table name.
            // CreateTable and TableVersion read and write it, so it must exist before either is
            // called.
            ExecSql("create table if not exists dbversion (tablename text, version int)");
        }

        /// <summary>
        /// Copy one database into another. 
        /// </summary>
        /// <param name="dbalias"></param>
        /// <param name="dbFile"></param>
        public void Replace(string dbalias, string dbFile)
        {
            DatabasePool.Replace(dbalias, dbFile);
        }

        /// <summary>
        /// Attach one database on disk to a connection.
        /// </summary>
        /// <param name="dbalias"></param>
        /// <param name="dbpath"></param>
        public void Attach(string dbalias, string dbpath)
        {
            DatabasePool.Attach(dbalias, dbpath);
        }

        /// <summary>
        /// Closes every connection of the pool (at shutdown); the pool is not refilled.
        /// </summary>
        public void Close()
        {
            DatabasePool.ClearPool(true);
        }

        public void RegisterCurrentThread(string threadIdentifier)
        {
        }

        public void UnregisterThread(string threadIdentifier)
        {
        }

        /// <summary>
        /// Return a list of all table names available in this database
        /// Example: ["main.apppackage", "main.user", "otherappdb.product"]
        /// where the other database was attached via Attach().
        /// </summary>
        public List<string> GetAllTableNames()
        {
            List<string> tablenames = new List<string>();
            using (IMCursor dc = ExecuteQuery("pragma database_list"))
            {
                while (dc.Next())
                {
                    string dbname = dc.GetString("name");
                    using (IMCursor ishtables = ExecuteQuery("SELECT * FROM " + dbname + ".sqlite_master WHERE type='table'"))
                    {
                        while (ishtables.Next())
                        {
                            string qdbname = dbname + "." + ishtables.GetString(ishtables.GetColumnIndex("name"));
                            tablenames.Add(qdbname);
                        }

                    }
                }

            }

            return tablenames;
        }

        /// <summary>
        /// Clear all tables in a database
        /// </summary>
        protected void ClearAllTables(List<string> excludedTableNames)
        {
            Logger.info("Clear all tables..");
            IDatabase db = DatabasePool.GetOne();
            List<string> tablenames = GetAllTableNames();
            int lastcount = -1;

            // Each pass either removes the head of the list or moves a failed table to the end.
            // The loop stops when the list is empty, or when a second failure in a row leaves the
            // count the same as at the last failure.
            while (tablenames.Count > 0)
            {
                string tablename = tablenames[0];

                // attached table names will be something like otherdb.product. 
                int pos = tablename.LastIndexOf('.');
                if (pos >= 0)
                {
                    // Only the bare table name is compared against the exclusions; the delete
                    // uses the qualified name, so "otherdb.product" is cleared in otherdb.
                    tablename = tablename.Substring(pos + 1);
                }

                if (!excludedTableNames.Contains(tablename))
                {
                    try
                    {
                        db.ExecSql("delete from " + tablenames[0]);
                        tablenames.RemoveAt(0);
                        lastcount = -1;
                    }
                    catch (Exception ex)
                    {
                        Logger.error(ex);
                        // table will be re-attempted at the end of the list..
                        if (lastcount != tablenames.Count)
                        {
                            lastcount = tablenames.Count;
                            tablenames.Add(tablenames[0]);
                            tablenames.RemoveAt(0);
                        }
                        else
                        {
                            // no progress since the last failure.. give up..
                            return;
                        }
                    }
                }
                else
                {
                    tablenames.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Create compiled sql statement.
        /// Statements created with CompileSql must be explicitly disposed
        /// to avoid resource leaks
        /// </summary>
        public IMCompiledStatement CompileSql(string sql)
        {
            IDatabase db = DatabasePool.GetOne();
            return db.CompileSql(sql);
        }

        /// <summary>
        /// Return true for the current database connection if
        /// a transaction is currently open on an open connection.
        /// </summary>
        public bool InTransaction()
        {
            IDatabase db = DatabasePool.GetOne();
            return db.InTransaction();

        }

        /// <summary>
        /// Create a new transaction and obtain a connection for this thread.
        /// </summary>
        public IDatabase StartTransaction()
        {
            // This connection comes from GetOne. The transaction calls go through GetOne again, so
            // commit and rollback reach the same transaction only when GetOne hands back the same
            // connection.
            var pooledConnection = DatabasePool.GetOne();
            try
            {
                pooledConnection.StartTransaction();
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            if (auditLogger != null)
            {
                auditLogger.auditBeginTransaction(pooledConnection);
            }
            return pooledConnection;
        }

        public void CommitTransaction()
        {
            IDatabase db = DatabasePool.GetOne();
            try
            {
                db.CommitTransaction();
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            if (auditLogger != null)
            {
                auditLogger.auditEndTransaction(db);
            }
        }

        public void RollbackTransaction()
        {
            IDatabase db = DatabasePool.GetOne();
            try
            {
                db.RollbackTransaction();
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            if (auditLogger != null)
            {
                auditLogger.auditRollbackTransaction(db);
            }
        }

        /**
         *  Method: buildJoinSelect
         *
         *  Builds a SELECT query that joins the tables of two entity types
         *  over their single matching foreign key.
         *
         *  @returns select_sql Returns a SELECT query to combine these two tables
         **/
        public string BuildJoinSelect(Type type1, Type type2)
        {
            var metaTable1 = EntityTableMetadataCache.Get(type1);

            List<ColumnMapping> foreignColumnMapping = new List<ColumnMapping>();

            // first is false until one column has been written, so a comma goes before every
            // column except the first.
            bool first = false;

            string select_sql = "";

            var metaTable2 = EntityTableMetadataCache.Get(type2);

            foreach (ColumnMapping mapping in metaTable1.ColumnMapping)
            {
                if (first) { select_sql += ", "; }
                select_sql += mapping.ExtendedColumnName + " as " + mapping.AliasColumnName;
                first = true;

                // Collects the foreign keys running in either direction between the two tables.
                // Exactly one must match, or the method throws below.
                if (mapping.FkInfo != null && mapping.FkInfo.ReferencedTableName == metaTable2.TableName)
                {
                    foreignColumnMapping.Add(mapping);
                }
            }

            foreach (ColumnMapping mapping in metaTable2.ColumnMapping)
            {
                if (first) { select_sql += ", "; }
                select_sql += mapping.ExtendedColumnName + " as " + mapping.AliasColumnName;
                first = true;

                if (mapping.FkInfo != null && mapping.FkInfo.ReferencedTableName == metaTable1.TableName)
                {
                    foreignColumnMapping.Add(mapping);
                }
            }

            if (foreignColumnMapping.Any() == false)
            {
                throw new DatabaseException("Table " + type1.Name + " and table " + type2.Name + " do not have a matching foreign key information.");
            }
            if (foreignColumnMapping.Count > 1)
            {
                throw new DatabaseException("Table " + type1.Name + " and table " + type2.Name + " have more than one matching foreign key information.");
            }

            var mappingColumn = foreignColumnMapping[0];
            string firstSelectorField = mappingColumn.FkInfo.ExtendedReference + "=" + mappingColumn.ExtendedColumnName;

            return "SELECT " + select_sql + " FROM " + metaTable1.TableName + " JOIN " + metaTable2.TableName + " ON " + firstSelectorField;
        }


        /**
         *  Method: buildJoinSelects
         *
         *  Builds a SELECT query that combines many tables together.
         *
         *  @returns select_sql Returns a SELECT query to combine all tables
         **/
        public string BuildJoinSelects(params Type[] types)
        {
            List<EntityTableMetadata> metaTables = new List<EntityTableMetadata>();
            foreach(var type in types)
            {
                metaTables.Add(EntityTableMetadataCache.Get(type));
            }

            string select_sql = "";

            bool first = false;
            List<ColumnMapping> foreignColumnMapping = new List<ColumnMapping>();

            foreach (EntityTableMetadata metaTable in metaTables)
            {
                foreach (ColumnMapping mapping in metaTable.ColumnMapping)
                {
                    if (first) { select_sql += ", "; }
                    select_sql += mapping.ExtendedColumnName + " as " + mapping.AliasColumnName;
                    first = true;

                    // A column counts as a join key only if it references one of the tables passed
                    // in.
                    if (mapping.FkInfo != null && metaTables.FirstOrDefault(fk => fk.TableName == mapping.FkInfo.ReferencedTableName) != null)
                    {
                        foreignColumnMapping.Add(mapping);
                    }
                }
            }

            if (foreignColumnMapping.Any() == false)
            {
                throw new DatabaseException("SELECT query is not possible. Tables " + string.Join(", ", types.Select(t => t.Name)) + " do not have any matching foreign key declarations.");
            }

            string joinSelect = "";
            foreach (var fkColumn in foreignColumnMapping)
            {
                // Adds one JOIN for each matching foreign key column, joining the referenced table
                // to a FROM list of the tables that no foreign key references.
                joinSelect += " JOIN " + fkColumn.FkInfo.ReferencedTableName + " ON " + fkColumn.ExtendedColumnName + "=" + fkColumn.FkInfo.ExtendedReference;
            }

            string fromClause = "SELECT " + select_sql + " FROM " + string.Join(", ", metaTables.Select(t => t.TableName)
                .Where(name => foreignColumnMapping.All(fk => fk.FkInfo.ReferencedTableName != name)));

            select_sql = fromClause + joinSelect;

            return select_sql;
        }



        /// <summary>
        /// Insert the row for the instance, replacing an existing row with the same key.
        /// </summary>
        public void CreateOrUpdate(object e)
        {
            IDatabase db = DatabasePool.GetOne();

            long newId;
            CompiledInsertOrReplaceStatement esm = null;
            try
            {
                esm = new CompiledInsertOrReplaceStatement(db, e.GetType());
                esm.BindValues(e);
                newId = esm.ExecuteInsertOrReplace();
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                if (esm != null)
                {
                    esm.Close();
                }
            }

            var entityTableMetaData = EntityTableMetadataCache.Get(e.GetType());
            // set the generated id back to the instance in case we ever need it
            if (entityTableMetaData.AutoincrementalId)
            {
                entityTableMetaData.SetId(e, newId);
            }
        }

        /// <summary>
        /// create a new row for the instance.
        /// This will typically be done by invoking the object's save()  method.
        /// </summary>
        /// <param name="e"></param>
        public void Create(object e, bool onConflictIgnore = false)
        {
            IDatabase db = DatabasePool.GetOne();

            long newId;
            CompiledInsertStatement esm = null;
            try
            {
                esm = new CompiledInsertStatement(db, e.GetType(), onConflictIgnore);
                esm.BindValues(e);
                newId = esm.ExecuteInsert();
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                if (esm != null)
                {
                    esm.Close();
                }
            }

            var entityTableMetaData = EntityTableMetadataCache.Get(e.GetType());
            // set the generated id back to the instance in case we ever need it
            if (entityTableMetaData.AutoincrementalId)
            {
                entityTableMetaData.SetId(e, newId);
            }
            else
            {
                long recordedId;
                // For a type whose id is not autoincremented, the row id the insert returns must
                // equal the id already set on the instance.
                if ((recordedId = entityTableMetaData.GetId(e)) != newId)
                {
                    // with onConflictIgnore the insert may have been skipped
                    if (!onConflictIgnore)
                    {
                        throw new Exception(e.GetType() + " create row id is " + newId + " - but the id was specified as " + recordedId);
                    }
                }
            }
        }

        /// <summary>
        /// create all the specified objects in a bulk transaction
        /// </summary>
        public void CreateBulk(IEnumerable<object> le, ProgressDelegate progressDelegate = null)
        {
            IDatabase db = DatabasePool.GetOne();
            Dictionary<Type, CompiledInsertStatement> esmappings = new Dictionary<Type, CompiledInsertStatement>();

            try
            {
                db.StartTransaction();

                int progressCounter = 0;
                foreach (var e in le)
                {
                    CompiledInsertStatement esm;
                    // One compiled insert statement per entity type is reused across the batch. A
                    // reused statement has its bindings cleared first so values from the previous
                    // object do not carry over.
                    if (!esmappings.TryGetValue(e.GetType(), out esm))
                    {
                        esm = new CompiledInsertStatement(db, e.GetType(), false);
                        esmappings.Add(e.GetType(), esm);
                    }
                    else
                    {
                        esm.ClearBindings();
                    }

                    esm.BindValues(e);

                    // Runs inside the single transaction started above, so either all objects are
                    // inserted or, on any failure, none are.
                    esm.Execute();

                    progressCounter++;

                    if (progressDelegate != null)
                    {
                        progressDelegate(progressCounter);
                    }
                }

                db.CommitTransaction();
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                db.RollbackTransaction();
                throw;
            }
            catch (Exception)
            {
                db.RollbackTransaction();
                throw;
            }
            finally
            {
                // Compiled statements are closed after the commit or rollback, whichever path ran.
                foreach (var esm in esmappings.Values)
                {
                    esm.Close();
                }
            }
        }

        public void Update(object e)
        {
            IDatabase db = DatabasePool.GetOne();
            using (var esm = new CompiledUpdateStatement(db, e.GetType()))
            {
                try
                {
                    esm.BindValues(e);
                    esm.Execute();
                }
                catch (DatabaseException exception)
                {
                    this.HandlePossibleDatabaseIOException(exception);
                    throw;
                }
            }
        }

        private void HandlePossibleDatabaseIOException(DatabaseException a)
        {
            Logger.info("Database not able to handle this request, error: " + a.Message);
            // Only error codes 5 and 6 clear the pool; in SQLite these are the busy and locked
            // result codes. Every other error is only logged, and each caller rethrows the
            // exception either way.
            if (a.ErrorCode == 5 || a.ErrorCode == 6)
            {
                if (auditLogger != null)
                {
                    auditLogger.auditBadError(null, null);
                }
                // Clears the pool after a busy or locked error, so the next GetOne call gets a
                // pooled connection from the cleared pool.
                this.DatabasePool.ClearPool(false);
            }
        }

        /// <summary>
        /// update all the specified objects
        /// </summary>
        [Obsolete("Unused", true)]
        public void UpdateBulk(IEnumerable<object> le)
        {
            IDatabase db = DatabasePool.GetOne();
            CompiledUpdateStatement esm = null;
            try
            {
                foreach (var e in le)
                {
                    if (esm == null)
                    {
                        esm = new CompiledUpdateStatement(db, e.GetType());
                    }
                    else
                    {
                        esm.ClearBindings();
                    }

                    esm.BindValues(e);

                    esm.Execute();
                }
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                if (esm != null)
                {
                    esm.Close();
                }
            }
        }

        [Obsolete("Unused", true)]
        public void DeleteBulk(IEnumerable<object> le)
        {
            Dictionary<Type, BaseCompiledStatement> dbstatements = new Dictionary<Type, BaseCompiledStatement>();

            IDatabase db = DatabasePool.GetOne();
            try
            {
                foreach (var e in le)
                {
                    var metaTable = EntityTableMetadataCache.Get(e.GetType());

                    BaseCompiledStatement bcf;
                    if (!dbstatements.TryGetValue(e.GetType(), out bcf))
                    {
                        bcf = new BaseCompiledStatement { NativeCs = db.CompileSql("delete from " + metaTable.TableName + " where _id=?") };
                        dbstatements.Add(metaTable.EntityType, bcf);
                    }
                    else
                    {
                        bcf.ClearBindings();
                    }

                    var id = metaTable.GetId(e);
                    bcf.NativeCs.BindLong("_id", id);
                    bcf.NativeCs.ExecuteNonQuery();
                }
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                foreach (BaseCompiledStatement bcf in dbstatements.Values)
                {
                    bcf.Close();
                }
            }
        }

        /// <summary>
        /// delete the object instance target from the database delete method
        /// Note: prior to use of the delete method, care must be taken to ensure that
        /// any and all stale object instances have been removed so they cannot 
        /// be used to call a delete method.
        /// </summary>
        [Obsolete("Unused", true)]
        public void Delete<T>(long id)
        {
            Delete(typeof(T), id);
        }

        public void Delete(Type t, long id)
        {
            DoDelete(t, id);
        }

        private void DoDelete(Type t, long id)
        {
            var strSql = "delete from " + DBUtils.EntityTableName(t) + " where id=" + id;

            IDatabase db = DatabasePool.GetOne();
            try
            {
                db.ExecSql(strSql);
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
        }

        /// <summary>
        /// Delete all objects of a particular type
        /// </summary>
        public void DeleteAll<T>()
        {
            string strSql = "delete from " + DBUtils.EntityTableName(typeof(T));

            IDatabase db = DatabasePool.GetOne();
            try
            {
                if(TableExists(DBUtils.EntityTableName(typeof(T))))
                {
                    db.ExecSql(strSql);
                }
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
        }

        /// <summary>
        /// commit new values of object instance fields e to the database table row.
        /// Note: this is typically an update but in some circumstances it can be an insert.
        /// </summary>
        /// <param name="e"></param>
        public void Save(object e)
        {
            if (e == null) return;

            try
            {
                var id = EntityTableMetadataCache.Get(e.GetType()).GetId(e);
                // Decides between insert and update by checking whether a row with this id already
                // exists. An id that has not been assigned yet is looked up like any other id.
                if (!Exists(e.GetType(), id))
                {
                    Create(e);
                }
                else
                {
                    Update(e);
                }
            }
            catch (DatabaseException exception)
            {
                HandlePossibleDatabaseIOException(exception);
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public T FindById<T>(long id) where T : new()
        {
            return (T)FindById(typeof(T), id);
        }

        public object FindById(Type t, long id)
        {
            var metaTable = EntityTableMetadataCache.Get(t);

            var strSql = "select * from " + metaTable.TableName + " where id=" + id;

            IDatabase db = DatabasePool.GetOne();

            // open cursor
            IMCursor dc = null;

            try
            {
                dc = db.ExecuteQuery(strSql);

                if (dc.Next() == false)
                {
                    return null;
                }
                else
                {
                    return DBUtils.InstantiateFromCursor(t, dc);
                }
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                if (dc != null)
                {
                    dc.Close();
                }
            }
        }

        /// <summary>
        /// retrieve true if object of type t exists with the given id.
        /// </summary>
        public bool Exists(Type t, long id)
        {
            var metaTable = EntityTableMetadataCache.Get(t);
            var strSql = "select " + metaTable.TableName + ".id from " + metaTable.TableName + " where id=" + id;

            IDatabase db = DatabasePool.GetOne();
            // open cursor
            IMCursor dc = null;
            try
            {
                dc = db.ExecuteQuery(strSql);
                return dc.Next();
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                if (dc != null)
                {
                    dc.Close();
                }
            }
        }

        protected internal List<T> ExecuteQueryImpl<T>(string sql, int? MaxResultsetSize = LIMIT_DEFAULT, int? offset = OFFSET_DEFAULT)
           where T : new()
        {
            // LIMIT is added only for a positive size, and OFFSET only together with a LIMIT and
            // only when it is zero or more. A null or non-positive size returns every row.
            if (MaxResultsetSize != null)
            {
                if (MaxResultsetSize > 0)
                {
                    // The limit text is appended to the end of the SQL, so a caller's query must
                    // not already end in its own LIMIT clause.
                    sql += (" LIMIT " + MaxResultsetSize);
                    if (offset != null)
                    {
                        if (offset >= 0)
                        {
                            sql += (" OFFSET " + offset);
                        }
                    }
                }
            }

            List<T> result = new List<T>();
            IDatabase db = DatabasePool.GetOne();
            IMCursor dc = null;
            try
            {
                dc = db.ExecuteQuery(sql);
                while (dc.Next())
                {
                    var item = DBUtils.InstantiateFromCursor<T>(dc);
                    result.Add(item);
                }
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                if (dc != null)
                {
                    dc.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// The caller must close the cursor returned here.
        /// </summary>
        public IMCursor ExecuteQuery(string sql)
        {
            IDatabase db = DatabasePool.GetOne();

            try
            {
                return db.ExecuteQuery(sql);
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
        }

        /// <summary>
        /// retrieve all entities of type T having the object ids specified, ordered by id ascending (lowest to highest id value)
        /// </summary>
        public List<T> ExecuteQuery<T>(int[] ids, int? maxResultsetSize = LIMIT_DEFAULT, int? offset = OFFSET_DEFAULT)
            where T : new()
        {
            var metaTable = EntityTableMetadataCache.Get(typeof(T));

            // An empty ids array produces "IN ()".
            var sql = "SELECT * FROM " + metaTable.TableName
                + " WHERE id IN (" + string.Join(",", ids) + ") "
                + "ORDER BY id ASC";

            return ExecuteQueryImpl<T>(sql, maxResultsetSize, offset);
        }

        /// <summary>
        /// Retrieve all entities of type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="MaxResultsetSize">How many maximum records should result set contain, null means it will be ignored</param>
        /// <param name="offset">How many records should be skipped - relative to the first record in the result set, null means it will be ignored</param>
        /// <returns></returns>
        public List<T> ExecuteQuery<T>(int? MaxResultsetSize = 100, int? offset = OFFSET_DEFAULT)
            where T : new()
        {
            var metaTable = EntityTableMetadataCache.Get(typeof(T));

            var sql = "SELECT * FROM " + metaTable.TableName;

            return ExecuteQueryImpl<T>(sql, MaxResultsetSize, offset);
        }

        /// <summary>
        /// retrieve all instance objects of type T that are in the result set of the 
        /// user defined sql query. Queries will need to be of the
        /// type: "select * from tablename where ..."
        /// </summary>
        public List<T> ExecuteQuery<T>(string sql, int? MaxResultsetSize = 100, int? offset = OFFSET_DEFAULT)
        where T : new()
        {
            return ExecuteQueryImpl<T>(sql, MaxResultsetSize, offset);
        }

        public bool ExecSql(string sql)
        {
            IDatabase db = DatabasePool.GetOne();
            try
            {
                return db.ExecSql(sql);
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
        }

        /// <summary>
        /// execute the sql query and return the single record of its result set, or null
        /// if there is none. If there is more than one record in the result set, a multiple
        /// records found exception is thrown.
        /// </summary>
        protected internal T ExecuteQuerySingleImpl<T>(string sql)
             where T : class, new()
        {
            T result = null;

            IDatabase db = DatabasePool.GetOne();

            IMCursor dc = null;
            try
            {
                dc = db.ExecuteQuery(sql);

                if (dc.Next() == false)
                {
                    return null;
                }

                var item = DBUtils.InstantiateFromCursor<T>(dc);

                // A second row makes this throw MultipleRecordsFoundException; zero rows return
                // null.
                if (dc.Next())
                {
                    Logger.info("Problem with sql statement '" + sql + "' multiple records found.");
                    throw new MultipleRecordsFoundException("Multiple records to single value accessor method.", null);
                }

                result = item;
            }
            catch (DatabaseException exception)
            {
                this.HandlePossibleDatabaseIOException(exception);
                throw;
            }
            finally
            {
                if (dc != null)
                {
                    dc.Close();
                }
            }

            return result;
        }

        public T ExecuteQuerySingle<T>(string sql)
             where T : class, new()
        {
            return ExecuteQuerySingleImpl<T>(sql);
        }

        public T FindByID<T>(long id)
            where T : new()
        {
            return FindById<T>(id);
        }

        /// <summary>
        /// retrieve an instance of type t by its id. If there is no row with this id, null is returned.
        /// </summary>
        [Obsolete("??? Just return FindById result")]
        public object FindByID(Type t, long id)
        {
            return FindById(t, id);
        }

        /// <summary>
        /// determine whether a table called tablename exists in the database.
        /// </summary>
        public bool TableExists(string tablename)
        {
            string qdbname = "";

            // check if name is qualified, e.g. main.tablename or someotherdb.tablename
            int pos = tablename.LastIndexOf('.');
            // pos > 0 rather than >= 0, so a name that starts with a dot is looked up unqualified
            // against the main schema.
            if (pos > 0)
            {
                qdbname = tablename.Substring(0, pos) + ".";
                tablename = tablename.Substring(pos + 1);
            }

            // A qualified name reads the sqlite_master of the named attached schema, e.g.
            // "other.product" queries other.sqlite_master for "product".
            using (IMCursor dc = ExecuteQuery("SELECT name FROM " + qdbname + "sqlite_master where type='table' and name='" + EscapeSqlLiteral(tablename) + "'"))
            {
                return dc.Next();
            }
        }

        /// <summary>
        /// Create the table of a storage class from its TableName, Column and Indexed attributes
        /// (see EntityTableMetadata.CreateTableSql); the version rules are those of the overload below.
        /// </summary>
        public bool CreateTable(Type type, int version)
        {
            var metaTable = EntityTableMetadataCache.Get(type);
            return CreateTable(metaTable.TableName, metaTable.CreateTableSql(), version);
        }

        /// <summary>
        /// Create table in database. Returns true if table has been created false if table already exists
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="createsql"></param>
        /// <param name="version">On existing table, if version does not match the table is dropped and created again</param>
        /// <returns></returns>
        public bool CreateTable(string tablename, string createsql, int version)
        {
            var tableExists = TableExists(tablename);
            int? dbversion = TableVersion(tablename);
            IDatabase db = DatabasePool.GetOne();

            // The table exists but dbversion has no row for it. The version given here is recorded
            // and the table is kept without being rebuilt.
            if (tableExists && dbversion == null)
            {
                // existing table without a recorded version
                db.ExecSql("insert into dbversion (tablename, version) values ('" + EscapeSqlLiteral(tablename) + "', " + version + ")");
                return false;
            }

            if (tableExists && dbversion == version)
            {
                return false;
            }

            // Dropping, creating and recording the version run in one transaction, so a failed
            // rebuild rolls back to the old table and version row.
            db.StartTransaction();
            try
            {
                if (tableExists)
                {
                    // DropTable sees the transaction already open on this connection, so it
                    // neither commits nor rolls back itself; this method decides for the whole
                    // rebuild.
                    DropTable(tablename);
                }

                db.ExecSql(createsql);
                db.ExecSql("insert into dbversion (tablename, version) values ('" + EscapeSqlLiteral(tablename) + "', " + version + ")");

                db.CommitTransaction();
            }
            catch (Exception ex)
            {
                db.RollbackTransaction();
                throw new DatabaseException(ex.Message, ex);
            }
            return true;
        }

        /// <summary>
        /// delete the named table from the database. note in sqlite, drop table is a special instance of delete which truncs the
        /// file and does not write to the journal recording the deletion.
        /// </summary>
        public void DropTable(string tablename)
        {
            IDatabase db = DatabasePool.GetOne();
            // Only a transaction that this method opened is committed or rolled back here, so it
            // can run inside a caller's transaction without ending it early.
            var started = db.InTransaction();
            if (!started)
            {
                db.StartTransaction();
            }
            try
            {
                db.ExecSql("drop table " + tablename);
                db.ExecSql("delete from dbversion where tablename='" + EscapeSqlLiteral(tablename) + "'");
                if (!started)
                {
                    db.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                if (!started)
                {
                    db.RollbackTransaction();
                }
                throw new DatabaseException(ex.Message, ex);
            }
        }

        /// <summary>
        /// return the version of the named table from the database. 
        /// Versions are stored along with their table name by createTable(), so before you can call this method,
        /// createTable() must have been called.
        /// </summary>
        public int? TableVersion(string tablename)
        {
            int? result = null;

            // With no table, any leftover version row is ignored and null is returned. CreateTable
            // therefore treats the table as new.
            if (!TableExists(tablename))
            {
                result = null;
                return result;
            }

            IMCursor dc = DatabasePool.GetOne().ExecuteQuery("select version from dbversion where tablename='" + EscapeSqlLiteral(tablename) + "'");
            try
            {
                if (dc.Next() == false)
                {
                    result = null;
                    return result;
                }

                int index = dc.GetColumnIndex("version");

                result = dc.GetInt(index);
            }
            finally
            {
                if (dc != null)
                {
                    dc.Close();
                }
            }

            return result;
        }

        public bool TableExistsWithVersion(string tablename, int version)
        {
            // Returns false when the table is missing or has no recorded version, because null
            // never equals an int.
            var created = TableVersion(tablename);
            return created == version;
        }



        /// <summary>
        /// create a new sequence of the name name, if it doesnt already exist.
        /// Each sequence is a key generator which returns new keys on successive calls.
        /// </summary>
        public void CreateSequence(string name)
        {
            using (IMCursor dc = ExecuteQuery("select name from sqlite_master where name = '" + EscapeSqlLiteral(name) + "'"))
            {
                bool isNoRow = !dc.Next();

                if (isNoRow)
                {
                    // create it.
                    ExecSql("CREATE TABLE " + name + " (id INTEGER PRIMARY KEY);");
                }
            }
        }

        /// <summary>
        /// get the next value from the indicated sequence.
        /// </summary>
        public int NextValOfSequence(string name)
        {
            int result = -1;
            // Locks on this instance so that two threads using the same Database cannot read the
            // same last value and insert the same next id.
            lock (this)
            {
                IMCursor cursor = null;
                try
                {
                    StartTransaction();

                    // The largest id of the sequence table (0 while it is empty, as CreateSequence
                    // leaves it). It read last_insert_rowid(), which is per connection (any
                    // table's last insert) and gave no row on the empty table, so the first call
                    // of every sequence failed as a missing sequence. The FROM clause makes the
                    // query fail when the table does not exist.
                    cursor = ExecuteQuery("SELECT coalesce(max(id), 0) AS val FROM " + name);

                    if (cursor.Next() == false)
                    {
                        throw new DatabaseException("Error sequence for table " + name + " does not exist.");
                    }

                    // The next id is inserted and returned: 1, 2, 3 ...
                    result = cursor.GetInt("val") + 1;
                    ExecSql("insert into " + name + "(id) values(" + result + ")");

                    CommitTransaction();
                }
                catch (Exception e)
                {
                    Logger.error(e);
                    RollbackTransaction();
                    throw;
                }
                finally
                {
                    if (cursor != null) cursor.Close();
                }
            }
            return result;
        }

        private const int LIMIT_DEFAULT = 200;
        private const int OFFSET_DEFAULT = 0;

        public virtual void RebuildTables()
        {
            IDatabase db = DatabasePool.GetOne();

            // This drop runs only when type_namespace is not found.
            if (!TableExists("type_namespace"))
            {
                db.ExecSql("drop table type_namespace");
            }

            // Version 2 is passed here; when type_namespace carries another version, CreateTable
            // drops it and builds it again.
            CreateTable("type_namespace", app_schema.CreateTypeNamespaceTableSql, 2);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL string literal, e.g.
        /// O'Brien becomes O''Brien. Null passes through as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
