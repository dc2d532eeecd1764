using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading;
namespace MOT.Sql.task.sync{
/// <summary>
/// MOT.Sql.task.sync.QrTaskSubStatusFsm
/// </summary>
public class QrTaskSubStatusFsm : BaseClass
{	private const String	Queryname = "FENTEVEX.Sql.task.sync.QrTaskSubStatusFsm";
	/// <summary>
	/// QuerySqlVersion goes with the query name in every request of this class.
	/// </summary>
	private const Int32 	QuerySqlVersion = 0;
	/// <summary>
	/// SourceSubStateName and DestinationSubStateName are strings taken straight from the row, so
	/// transitions are matched by name, not by id.
	/// </summary>
	public virtual String	DestinationSubStateName { get { return(MOT.Query.Deserializer.String(GetField("DestinationSubStateName"))); } set {SetField("DestinationSubStateName", value);} }
	public virtual Int32	Id { get { return(MOT.Query.Deserializer.Int(GetField("Id"))); } set {SetField("Id", value);} }
	public virtual Int32	master_id { get { return(MOT.Query.Deserializer.Int(GetField("master_id"))); } set {SetField("master_id", value);} }
	public virtual String	Name { get { return(MOT.Query.Deserializer.String(GetField("Name"))); } set {SetField("Name", value);} }
	public virtual String	SourceSubStateName { get { return(MOT.Query.Deserializer.String(GetField("SourceSubStateName"))); } set {SetField("SourceSubStateName", value);} }
	/// <summary>
	/// TaskStatus and TaskTypeId are read as non-nullable integers.
	/// </summary>
	public virtual Int32	TaskStatus { get { return(MOT.Query.Deserializer.Int(GetField("TaskStatus"))); } set {SetField("TaskStatus", value);} }
	public virtual Int32	TaskTypeId { get { return(MOT.Query.Deserializer.Int(GetField("TaskTypeId"))); } set {SetField("TaskTypeId", value);} }
	/// <summary>
	/// Execute this query. Signature
	/// </summary>
	/// <param name="handler">CallBack handler for Async exec. One parameter of type MOT.Query.QueryResult contains the result</param>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary<string,object> containing parameter used in a UpdateQuery</param>
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param>
	/// <remarks>
	///		Call example:
	///		<code>
	///		Execute();
	///		</code>
	/// </remarks>
	public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, bool retrieveCount=false)
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		qr.RetrieveCount = retrieveCount;
		// A null dictionary adds nothing; otherwise each entry is passed as a query parameter in
		// the dictionary's order.
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;

		// Adding a null handler leaves the event with no subscriber, so the query still runs and
		// no callback receives the result.
		qr.onResult += handler;
		qr.execute();
	}


	/// <summary>
	/// Shortcut syncrhonous execution
	/// </summary>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>
	/// The single result record
	/// </returns>
	public static T GetSingleSynchronous<T>(List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;

		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		// Two rows are fetched so that ParseSingleResult can tell a unique match from several
		// matches.
		qr.MaxRecord = 2;
		qr.RetrieveCount = retrieveCount;
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;

		return ParseSingleResult<T>(qr.executeSync());
	}


	/// <summary>
	/// Shortcut synchronous execution
	/// </summary>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>QueryList</returns>
	public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		// Without maxRec the limit falls back to NumRecordFetch.
		qr.MaxRecord = (maxRec ?? NumRecordFetch);
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;
		qr.RetrieveCount = retrieveCount;

		return ParseResultList<T>(qr.executeSync());
	}


	/// <summary>
	/// Shortcut synchronous execution
	/// </summary>
	/// <param name="ct">CancellationToken, Cancellation Token</param> 
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>QueryList</returns> 
	public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		qr.MaxRecord = (maxRec ?? NumRecordFetch);
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;
		qr.RetrieveCount = retrieveCount;

		// The cancellation token is passed on to executeSync, and it may be null.
		return ParseResultList<T>(qr.executeSync(ct));
	}


	/// <summary>
	/// Helper function to fetch list asynchronous 
	/// </summary>
	/// <param name="result">QueryObservableCollection, List to store result to</param>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>
	/// void
	/// </returns> 
	public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{
		// The collection is checked up front because it is the only place the asynchronous result
		// is delivered.
		if(result == null)
		{
			throw new System.Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
		}

		QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		if(additionalParameter != null)
		{
			foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		qr.MaxRecord = (maxRec ?? NumRecordFetch);
		qr.RetrieveCount = retrieveCount;
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;

		qr.onResult += (MOT.Query.QueryResult qRes) =>
		{
			if (result.Init(qRes))
			{
				// Notifications are turned off while the rows are added, then switched back on and
				// raised once for the whole batch.
				result.CollectionChangedActive = false;
				while (qRes.getNext())
				{
					result.Add(ParseResult<T>(qRes));
				}
				result.CollectionChangedActive = true;
				result.NotifyCollectionChanged();
				// RowCount comes from the query result, not from a count of the added rows.
				result.LoadingComplete(qRes.RowCount);
			}
		};
		// This returns at once, and the collection is filled later by the callback.
		qr.execute();
	}

	
	/// <summary>
	/// Returns a QueryRequest object for this query
	/// </summary>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>
	/// QueryRequest object
	/// </returns> 
	public static QueryRequest GetQueryRequest(List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		qr.MaxRecord = (maxRec ?? NumRecordFetch);
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;
		qr.RetrieveCount = retrieveCount;

		// The request is returned without being run, so the caller runs it when ready.
		return qr;
	}


}
}
