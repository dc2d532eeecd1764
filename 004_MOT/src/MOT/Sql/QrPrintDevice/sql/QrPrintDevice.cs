/*
 * Exposes a parameterised query as a typed row with an integer key and two string columns, plus
 * static helpers that run it. Every helper takes a filter argument that becomes the first named
 * parameter, "filter", ahead of any entries from additionalParameter. After that, each helper sets
 * the extra where and order clauses and the count flag. Execution then follows one of four routes:
 * a caller callback, a blocking single-row or list parse, a callback that fills a
 * QueryObservableCollection, or returning the prepared request. The calls share no state except
 * the query name and version constants.
 */
using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

namespace MOT.Sql.QrPrintDevice.sql
{
    public class QrPrintDevice : BaseClass
    {
        
   
        /// <summary>
        /// Sent as QueryID by every helper, so changing it changes the query that all of them run.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.QrPrintDevice.sql.QrPrintDevice";
        /// <summary>
        /// Sent as SqlVersion with every request; this class asks for version 1.
        /// </summary>
        private const int QuerySqlVersion = 1;

        public virtual String Description
        {
            get
            {
                // Converts the stored "Description" value with Deserializer.String; the setter
                // must use the same key.
                return Deserializer.String(GetField("Description"));
            }
            
            set
            {
                SetField("Description",value);
                
            }
        }
        

        public virtual int Id
        {
            get
            {
                // Integer column read with Deserializer.Int under "Id"; the getter and setter keys
                // have to match for a written value to be read back.
                return Deserializer.Int(GetField("Id"));
            }
            
            set
            {
                SetField("Id",value);
                
            }
        }
        

        public virtual String Name
        {
            get
            {
                // String column kept under "Name" in both directions.
                return Deserializer.String(GetField("Name"));
            }
            
            set
            {
                SetField("Name",value);
                
            }
        }
        
        


        /// <summary>
        /// Non-blocking run that passes results only to handler. Unlike the list helpers, it sets
        /// no MaxRecord.
        /// </summary>
        public static void Execute(string filter, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
      

            // The filter is added first. An additionalParameter entry with the same name is added
            // after it; how a repeated name is treated is left to AddParameter.
            qr.AddParameter("filter", filter);

            qr.RetrieveCount = retrieveCount;

            // If additionalParameter is null, nothing beyond filter is added.
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }

            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            // Adding a null handler leaves onResult unchanged, so the query runs without any
            // subscriber from this call.
            qr.onResult += handler;

            // Runs only after the handler is attached.
            qr.execute();
        }

        /// <summary>
        /// Blocks on executeSync, and ParseSingleResult&lt;T&gt; converts the result into the
        /// single T returned.
        /// </summary>
        public static T GetSingleSynchronous<T>(string filter, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };


            qr.AddParameter("filter", filter);


            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }

            // Caps the fetch at two rows, so ParseSingleResult sees at most two.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(qr.executeSync());
        }

 

        /// <summary>
        /// Blocking list fetch limited to maxRec, or to NumRecordFetch when maxRec is null. Passing
        /// 5 fetches at most 5 rows.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(string filter, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch
            };


            qr.AddParameter("filter", filter);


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
        /// The token parameter comes right after filter, and the overload otherwise matches the one
        /// above; the token is forwarded to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(string filter, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch
            };


            qr.AddParameter("filter", filter);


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

        public static void GetListAsychrounous<T>(string filter, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before the request is created, so a missing collection throws right away.
            if (result == null)
                throw new System.Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch,
            };


            qr.AddParameter("filter", filter);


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


            // Attached before execute; each returned row is parsed into a T and appended to
            // result.
            qr.onResult += (QueryResult qRes) =>
            {

                // If Init returns false, no rows are added and completion is not reported.
                if (result.Init(qRes))
                {
                    // Tracking is paused while the rows are added and restored before one explicit
                    // NotifyCollectionChanged, so observers get a single signal after the batch.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    
                    // Reports RowCount once the rows are in place.
                    result.LoadingComplete(qRes.RowCount);
                }
               


            };

            qr.execute();
        }
        /// <summary>
        /// does not execute the query, just prepare it
        /// </summary>
        public static QueryRequest GetQueryRequest(string filter, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Configured like the list requests, with the filter and the limit fallback, but never
            // run here. The caller must attach onResult and call execute or executeSync.
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                MaxRecord = maxRec ?? NumRecordFetch
            };


            qr.AddParameter("filter", filter);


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
