using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;

namespace EvveTra.Sql.SE.task {
	/// <summary>
	/// Row type for the delivery query: each row carries delivery and line ids, the purchase-order
	/// id, the material key and description, and the expected and received quantities for one van
	/// and task.
	/// </summary>
	public class QrWcTaskLogisticsDeliv : MOT.Sql.BaseClass {
    	/// <summary>
    	/// Queryname and QuerySqlVersion together pick the statement that runs. Every method below
    	/// sends this pair, so changing either one switches all of them to another query at once.
    	/// </summary>
    	private const string Queryname        = "EvveTra.Sql.SE.task.QrWcTaskLogisticsDeliv";
    	private const int    QuerySqlVersion   = 1;

		public virtual string deliveryNumber {
			get { return MOT.Query.Deserializer.String( base.GetField("deliveryNumber") ); }
			set { base.SetField("deliveryNumber", value); }
		}

		public virtual string description {
			get { return MOT.Query.Deserializer.String( base.GetField("description") ); }
			set { base.SetField("description", value); }
		}

		public virtual int dId {
			get { return MOT.Query.Deserializer.Int( base.GetField("dId") ); }
			set { base.SetField("dId", value); }
		}

		public virtual int dlId {
			get { return MOT.Query.Deserializer.Int( base.GetField("dlId") ); }
			set { base.SetField("dlId", value); }
		}

		public virtual int ExpectedQuantity {
			get { return MOT.Query.Deserializer.Int( base.GetField("ExpectedQuantity") ); }
			set { base.SetField("ExpectedQuantity", value); }
		}

		public virtual string MaterialKey {
			get { return MOT.Query.Deserializer.String( base.GetField("MaterialKey") ); }
			set { base.SetField("MaterialKey", value); }
		}

		public virtual int poId {
			get { return MOT.Query.Deserializer.Int( base.GetField("poId") ); }
			set { base.SetField("poId", value); }
		}

		public virtual int ReceivedQuantity {
			get { return MOT.Query.Deserializer.Int( base.GetField("ReceivedQuantity") ); }
			set { base.SetField("ReceivedQuantity", value); }
		}

