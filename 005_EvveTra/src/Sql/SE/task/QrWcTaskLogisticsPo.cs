using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;

namespace EvveTra.Sql.SE.task {
	/// <summary>
	/// Row type for the purchase-order query: each row carries the purchase-order and material ids,
	/// the material key and description, and the expected and received quantities for one van and
	/// task.
	/// </summary>
	public class QrWcTaskLogisticsPo : MOT.Sql.BaseClass {
    	/// <summary>
    	/// The query name and SQL version are sent with every request from this class. Changing
    	/// either one affects every method below.
    	/// </summary>
    	private const string Queryname        = "EvveTra.Sql.SE.task.QrWcTaskLogisticsPo";
    	private const int    QuerySqlVersion   = 1;

		public virtual string description {
			get { return MOT.Query.Deserializer.String( base.GetField("description") ); }
			set { base.SetField("description", value); }
		}

		public virtual int ExpectedQuantity {
			get { return MOT.Query.Deserializer.Int( base.GetField("ExpectedQuantity") ); }
			set { base.SetField("ExpectedQuantity", value); }
		}

		public virtual string MaterialKey {
			get { return MOT.Query.Deserializer.String( base.GetField("MaterialKey") ); }
			set { base.SetField("MaterialKey", value); }
		}

		public virtual int matId {
			get { return MOT.Query.Deserializer.Int( base.GetField("matId") ); }
			set { base.SetField("matId", value); }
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
		/// Executes <b>QrWcTaskLogisticsPo</b> as an asynchronous Query.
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
			// No MaxRecord is set here, unlike the list methods, which default to 300. The row
			// limit is whatever QueryRequest starts with.
			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsPo.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsPo.QuerySqlVersion;

			queryRequ.AddParameter("vanID", vanID);
			queryRequ.AddParameter("taskID", taskID);
			queryRequ.AddParameter("language", language);
			queryRequ.AddParameter("country", country);
			queryRequ.RetrieveCount = retrieveCount;
			// Caller parameters come after vanID, taskID, language and country. A duplicate key is
			// passed to AddParameter a second time.
			if (additionalParameter != null)
			{
				foreach(KeyValuePair<string, object> keyValues in additionalParameter)
				{
					queryRequ.AddParameter(keyValues.Key, keyValues.Value);
				}
			}
			queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;

			// A null handler adds nothing to onResult.
			queryRequ.onResult += handler;
			queryRequ.execute(null);
		}

		/// <summary>
		/// Parses at most one row into T, which can be any MOT.Sql.BaseClass type with a
		/// parameterless constructor.
		/// </summary>
		public static T GetSingleSynchronous<T> ( int vanID, int taskID, string language, string country, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false ) where T : MOT.Sql.BaseClass, new() {

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsPo.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsPo.QuerySqlVersion;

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

			// Limiting to two rows means ParseSingleResult sees two rows at most, whatever the
			// extra clauses match.
			queryRequ.MaxRecord = 2;
			queryRequ.RetrieveCount = retrieveCount;
			queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;

			return 	QrWcTaskLogisticsPo.ParseSingleResult<T>( queryRequ.executeSync(null) );
		}

		public static QueryList<T> GetListSynchrounous<T> ( int vanID, int taskID, string language, string country, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false ) where T : MOT.Sql.BaseClass, new() {

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsPo.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsPo.QuerySqlVersion;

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

			// maxRec null gives 300 rows at most. A passed value, even 0, is used unchanged.
			queryRequ.MaxRecord = maxRec ?? 300;
			queryRequ.AdditionalClause = whereClause;

			queryRequ.AdditionalOrder = orderByClause;
			queryRequ.RetrieveCount = retrieveCount;

			return 	QrWcTaskLogisticsPo.ParseResultList<T>( queryRequ.executeSync(null) );
		}

		/// <summary>
		/// Same as the overload above, except the nullable token goes to executeSync. Null behaves
		/// like no token.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T> ( int vanID, int taskID, string language, string country, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false ) where T : MOT.Sql.BaseClass, new() {

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsPo.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsPo.QuerySqlVersion;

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

			return 	QrWcTaskLogisticsPo.ParseResultList<T>( queryRequ.executeSync( ct ) );
		}

        /// <summary>
        /// Loads rows into the caller's collection once the query finishes. The method itself does
        /// not wait.
        /// </summary>
        public static void GetListAsychrounous<T>(int vanID, int taskID, string language, string country, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new() 
        {
			// Throws before the request exists, so nothing is sent when no collection is given.
			if (result == null)
				throw new Exception(MApplication.Translate ("DefineResultList", "Please define list to store result to."));

			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsPo.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsPo.QuerySqlVersion;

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
			queryRequ.onResult += delegate(QueryResult qRes) {
				// A false return from Init skips the whole fill, including LoadingComplete.
				if (result.Init(qRes))
				{
					// Rows are added with notifications off, then one NotifyCollectionChanged
					// covers all of them.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// The count passed here depends on retrieveCount. When false, the row count is
					// not loaded and may differ from the rows added.
					result.LoadingComplete(qRes.RowCount);
				}
			};

			queryRequ.execute(null);
		}

		/// <summary>
		/// Returns a configured but unexecuted request with no onResult handler. Running it and
		/// handling its result is up to the caller.
		/// </summary>
		public static QueryRequest GetQueryRequest(int vanID, int taskID, string language, string country, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			QueryRequest queryRequ = new QueryRequest();
			queryRequ.QueryID = QrWcTaskLogisticsPo.Queryname;
			queryRequ.SqlVersion = QrWcTaskLogisticsPo.QuerySqlVersion;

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
