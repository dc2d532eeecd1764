/*
 * Wraps the QrInventory query, which takes a serial number, and exposes each returned row as typed
 * properties read from and written to a field map. Every static helper builds a QueryRequest with
 * the fixed query id, SQL version 2 and a serialNumber parameter. It then adds the caller's
 * parameters, extra where and order clauses, and the count flag. The helpers differ only in how
 * the request is run: with a handler, blocking for one row or a list (optionally with a
 * cancellation token), filled into an observable collection when results arrive, or handed back
 * unexecuted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.inventory
{
    /// <summary>
    /// QrInventory SQL-Query.
    /// </summary>
    public class QrInventory : BaseClass
    {
        /// <summary>
        /// Identifies this query to QueryRequest as QueryID, and every helper in the class uses it.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.inventory.QrInventory";
        /// <summary>
        /// Sent as SqlVersion; this query uses 2, while the Gantt division query uses 3.
        /// </summary>
        private const int QuerySqlVersion = 2;

        /// <summary>
        /// Column accessors: strings go through Deserializer.String and ints through
        /// Deserializer.Int, each keyed by the same field name its setter writes.
        /// </summary>
        public virtual string SerialNumber
        {
            get
            {
                return Deserializer.String(this.GetField("SerialNumber"));
            }
            set
            {
                this.SetField("SerialNumber", value);
            }
        }
        public virtual int BOID
        {
            get
            {
                return Deserializer.Int(this.GetField("BOID"));
            }
            set
            {
                this.SetField("BOID", value);
            }
        }
        public virtual string INVENTORYBATCHNUMBER
        {
            get
            {
                return Deserializer.String(this.GetField("INVENTORYBATCHNUMBER"));
            }
            set
            {
                this.SetField("INVENTORYBATCHNUMBER", value);
            }
        }
        public virtual string MATERIALDESCRIPTION
        {
            get
            {
                return Deserializer.String(this.GetField("MATERIALDESCRIPTION"));
            }
            set
            {
                this.SetField("MATERIALDESCRIPTION", value);
            }
        }
        public virtual string MATERIALEXTKEY
        {
            get
            {
                return Deserializer.String(this.GetField("MATERIALEXTKEY"));
            }
            set
            {
                this.SetField("MATERIALEXTKEY", value);
            }
        }
        public virtual string STORAGELOCATIONEXTID
        {
            get
            {
                return Deserializer.String(this.GetField("STORAGELOCATIONEXTID"));
            }
            set
            {
                this.SetField("STORAGELOCATIONEXTID", value);
            }
        }
        public virtual int STORAGELOCATIONID
        {
            get
            {
                return Deserializer.Int(this.GetField("STORAGELOCATIONID"));
            }
            set
            {
                this.SetField("STORAGELOCATIONID", value);
            }
        }

        /// <summary>
        /// serialNumber is always sent as the serialNumber parameter, before any extras. No
        /// MaxRecord is set here, and handler, which may be null, is attached just before execute.
        /// </summary>
        public static void Execute(string serialNumber, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            // Added before additionalParameter, so a caller dictionary that also holds
            // serialNumber reaches AddParameter a second time for that key; QueryRequest decides
            // how that is resolved.
            q.AddParameter("serialNumber", serialNumber);
            q.RetrieveCount = retrieveCount;
            // additionalParameter is optional, and each of its entries becomes one more query
            // parameter.
            if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.onResult += handler;
            q.execute();
        }
        /// <summary>
        /// Blocking single-row lookup by serial number; MaxRecord = 2 caps the fetch, so
        /// ParseSingleResult sees at most two rows.
        /// </summary>
        public static T GetSingleSynchronous<T>(string serialNumber, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("serialNumber", serialNumber);
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = 2;
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(q.executeSync());
        }

        /// <summary>
        /// Blocking list lookup: MaxRecord is maxRec when it is given and NumRecordFetch otherwise,
        /// so passing 10 returns at most 10 rows.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(string serialNumber, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("serialNumber", serialNumber);
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;
            return ParseResultList<T>(q.executeSync());
        }

        /// <summary>
        /// Identical to the previous overload, except that the nullable token is handed to
        /// executeSync(ct).
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(string serialNumber, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("serialNumber", serialNumber);
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;
            return ParseResultList<T>(q.executeSync(ct));
        }

        /// <summary>
        /// Loads rows into result from the onResult callback instead of returning them. result must
        /// not be null, and this is checked before any request is built.
        /// </summary>
        public static void GetListAsychrounous<T>(string serialNumber, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            if (result == null) { throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); }
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("serialNumber", serialNumber);
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            // Callback order: Init decides whether loading goes ahead, and the add loop runs with
            // CollectionChangedActive off. Then the flag is restored, one NotifyCollectionChanged
            // is raised, and LoadingComplete receives qRes.RowCount. If Init returns false, none
            // of these steps run.
            q.onResult += delegate (QueryResult qRes)
            {
                if (result.Init(qRes))
                {
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            q.execute();
        }
        /// <summary>
        /// Returns the configured but unexecuted request, with the same parameters and limits as
        /// GetListSynchrounous and no result handler attached.
        /// </summary>
        public static QueryRequest GetQueryRequest(string serialNumber, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("serialNumber", serialNumber);
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;
            return q;
        }
    }
}