		/// <summary>
		/// Executes <b>QrWcTaskLogisticsDeliv</b> as an asynchronous Query.
		/// </summary>
		/// <param name="handler">
		/// A <b>QueryExecutionCompletedEventHandler</b> that contains a callback method
		/// to be executed when the query has completed. Can be null, if the default
		/// handler is to be invoked. Default null.
		/// </param>
		/// <param name="whereClause">
		/// An additional list of <b>WHERE</b> clauses to be included into the Query.
		/// The Query itself already has a number of <b>WHERE</b> clauses, but sometimes
		/// it is usefull to add some more details. Please mind to insert the complete
		/// syntax, including the <b>WHERE</b> identifier, and to escape all column names
		/// using double qoutes. As an example the following definition of <b>AdditionalClause</b>
		/// is valid:<br/>
		/// <code>List&lt;string&gt; AdditionalClause = new List&lt;string&gt;();</code><br/>
		/// <code>AdditionalClause.Add("WHERE \"CH$ALIAS\" LIKE '%abc%'");</code>
		/// </param>
		/// <param name="orderByClause">
		/// An additional list of <b>ORDER BY</b> clauses to be included into the Query.
		/// The Query itself already has a number of <b>ORDER BY</b> clauses, but sometimes
		/// it is usefull to add some more details. Please mind to insert the complete
		/// syntax, including the <b>ORDER BY</b> identifier, and to escape all column
		/// names using double qoutes. As an example the following definition of
		/// <b>AdditionalOrder</b> is valid:<br/>
		/// <code>List&lt;string&gt; AdditionalOrder = new List&lt;string&gt;();</code><br/>
		/// <code>AdditionalOrder.Add("ORDER BY \"CH$ALIAS\" ASC");</code>
		/// </param>
		/// <param name="additionalParameter">
		/// A list of additional named parameters that are to be included into the query.<br/>
		/// For example query includes a <b>Where</b> definition like this: <br/>
		/// <code>
		/// 	AND ValidTime = :VALIDTIME
		/// </code><br/>
		/// Such a statement may be used to add specific search criteria to the standard
		/// query. As we are not able to anticipate such additional parameters, it is
		/// nessesary to transfer additinoal values using <b>AdditionalParameter</b> defined
		/// as a key/value pair.
		/// Such a structure would be defined this way:<br/>
		/// <code>Dictionary&lt;string, object&gt; AdditionalParameter = new Dictionary&lt;string, object&gt;();</code><br/>
		/// <code>AdditionalParameter.Add("VALIDTIME", 52);</code><br/>
		/// The key part of the structure :<b>"VALIDTIME"</b> is to be used within the query<br/>
		/// <code>
		/// , :VALIDTIME
		/// </code>
		/// </param>
		/// <param name="retrieveCount">
		/// Tells the Query to load the number of lines and column information from the 
		/// database. For more information please refer to the documentation of <b>QueryReqeust</b>
		/// and <b>QueryResult</b>.<br/>
		/// Default is <b>false</b>. When <b>false</b>, the column defintion and numer of rows
		/// are not loaded in order to increase the performance of the Query.
		/// </param>
		public static void Execute( int vanID, int taskID, string language, string country, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false ) {
			// Unlike the other methods, this one sets no MaxRecord, so the request keeps whatever
			// limit QueryRequest starts with instead of the 300 used elsewhere.
			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsDeliv.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsDeliv.QuerySqlVersion;

			queryRequ.AddParameter("vanID", vanID);
			queryRequ.AddParameter("taskID", taskID);
			queryRequ.AddParameter("language", language);
			queryRequ.AddParameter("country", country);
			queryRequ.RetrieveCount = retrieveCount;
			// Extra parameters are added after the four fixed ones. A key that repeats "vanID",
			// "taskID", "language" or "country" is passed to AddParameter a second time.
			if (additionalParameter != null)
			{
				foreach(KeyValuePair<string, object> keyValues in additionalParameter)
				{
					queryRequ.AddParameter(keyValues.Key, keyValues.Value);
				}
			}
			// Both clause lists are assigned as given. Null leaves the query with only its own
			// WHERE and ORDER BY.
			queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;

			// If handler is null, adding it leaves onResult unchanged, so only handling already
			// wired inside QueryRequest will see the result.
			queryRequ.onResult += handler;
			// Returns right after starting the query. Results only arrive through onResult.
			queryRequ.execute(null);
		}

		/// <summary>
		/// Returns one row parsed into T. T only has to derive from MOT.Sql.BaseClass, so callers
		/// may use another row type than this class.
		/// </summary>
		public static T GetSingleSynchronous<T> ( int vanID, int taskID, string language, string country, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false ) where T : MOT.Sql.BaseClass, new() {

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsDeliv.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsDeliv.QuerySqlVersion;

			queryRequ.AddParameter("vanID", vanID);
			queryRequ.AddParameter("taskID", taskID);
			queryRequ.AddParameter("language", language);
			queryRequ.AddParameter("country", country);
			if (additionalParameter != null)
			{
				foreach(KeyValuePair<string, object> keyValues in additionalParameter)
				{
					queryRequ.AddParameter(keyValues.Key, keyValues.Value);
				}
			}

			// At most two rows are fetched, so ParseSingleResult never gets more than two rows,
			// however many rows the extra WHERE clauses match.
			queryRequ.MaxRecord = 2;
			queryRequ.RetrieveCount = retrieveCount;
			queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;

			return 	QrWcTaskLogisticsDeliv.ParseSingleResult<T>( queryRequ.executeSync(null) );
		}

		/// <summary>
		/// Runs synchronously and blocks until the result is there. It is the same as the overload
		/// below with no cancellation token.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T> ( int vanID, int taskID, string language, string country, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false ) where T : MOT.Sql.BaseClass, new() {

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsDeliv.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsDeliv.QuerySqlVersion;

			queryRequ.AddParameter("vanID", vanID);
			queryRequ.AddParameter("taskID", taskID);
			queryRequ.AddParameter("language", language);
			queryRequ.AddParameter("country", country);
			if (additionalParameter != null)
			{
				foreach(KeyValuePair<string, object> keyValues in additionalParameter)
				{
					queryRequ.AddParameter(keyValues.Key, keyValues.Value);
				}
			}

