/*
 * Maps one row of the calendar-time-interval query onto typed properties: text fields, an ID, a
 * show sequence, and start and end times split into hour and minute. Each property reads and
 * writes an upper-case named slot through GetField and SetField, and converts on read with
 * Deserializer.String or Deserializer.Int. The static helpers all build a QueryRequest naming
 * Queryname with SQL version 1 and add the optional parameters, where clauses and order clauses.
 * Depending on the helper, the request then runs with a callback, runs blocking into T or
 * QueryList<T>, fills an observable collection, or comes back unrun.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading;

using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.sync
{
    /// <summary>
    /// Unlike the activity and range row classes, this class implements no interface beyond
    /// deriving from BaseClass.
    /// </summary>
    public class QrCalendarTimeInterval : BaseClass {

        /// <summary>
        /// Both constants go onto every request built below and together name the query this class
        /// runs.
        /// </summary>
        const string Queryname = "MOT.Sql.sync.QrCalendarTimeInterval";
        const int QuerySqlVersion = 1;

        /// <summary>
        /// The keys here are upper case and must match the stored field names letter for letter;
        /// for example, ADDINFO, not AddInfo.
        /// </summary>
        public virtual string ADDINFO
        {
            get
            {
                return Deserializer.String(GetField("ADDINFO"));
            }
            set
            {
                SetField("ADDINFO", value);
            }
        }

        public virtual string ADDINFOUNTRANSLATED
        {
            get
            {
                return Deserializer.String(GetField("ADDINFOUNTRANSLATED"));
            }
            set
            {
                SetField("ADDINFOUNTRANSLATED", value);
            }
        }

        /// <summary>
        /// Times are separate non-nullable hour and minute ints read with Int. For example, 08:15
        /// to 12:00 is STARTHOUR 8, STARTMINUTE 15, ENDHOUR 12 and ENDMINUTE 0.
        /// </summary>
        public virtual int ENDHOUR
        {
            get
            {
                return Deserializer.Int(GetField("ENDHOUR"));
            }
            set
            {
                SetField("ENDHOUR", value);
            }
        }

        public virtual int ENDMINUTE
        {
            get
            {
                return Deserializer.Int(GetField("ENDMINUTE"));
            }
            set
            {
                SetField("ENDMINUTE", value);
            }
        }

        public virtual int ID
        {
            get
            {
                return Deserializer.Int(GetField("ID"));
            }
            set
            {
                SetField("ID", value);
            }
        }

        public virtual string KEYNAME
        {
            get
            {
                return Deserializer.String(GetField("KEYNAME"));
            }
            set
            {
                SetField("KEYNAME", value);
            }
        }

        public virtual string KEYNAMEUNTRANSLATED
        {
            get
            {
                return Deserializer.String(GetField("KEYNAMEUNTRANSLATED"));
            }
            set
            {
                SetField("KEYNAMEUNTRANSLATED", value);
            }
        }

        /// <summary>
        /// SHOWSEQUENCE is a plain int. Nothing in this class sorts by it, so any ordering has to
        /// come through orderByClause.
        /// </summary>
        public virtual int SHOWSEQUENCE
        {
            get
            {
                return Deserializer.Int(GetField("SHOWSEQUENCE"));
            }
            set
            {
                SetField("SHOWSEQUENCE", value);
            }
        }

        public virtual int STARTHOUR
        {
            get
            {
                return Deserializer.Int(GetField("STARTHOUR"));
            }
            set
            {
                SetField("STARTHOUR", value);
            }
        }

        public virtual int STARTMINUTE
        {
            get
            {
                return Deserializer.Int(GetField("STARTMINUTE"));
            }
            set
            {
                SetField("STARTMINUTE", value);
            }
        }



        /// <summary>
        /// Execute query using callback
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null,
              List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
            // This is the callback variant. It sets RetrieveCount, parameters and clauses but no
            // MaxRecord, then starts the request.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            request.RetrieveCount = retrieveCount;

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;

            // The handler must be attached before execute(), or a result raised during that call
            // would have no listener.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Execute query synchronous
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, 
             List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
            // This is a blocking single-record fetch. executeSync's result goes straight to
            // ParseSingleResult, which produces the returned T.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            // The limit is two rather than one, so a filter that matches several rows still passes
            // a second row to ParseSingleResult.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Execute query synchronous and return typed Qyerylist
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, 
                Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // This is a blocking list fetch whose result ParseResultList turns into a
            // QueryList<T>.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            // A null maxRec becomes NumRecordFetch, while maxRec 25 becomes 25. Zero stays zero
            // because ?? replaces only null.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// This is the cancellable list fetch, forwarding ct to executeSync(ct). When the first
        /// argument would be a bare null, name it or cast it, since null converts to both
        /// CancellationToken? and List&lt;string&gt; and the overloads tie.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, 
                Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
           
            return ParseResultList<T>(request.executeSync(ct));
        }

        /// <summary>
        /// Execute query asynchronous and insert result into Observable Collection
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, 
            Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // A null target is rejected before the request exists, so the error surfaces in the
            // caller rather than in the asynchronous callback.
            if (result == null) {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;

            // The result is processed only if result.Init(qRes) returns true. A false return
            // leaves the collection as it was and skips LoadingComplete.
            request.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // Notification stays off while each row read by getNext is parsed with
                    // ParseResult and added. It is turned back on before one
                    // NotifyCollectionChanged call, and LoadingComplete gets qRes.RowCount after
                    // that.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Create Queryrequest instead of Requesting DB
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, 
            Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
            // This builds the request exactly as the list helpers do, with NumRecordFetch as the
            // default limit, and returns it without executing it.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;

            return request;
        }

    }

}
