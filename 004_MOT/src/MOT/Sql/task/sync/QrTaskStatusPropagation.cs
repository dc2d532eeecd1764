using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading;
namespace MOT.Sql.task.sync{
/// <summary>
/// MOT.Sql.task.sync.QrTaskStatusPropagation
/// -- Checks if a task has its relations updated status
/// </summary>
public class QrTaskStatusPropagation : BaseClass
{	private const String	Queryname = "FENTEVEX.Sql.task.sync.QrTaskStatusPropagation";
	/// <summary>
	/// QuerySqlVersion is sent next to the query name in every request this class builds.
	/// </summary>
	private const Int32 	QuerySqlVersion = 0;
	public virtual Int32	ActionType { get { return(MOT.Query.Deserializer.Int(GetField("ActionType"))); } set {SetField("ActionType", value);} }
	/// <summary>
	/// ChildStatus and FatherStatus are plain integers read through the non-nullable reader, so
	/// their meaning comes from the stored query.
	/// </summary>
	public virtual Int32	ChildStatus { get { return(MOT.Query.Deserializer.Int(GetField("ChildStatus"))); } set {SetField("ChildStatus", value);} }
	public virtual Int32	FatherStatus { get { return(MOT.Query.Deserializer.Int(GetField("FatherStatus"))); } set {SetField("FatherStatus", value);} }
	public virtual Int32	Sequence { get { return(MOT.Query.Deserializer.Int(GetField("Sequence"))); } set {SetField("Sequence", value);} }
	/// <summary>
	/// Execute this query. Signature
	/// </summary>
	/// <param name="updateDt">DateTime</param>
	/// <param name="handler">CallBack handler for Async exec. One parameter of type MOT.Query.QueryResult contains the result</param>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary<string,object> containing parameter used in a UpdateQuery</param>
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param>
	/// <remarks>
	///		Call example:
	///		<code>
	///		Execute(updateDt);
	///		</code>
	/// </remarks>
	public static void Execute(DateTime updateDt, MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, bool retrieveCount=false)
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		// updateDt is added before the caller's extra parameters, so it is always a parameter of
		// this query; whether an extra entry also named "updateDt" replaces it depends on
		// AddParameter.
		qr.AddParameter("updateDt", updateDt);
		qr.RetrieveCount = retrieveCount;
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;

		// A null handler subscribes nothing, so the query still runs but its result is not
		// delivered to any callback.
		qr.onResult += handler;
		qr.execute();
	}


	/// <summary>
	/// Shortcut syncrhonous execution
	/// </summary>
	/// <param name="updateDt">DateTime</param>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>
	/// The single result record
	/// </returns>
	public static T GetSingleSynchronous<T>(DateTime updateDt, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		qr.AddParameter("updateDt", updateDt);

		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		// Two rows are asked for so that ParseSingleResult can see whether more than one row came
		// back.
		qr.MaxRecord = 2;
		qr.RetrieveCount = retrieveCount;
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;

		return ParseSingleResult<T>(qr.executeSync());
	}


	/// <summary>
	/// Shortcut synchronous execution
	/// </summary>
	/// <param name="updateDt">DateTime</param>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>QueryList</returns>
	public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(DateTime updateDt, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		qr.AddParameter("updateDt", updateDt);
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
	/// <param name="updateDt">DateTime</param>
	/// <param name="ct">CancellationToken, Cancellation Token</param> 
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>QueryList</returns> 
	public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(DateTime updateDt, CancellationToken? ct, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		qr.AddParameter("updateDt", updateDt);
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		qr.MaxRecord = (maxRec ?? NumRecordFetch);
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;
		qr.RetrieveCount = retrieveCount;

		// The cancellation token goes to executeSync, and a null token is accepted by the nullable
		// parameter.
		return ParseResultList<T>(qr.executeSync(ct));
	}


	/// <summary>
	/// Helper function to fetch list asynchronous 
	/// </summary>
	/// <param name="updateDt">DateTime</param>
	/// <param name="result">QueryObservableCollection, List to store result to</param>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>
	/// void
	/// </returns> 
	public static void GetListAsychrounous<T>(DateTime updateDt, ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)  where T : MOT.Sql.BaseClass, new()
	{
		// The collection is checked before the request is built, because the callback writes into
		// it.
		if(result == null)
		{
			throw new System.Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
		}

		QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		qr.AddParameter("updateDt", updateDt);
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
			// If Init refuses the result, no rows are added and LoadingComplete is not called.
			if (result.Init(qRes))
			{
				// Notifications are turned off during the loop and back on afterwards, so
				// listeners get one change notification for the whole batch.
				result.CollectionChangedActive = false;
				while (qRes.getNext())
				{
					result.Add(ParseResult<T>(qRes));
				}
				result.CollectionChangedActive = true;
				result.NotifyCollectionChanged();
				result.LoadingComplete(qRes.RowCount);
			}
		};
		// This returns before any row arrives, and the collection is filled from the result
		// callback.
		qr.execute();
	}

	
	/// <summary>
	/// Returns a QueryRequest object for this query
	/// </summary>
	/// <param name="updateDt">DateTime</param>
	/// <param name="whereClause">List of strings containing new WHERE clause, the clause should begin with a '&' as this are appended after the <c>dynamicWhere</c> statement</param>
	/// <param name="orderByClause">List with ORDER BY clause elements</param>
	/// <param name="additionalParameter">Dictionary containing parameter used in a UpdateQuery</param>
	/// <param name="maxRec">Int, Number of records to fetch</param> 
	/// <param name="retrieveCount">Boolean, if Query result count should be retrieved as well</param> 
	/// <returns>
	/// QueryRequest object
	/// </returns> 
	public static QueryRequest GetQueryRequest(DateTime updateDt, List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string, object> additionalParameter=null, Int32? maxRec=null, bool retrieveCount=false)
	{	QueryRequest qr = new QueryRequest();
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		// updateDt is bound on the returned request too, so running it later uses the same date
		// parameter.
		qr.AddParameter("updateDt", updateDt);
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}

		qr.MaxRecord = (maxRec ?? NumRecordFetch);
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;
		qr.RetrieveCount = retrieveCount;

		// The request is only built here, and running it is left to the caller.
		return qr;
	}


}
}