			// A null maxRec means a 300-row limit. Any value passed, including 0, is used as it
			// is. For example, 50 returns at most 50 rows.
			queryRequ.MaxRecord = maxRec ?? 300;
			queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;
			queryRequ.RetrieveCount = retrieveCount;

			return 	QrWcTaskLogisticsDeliv.ParseResultList<T>( queryRequ.executeSync(null) );
		}

		/// <summary>
		/// The nullable token is handed to executeSync. A null token runs the query exactly like
		/// the overload above.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T> ( int vanID, int taskID, string language, string country, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false ) where T : MOT.Sql.BaseClass, new() {

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsDeliv.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsDeliv.QuerySqlVersion;

			queryRequ.AddParameter("vanID", vanID);
			queryRequ.AddParameter("taskID", taskID);
			queryRequ.AddParameter("language", language);
			queryRequ.AddParameter("country", country);
			if (additionalParameter != null)
			{
				foreach(KeyValuePair<string, object> keyValues in additionalParameter)
				{
					queryRequ.AddParameter(keyValues.Key, keyValues.Value);
				}
			}

			queryRequ.MaxRecord = maxRec ?? 300;
			queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;
			queryRequ.RetrieveCount = retrieveCount;

			return 	QrWcTaskLogisticsDeliv.ParseResultList<T>( queryRequ.executeSync( ct ) );
		}

        /// <summary>
        /// Fills the given collection when the query ends, and the call itself returns at once. The
        /// collection must be created by the caller beforehand.
        /// </summary>
        public static void GetListAsychrounous<T>(int vanID, int taskID, string language, string country, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new() 
        {
			// This check runs before any request is built, so a null collection never sends a
			// query.
			if (result == null)
				throw new Exception(MApplication.Translate ("DefineResultList", "Please define list to store result to."));

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsDeliv.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsDeliv.QuerySqlVersion;

			queryRequ.AddParameter("vanID", vanID);
			queryRequ.AddParameter("taskID", taskID);
			queryRequ.AddParameter("language", language);
			queryRequ.AddParameter("country", country);
			if (additionalParameter != null)
			{
				foreach(KeyValuePair<string, object> keyValues in additionalParameter)
				{
					queryRequ.AddParameter(keyValues.Key, keyValues.Value);
				}
			}
			queryRequ.MaxRecord = maxRec ?? 300;
            queryRequ.RetrieveCount = retrieveCount;
            queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;
			// The handler captures result, so the collection stays referenced until the query
			// completes.
			queryRequ.onResult += delegate(QueryResult qRes) {
				// If Init rejects the result, no rows are added and LoadingComplete is never
				// called.
				if (result.Init(qRes))
				{
					// Notifications are switched off while rows are added. Listeners then get one
					// NotifyCollectionChanged for the whole batch instead of one per row.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// RowCount comes from the query result. With retrieveCount false, the row
					// count is not loaded, so this value may not match the number of rows added.
					result.LoadingComplete(qRes.RowCount);
				}
			};

			queryRequ.execute(null);
		}

		/// <summary>
		/// Builds the same request as the list methods but neither runs it nor attaches a handler.
		/// The caller owns the request, its execution and its onResult handlers.
		/// </summary>
		public static QueryRequest GetQueryRequest(int vanID, int taskID, string language, string country, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsDeliv.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsDeliv.QuerySqlVersion;

			queryRequ.AddParameter("vanID", vanID);
			queryRequ.AddParameter("taskID", taskID);
			queryRequ.AddParameter("language", language);
			queryRequ.AddParameter("country", country);
			if (additionalParameter != null)
			{
				foreach(KeyValuePair<string, object> keyValues in additionalParameter)
				{
					queryRequ.AddParameter(keyValues.Key, keyValues.Value);
				}
			}
			queryRequ.MaxRecord = maxRec ?? 300;
			queryRequ.AdditionalClause = whereClause;
			queryRequ.AdditionalOrder = orderByClause;
			queryRequ.RetrieveCount = retrieveCount;

			return queryRequ;
		}
	}
}
