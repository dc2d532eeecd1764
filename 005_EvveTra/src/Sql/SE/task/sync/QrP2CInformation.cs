/*
 * Exposes one named server query as a typed row with a boolean flag, an int and a decimal column,
 * plus static helpers that build and run its QueryRequest. Each helper sets the query id and SQL
 * version from the constants, copies any extra parameters, and attaches optional where and
 * order-by fragments. None requires a parameter of its own, so any filter must come from
 * additionalParameter or whereClause. The helpers differ in row cap and in how results come back:
 * callback, blocking single row, blocking list, observable collection, or an unexecuted request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using MOT.Sql;
namespace EvveTra.Sql.SE.task.sync
{
   public class QrP2CInformation : BaseClass
   { 
      /// <summary>
      /// Used as QueryID on every request and equal to this class's namespace-qualified name; it
      /// must stay in step with the server-side query id.
      /// </summary>
      private const string Queryname = "EvveTra.Sql.SE.task.sync.QrP2CInformation";
      private const int QuerySqlVersion = 1;
      /// <summary>
      /// Column key and property name are the same string; the getter converts the raw field with
      /// Deserializer.Boolean.
      /// </summary>
      public virtual bool ExistsOfferP2CInFinalState
      { 
         get
            {
              return Deserializer.Boolean(GetField("ExistsOfferP2CInFinalState"));
            }

         set
            {
              SetField("ExistsOfferP2CInFinalState", value);
            }
      }
      /// <summary>
      /// Read with Deserializer.Int, so the getter always yields an int.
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
      /// <summary>
      /// Read with Deserializer.Decimal, so the getter always yields a decimal.
      /// </summary>
      public virtual decimal PriceGroupTax
      { 
         get
            {
              return Deserializer.Decimal(GetField("PriceGroupTax"));
            }

         set
            {
              SetField("PriceGroupTax", value);
            }
      }
        /// <summary>
        /// No MaxRecord is set, so the QueryRequest default applies. A null handler subscribes
        /// nothing, and the query still runs.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        { 
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.RetrieveCount = retrieveCount;
            // With no fixed parameter, a null dictionary sends the query with no parameters at
            // all.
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
        /// The result of executeSync goes straight to ParseSingleResult to build one T.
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
            // At most two rows come back, whatever the where clause matches.
            qRequest.MaxRecord = 2;
            qRequest.RetrieveCount = retrieveCount;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(qRequest.executeSync());
        }
        /// <summary>
        /// Returns every parsed row as a QueryList; a null maxRec becomes 300.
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
            qRequest.MaxRecord = maxRec ?? 300;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qRequest.executeSync());
        }
        /// <summary>
        /// Same as the overload above, but ct is passed to executeSync so the blocking wait can be
        /// cancelled; a null token is allowed.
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
        /// Returns immediately and fills the caller's collection from the completion callback.
        /// </summary>
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        { 
            // A null collection throws before a request exists.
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
            // Rows are only read if result.Init accepts the result. Per-item change events are
            // suspended while adding, then restored, followed by one NotifyCollectionChanged and
            // LoadingComplete with the row count.
            qRequest.onResult += delegate (QueryResult qRes) { if (result.Init(qRes)) { result.CollectionChangedActive = false; while (qRes.getNext()){ result.Add(ParseResult<T>(qRes));} result.CollectionChangedActive = true; result.NotifyCollectionChanged(); result.LoadingComplete(qRes.RowCount); } };
            qRequest.execute();
        }
        /// <summary>
        /// Returns the configured request unexecuted, with the same 300-row default as the list
        /// methods.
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
