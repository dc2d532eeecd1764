/*
 * Maps rows of one named server query to typed objects and offers several ways to run it. The
 * properties read and write row columns by name through GetField/SetField, with Deserializer
 * turning stored values into strings or ints. Every static entry point builds a fresh QueryRequest
 * the same way: query id and SQL version from the constants, the mandatory userOrgId parameter,
 * any extra parameters, then the optional where and order-by fragments. The entry points differ
 * only in row cap and delivery: a raw callback, a blocking single row, a blocking list (optionally
 * cancellable), an observable collection filled on completion, or the unexecuted request itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using MOT.Sql;
namespace EvveTra.Sql.SE.task.sync
{
   public class QrDHL_ReturnURL : BaseClass
   { 
      /// <summary>
      /// Sent as QueryID on every request and equal to this class's namespace-qualified name, so
      /// renaming or moving the class without changing this string leaves requests pointing at the
      /// old id.
      /// </summary>
      private const string Queryname = "EvveTra.Sql.SE.task.sync.QrDHL_ReturnURL";
      /// <summary>
      /// Sent as SqlVersion with QueryID on every request built here.
      /// </summary>
      private const int QuerySqlVersion = 1;
      /// <summary>
      /// Each property uses its own name as the column key for both GetField and SetField, so the
      /// key string must match the result column exactly; the getter converts the raw field with
      /// Deserializer.String.
      /// </summary>
      public virtual System.String City
      { 
         get
            {
              return Deserializer.String(GetField("City"));
            }

         set
            {
              SetField("City", value);
            }
      }
      public virtual System.String CustomerName
      { 
         get
            {
              return Deserializer.String(GetField("CustomerName"));
            }

         set
            {
              SetField("CustomerName", value);
            }
      }
      public virtual System.String CustomerZip
      { 
         get
            {
              return Deserializer.String(GetField("CustomerZip"));
            }

         set
            {
              SetField("CustomerZip", value);
            }
      }
      public virtual System.String Email
      { 
         get
            {
              return Deserializer.String(GetField("Email"));
            }

         set
            {
              SetField("Email", value);
            }
      }
      public virtual System.String ExternalId2
      { 
         get
            {
              return Deserializer.String(GetField("ExternalId2"));
            }

         set
            {
              SetField("ExternalId2", value);
            }
      }
      public virtual System.String HouseNumber
      { 
         get
            {
              return Deserializer.String(GetField("HouseNumber"));
            }

         set
            {
              SetField("HouseNumber", value);
            }
      }
      /// <summary>
      /// Unlike the string columns, this one goes through Deserializer.Int, so the getter always
      /// yields an int.
      /// </summary>
      public virtual int master_id
      { 
         get
            {
              return Deserializer.Int(GetField("master_id"));
            }

         set
            {
              SetField("master_id", value);
            }
      }
      public virtual System.String StaticUrl
      { 
         get
            {
              return Deserializer.String(GetField("StaticUrl"));
            }

         set
            {
              SetField("StaticUrl", value);
            }
      }
      public virtual System.String Street
      { 
         get
            {
              return Deserializer.String(GetField("Street"));
            }

         set
            {
              SetField("Street", value);
            }
      }
        /// <summary>
        /// Fire-and-forget variant: no MaxRecord is set, so the row cap is whatever QueryRequest
        /// uses by default, and rows reach the caller only through the handler.
        /// </summary>
        public static void Execute(int userOrgId, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            // userOrgId is added before the caller's extra parameters in every method here.
            qRequest.AddParameter("userOrgId", userOrgId);
            qRequest.RetrieveCount = retrieveCount;
            // A null dictionary adds nothing; entries are added one by one in the dictionary's
            // enumeration order.
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            // Subscribing a null handler is a no-op in C#, so the query still runs with nobody
            // receiving the result.
            qRequest.onResult += handler;
            qRequest.execute();
        }
        /// <summary>
        /// Blocks on executeSync and hands the result to ParseSingleResult to build one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(int userOrgId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("userOrgId", userOrgId);
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Caps the fetch at two rows, so ParseSingleResult receives no more than two however
            // many rows the where clause matches.
            qRequest.MaxRecord = 2;
            qRequest.RetrieveCount = retrieveCount;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(qRequest.executeSync());
        }
        /// <summary>
        /// Blocking list fetch; every parsed row lands in the returned QueryList.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int userOrgId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("userOrgId", userOrgId);
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // A null maxRec falls back to 300 rows; maxRec = 50 requests at most 50.
            qRequest.MaxRecord = maxRec ?? 300;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qRequest.executeSync());
        }
        /// <summary>
        /// Same as the overload above, except the token is passed to executeSync so the blocking
        /// call can be cancelled; ct may be null.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int userOrgId, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("userOrgId", userOrgId);
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            qRequest.MaxRecord = maxRec ?? 300;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qRequest.executeSync(ct));
        }
        /// <summary>
        /// Returns at once; the rows are written into the caller's collection when the request
        /// completes.
        /// </summary>
        public static void GetListAsychrounous<T>(int userOrgId, ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            // A null collection throws before any request is built or sent, with a translated
            // message.
            if(result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("userOrgId", userOrgId);
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            qRequest.MaxRecord = maxRec ?? 300;
            qRequest.RetrieveCount = retrieveCount;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            // Rows are appended only when result.Init accepts the result. Change notifications are
            // switched off while rows are added and back on afterwards, then one notification is
            // raised and LoadingComplete gets the reported row count. If Init returns false, the
            // rows are not read at all.
            qRequest.onResult += delegate (QueryResult qRes) { if (result.Init(qRes)) { result.CollectionChangedActive = false; while (qRes.getNext()){ result.Add(ParseResult<T>(qRes));} result.CollectionChangedActive = true; result.NotifyCollectionChanged(); result.LoadingComplete(qRes.RowCount); } };
            qRequest.execute();
        }
        /// <summary>
        /// Builds the same request the list methods would, with the same 300-row default, but does
        /// not execute it; the caller may adjust it and choose how to run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(int userOrgId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("userOrgId", userOrgId);
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            qRequest.MaxRecord = maxRec ?? 300;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            return qRequest;
        }
    }
}
