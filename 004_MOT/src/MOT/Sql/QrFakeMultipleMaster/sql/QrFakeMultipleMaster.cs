/*
 * Wraps one server query, named by Queryname and QuerySqlVersion, as a row type with one integer
 * column and a set of static helpers that run it. Each helper builds a new QueryRequest the same
 * way. It copies every additionalParameter entry through AddParameter, then attaches the extra
 * where and order clauses and the count flag. The helpers differ only in how the result is taken:
 * through a caller's callback, through a blocking call parsed into one row or a QueryList, through
 * a callback that fills a QueryObservableCollection, or not run at all. Calls share no state
 * beyond the two constants.
 */
using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

namespace MOT.Sql.QrFakeMultipleMaster.sql
{
    public class QrFakeMultipleMaster : BaseClass
    {
        
   
        /// <summary>
        /// Every helper below sends this as QueryID, so changing it changes which query all of them
        /// run.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.QrFakeMultipleMaster.sql.QrFakeMultipleMaster";
        /// <summary>
        /// Sent as SqlVersion together with Queryname; all helpers read the same constant, so they
        /// always ask for the same version.
        /// </summary>
        private const int QuerySqlVersion = 0;

       
        public virtual int ID
        {
            get
            {
                // Reads the raw value stored under "ID" and converts it with Deserializer.Int; the
                // setter writes under the same key, and the two must stay identical or reads and
                // writes would use different fields.
                return Deserializer.Int(GetField("ID"));
            }
            set 
            {
                SetField("ID",value);
                
            }
        }
        
        


        /// <summary>
        /// Runs the query without blocking, and only the given handler sees the result. Unlike the
        /// list helpers, it sets no MaxRecord, so the request keeps whatever limit a new
        /// QueryRequest starts with.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
      

            qr.RetrieveCount = retrieveCount;

            // A null dictionary adds no parameters; otherwise each key/value pair becomes one
            // named parameter.
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }

            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            // If handler is null, adding null leaves the subscribers unchanged, so the query still
            // runs but nothing from this call sees the result.
            qr.onResult += handler;

            // Called after the handler is attached, so the subscriber is in place before execution
            // starts.
            qr.execute();
        }

        /// <summary>
        /// Blocks on executeSync and passes the result to ParseSingleResult&lt;T&gt;, which
        /// produces the returned T.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };


            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }

            // Caps the fetch at two records rather than one, so ParseSingleResult receives at most
            // two rows.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(qr.executeSync());
        }

 

        /// <summary>
        /// Blocking list fetch. The limit is maxRec when given, otherwise NumRecordFetch: maxRec
        /// null gives NumRecordFetch, and maxRec 10 gives 10.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch
            };


            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;

            return ParseResultList<T>(qr.executeSync());
        }

        /// <summary>
        /// Same as the overload above, except the caller's nullable token is handed to executeSync
        /// for the blocking run.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch
            };


            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;

            return ParseResultList<T>(qr.executeSync(ct));
        }

        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a null target throws straight away instead
            // of being reached inside the result callback.
            if (result == null)
                throw new System.Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch,
            };


            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;


            // Attached before execute; when the result arrives, each row is parsed into a new T
            // and appended to result.
            qr.onResult += (QueryResult qRes) =>
            {

                // If Init returns false, no rows are added and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Tracking is turned off while the rows are added and back on afterwards. One
                    // explicit NotifyCollectionChanged call follows, so observers are told once,
                    // after the whole batch is in.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    
                    // Reports completion with qRes.RowCount only after the rows are in place and
                    // the notification is sent.
                    result.LoadingComplete(qRes.RowCount);
                }
               


            };

            qr.execute();
        }
        /// <summary>
        /// does not execute the query, just prepare it
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Built exactly like the list requests, including the maxRec-or-NumRecordFetch limit.
            // It is returned with no onResult subscriber, so the caller must subscribe and then
            // call execute or executeSync.
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch
            };


            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;

            return qr;
        }

    }
}
