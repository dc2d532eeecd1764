/*
 * Binds one named server query to a typed row of four int columns and provides static helpers that
 * build and run its QueryRequest. Every helper applies the same setup: query id and SQL version
 * from the constants, extra parameters copied from the dictionary, and the optional where and
 * order-by fragments. There is no built-in parameter, so filtering relies entirely on
 * additionalParameter or whereClause. The helpers differ only in row cap and in result delivery:
 * callback, blocking single row, blocking list, observable collection, or an unexecuted request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using MOT.Sql;
namespace EvveTra.Sql.SE.task.sync
{
   public class QrSuggestedMaterials : BaseClass
   { 
      /// <summary>
      /// Sent as QueryID and equal to this class's namespace-qualified name, so the two must change
      /// together.
      /// </summary>
      private const string Queryname = "EvveTra.Sql.SE.task.sync.QrSuggestedMaterials";
      /// <summary>
      /// This query sends SqlVersion 0 on every request built here, unlike the value 1 used by the
      /// other query classes shown.
      /// </summary>
      private const int QuerySqlVersion = 0;
      /// <summary>
      /// Each property reads and writes the column whose key equals its own name; all four getters
      /// use Deserializer.Int.
      /// </summary>
      public virtual int Id
      { 
         get
            {
              return Deserializer.Int(GetField("Id"));
            }

         set
            {
              SetField("Id", value);
            }
      }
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
      public virtual int MaterialId
      { 
         get
            {
              return Deserializer.Int(GetField("MaterialId"));
            }

         set
            {
              SetField("MaterialId", value);
            }
      }
      public virtual int Quantity
      { 
         get
            {
              return Deserializer.Int(GetField("Quantity"));
            }

         set
            {
              SetField("Quantity", value);
            }
      }
        /// <summary>
        /// Runs without a MaxRecord, so the QueryRequest default cap applies. Results go only to
        /// the handler, and a null handler means they go nowhere.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.RetrieveCount = retrieveCount;
            // A null dictionary is skipped; otherwise each entry becomes a parameter in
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
            qRequest.onResult += handler;
            qRequest.execute();
        }
        /// <summary>
        /// Blocks until executeSync returns, then ParseSingleResult builds the single T.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Requests no more than two rows, so at most two reach ParseSingleResult.
            qRequest.MaxRecord = 2;
            qRequest.RetrieveCount = retrieveCount;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(qRequest.executeSync());
        }
        /// <summary>
        /// Blocking fetch returning all parsed rows in a QueryList.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null) 
            {
                foreach (var parameter in additionalParameter)
                {
                    qRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // A null maxRec defaults to 300; maxRec = 10 limits the fetch to 10 rows.
            qRequest.MaxRecord = maxRec ?? 300;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qRequest.executeSync());
        }
        /// <summary>
        /// Identical to the overload above apart from handing ct to executeSync, which lets the
        /// blocking call be cancelled; ct may be null.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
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
        /// Non-blocking: the caller's collection is filled later, from the onResult callback.
        /// </summary>
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            // Fails fast on a null collection, before building or sending anything.
            if(result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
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
            // The callback adds rows only if result.Init returns true. It turns off change
            // notifications during the loop, re-enables them, raises one collection-changed
            // notification, and passes qRes.RowCount to LoadingComplete.
            qRequest.onResult += delegate (QueryResult qRes) { if (result.Init(qRes)) { result.CollectionChangedActive = false; while (qRes.getNext()){ result.Add(ParseResult<T>(qRes));} result.CollectionChangedActive = true; result.NotifyCollectionChanged(); result.LoadingComplete(qRes.RowCount); } };
            qRequest.execute();
        }
        /// <summary>
        /// Builds the request exactly as the list methods do, with the 300-row default, and hands
        /// it back unexecuted so the caller controls execution.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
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
