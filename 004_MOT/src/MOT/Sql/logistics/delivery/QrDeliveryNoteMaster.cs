/*
 * Wraps the QrDeliveryNoteMaster query, whose rows expose a single id column. Each static helper
 * builds a QueryRequest with the fixed query id and SQL version 2. It passes the storagelocations
 * and statuses arrays as parameters of the same names, then adds any extra parameters, clauses and
 * the count flag. It then runs the request with a handler, blocks for one row or a list, fills a
 * QueryObservableCollection from the result callback, or returns the request unexecuted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.logistics.delivery
{
    /// <summary>
    /// QrDeliveryNoteMaster SQL-Query.
    /// </summary>
    public class QrDeliveryNoteMaster : BaseClass
    {
        /// <summary>
        /// QueryID for every request built in this class.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.logistics.delivery.QrDeliveryNoteMaster";
        private const int QuerySqlVersion = 2;

        /// <summary>
        /// The only column accessor: the getter converts the id field with Deserializer.Int, and
        /// the setter writes it back through SetField.
        /// </summary>
        public virtual int id
        {
            get
            {
                return Deserializer.Int(this.GetField("id"));
            }
            set
            {
                this.SetField("id", value);
            }
        }

        /// <summary>
        /// Both arrays are required positional arguments and are passed whole to AddParameter;
        /// nothing in this method checks them for null or empty.
        /// </summary>
        public static void Execute(int[] storagelocations,  int[] statuses, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            // storagelocations goes first and statuses second, both ahead of the caller's extra
            // parameters.
            q.AddParameter("storagelocations", storagelocations);
            q.AddParameter("statuses", statuses);
            q.RetrieveCount = retrieveCount;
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
        /// Blocking lookup that limits the fetch to two rows and hands the result to
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(int[] storagelocations,  int[] statuses,  List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("storagelocations", storagelocations);
            q.AddParameter("statuses", statuses);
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
        /// Blocking list variant; a null maxRec means at most NumRecordFetch rows.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(int[] storagelocations,  int[] statuses,  List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("storagelocations", storagelocations);
            q.AddParameter("statuses", statuses);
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
        /// Builds the same request as the overload above and forwards the nullable token to
        /// executeSync(ct); ct comes right after the two arrays.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(int[] storagelocations,  int[] statuses, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("storagelocations", storagelocations);
            q.AddParameter("statuses", statuses);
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
        /// result comes after the two arrays, and the callback fills it instead of the method
        /// returning rows.
        /// </summary>
        public static void GetListAsychrounous<T>(int[] storagelocations, int[] statuses, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            // A null result throws before the request is created, using the translated
            // DefineResultList message with its English fallback text.
            if (result == null) { throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); }
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("storagelocations", storagelocations);
            q.AddParameter("statuses", statuses);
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
            // Init decides whether this result is loaded. When it returns true, rows are parsed
            // one by one with change notification off, and then a single NotifyCollectionChanged
            // and LoadingComplete(qRes.RowCount) finish the load.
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
        /// Returns the configured request without running it and without a result handler; the
        /// caller attaches onResult or calls executeSync itself.
        /// </summary>
        public static QueryRequest GetQueryRequest(int[] storagelocations,  int[] statuses,  List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("storagelocations", storagelocations);
            q.AddParameter("statuses", statuses);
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
