/*
 * Gives typed access to one query's result row, with integer, string and key columns, each kept
 * under a fixed field name through GetField and SetField. Its static helpers share a single
 * pattern. Each creates a QueryRequest from Queryname and QuerySqlVersion, adds the optional
 * parameters one by one, sets the extra where and order clauses and the count flag, and then
 * either runs it or hands it back. A run reports results in one of three ways: through a caller's
 * callback, by blocking and parsing into one row or a QueryList, or by a callback that fills a
 * QueryObservableCollection. Only the two constants are shared between calls.
 */
using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

namespace MOT.Sql.QrMLogisticsAlertAttachment.sql
{
    public class QrMLogisticsAlertAttachment : BaseClass
    {
        
   
        /// <summary>
        /// All helpers send this as QueryID, so one edit here redirects every one of them.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.QrMLogisticsAlertAttachment.sql.QrMLogisticsAlertAttachment";
        /// <summary>
        /// Paired with Queryname as SqlVersion on every request this class builds.
        /// </summary>
        private const int QuerySqlVersion = 0;

        public virtual int AttachCid
        {
            get
            {
                // Converts the value stored under "AttachCid" with Deserializer.Int; the setter
                // must keep using the identical key.
                return Deserializer.Int(GetField("AttachCid"));
            }
            
            set
            {
                SetField("AttachCid",value);
                
            }
        }
        

        public virtual String PathUrl
        {
            get
            {
                // String column: the stored value goes through Deserializer.String instead of
                // Deserializer.Int, so the field name and the converter have to be changed
                // together.
                return Deserializer.String(GetField("PathUrl"));
            }
            
            set
            {
                SetField("PathUrl",value);
                
            }
        }
        

        public virtual int Type
        {
            get
            {
                // The field key here and in the setter below must match exactly, or a written
                // value would never be read back.
                return Deserializer.Int(GetField("Type"));
            }
            
            set
            {
                SetField("Type",value);
                
            }
        }
        
        
        public virtual int ALERT_ID
        {
            get
            {
                // Upper-case keys such as "ALERT_ID" are used exactly as written; GetField and
                // SetField are given the same spelling.
                return Deserializer.Int(GetField("ALERT_ID"));
            }
            set 
            {
                SetField("ALERT_ID",value);
                
            }
        }
        
       
        public virtual String DESCRIPTION
        {
            get
            {
                // Read and written under the key "DESCRIPTION", converted as a string.
                return Deserializer.String(GetField("DESCRIPTION"));
            }
            set 
            {
                SetField("DESCRIPTION",value);
                
            }
        }
        
       
        public virtual int ID
        {
            get
            {
                // Integer key read with Deserializer.Int under "ID", written back through SetField
                // under the same name.
                return Deserializer.Int(GetField("ID"));
            }
            set 
            {
                SetField("ID",value);
                
            }
        }
        
       
        public virtual String NAME
        {
            get
            {
                return Deserializer.String(GetField("NAME"));
            }
            set 
            {
                SetField("NAME",value);
                
            }
        }
        
        


        /// <summary>
        /// Non-blocking run in which results go only to the given handler. MaxRecord is never
        /// assigned here, unlike in the list and single-row helpers.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            var qr = new QueryRequest()
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
      

            qr.RetrieveCount = retrieveCount;

            // With a null dictionary nothing is added; with entries, each key becomes a named
            // parameter carrying its value.
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qr.AddParameter(item.Key, item.Value);
                }
            }

            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            // If handler is null, adding null leaves onResult as it was, so the query runs and no
            // subscriber from this call receives the result.
            qr.onResult += handler;

            // The handler is attached before this call, so it is already listening when the
            // request runs.
            qr.execute();
        }

        /// <summary>
        /// Blocks on executeSync and lets ParseSingleResult&lt;T&gt; turn the result into the
        /// single T returned.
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

            // Record limit of two rather than one; ParseSingleResult receives no more than two
            // rows.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(qr.executeSync());
        }

 

        /// <summary>
        /// Blocking list fetch whose limit is maxRec or, when that is null, NumRecordFetch. For
        /// example, maxRec 25 fetches up to 25, and omitting it falls back to NumRecordFetch.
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
        /// Identical to the overload above, except the nullable token is forwarded to executeSync.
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
            // Fails before any request exists, so a missing target is reported right away instead
            // of inside the result callback.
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


            // Attached before execute. On arrival, each row is turned into a T by ParseResult and
            // added to result.
            qr.onResult += (QueryResult qRes) =>
            {

                // If Init returns false, the handler does nothing further: no rows are added and
                // LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Tracking stays off while the rows are appended and is switched back on
                    // before one explicit NotifyCollectionChanged, so observers are told once for
                    // the whole batch.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    
                    // Completion is reported last, with the result's RowCount, after the rows and
                    // the notification.
                    result.LoadingComplete(qRes.RowCount);
                }
               


            };

            // Runs only once the filling callback is attached.
            qr.execute();
        }
        /// <summary>
        /// does not execute the query, just prepare it
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Prepared exactly as in the list helpers, with the same limit fallback, but returned
            // without any onResult subscriber. The caller has to attach one and then call execute
            // or executeSync.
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
