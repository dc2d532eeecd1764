using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading;
namespace MOT.Sql.task.sync{
/// <summary>
/// MOT.Sql.task.sync.QrTaskRequiredService
/// -- Retrieves tasks that need to be automatically created (Required services) 
/// </summary>
public class QrTaskRequiredService : BaseClass
{	private const String	Queryname = "FENTEVEX.Sql.task.sync.QrTaskRequiredService";
	/// <summary>
	/// QuerySqlVersion is sent with every request next to the query name, so the request names both
	/// the stored query and its SQL version; all methods of this class read it from here.
	/// </summary>
	private const Int32 	QuerySqlVersion = 0;
	/// <summary>
	/// Every property reads and writes the row field of the same name through GetField and
	/// SetField, so renaming a property without changing its string breaks the link to the query
	/// column.
	/// </summary>
	public virtual bool	Active { get { return(MOT.Query.Deserializer.Boolean(GetField("Active"))); } set {SetField("Active", value);} }
	public virtual Int32	BaseTimeQuantity { get { return(MOT.Query.Deserializer.Int(GetField("BaseTimeQuantity"))); } set {SetField("BaseTimeQuantity", value);} }
	/// <summary>
	/// BaseTimeQuantityN uses the nullable reader, so a missing value stays null instead of turning
	/// into a number as in BaseTimeQuantity.
	/// </summary>
	public virtual Int32?	BaseTimeQuantityN { get { return(MOT.Query.Deserializer.NullableInt(GetField("BaseTimeQuantityN"))); } set {SetField("BaseTimeQuantityN", value);} }
	public virtual String	CustomerGroup { get { return(MOT.Query.Deserializer.String(GetField("CustomerGroup"))); } set {SetField("CustomerGroup", value);} }
	public virtual String	CustomerMainGroup { get { return(MOT.Query.Deserializer.String(GetField("CustomerMainGroup"))); } set {SetField("CustomerMainGroup", value);} }
	public virtual String	CustomerSubGroup { get { return(MOT.Query.Deserializer.String(GetField("CustomerSubGroup"))); } set {SetField("CustomerSubGroup", value);} }
	public virtual String	Description { get { return(MOT.Query.Deserializer.String(GetField("Description"))); } set {SetField("Description", value);} }
	public virtual String	ExternalRef { get { return(MOT.Query.Deserializer.String(GetField("ExternalRef"))); } set {SetField("ExternalRef", value);} }
	public virtual Int32	Id { get { return(MOT.Query.Deserializer.Int(GetField("Id"))); } set {SetField("Id", value);} }
	public virtual String	Key { get { return(MOT.Query.Deserializer.String(GetField("Key"))); } set {SetField("Key", value);} }
	public virtual Int32	master_id { get { return(MOT.Query.Deserializer.Int(GetField("master_id"))); } set {SetField("master_id", value);} }
	public virtual String	PriceCurrency { get { return(MOT.Query.Deserializer.String(GetField("PriceCurrency"))); } set {SetField("PriceCurrency", value);} }
	public virtual Int32	Quantity { get { return(MOT.Query.Deserializer.Int(GetField("Quantity"))); } set {SetField("Quantity", value);} }
	public virtual String	ServiceMasterDescription { get { return(MOT.Query.Deserializer.String(GetField("ServiceMasterDescription"))); } set {SetField("ServiceMasterDescription", value);} }
	public virtual Int32	ServiceMasterId { get { return(MOT.Query.Deserializer.Int(GetField("ServiceMasterId"))); } set {SetField("ServiceMasterId", value);} }
	public virtual String	Type { get { return(MOT.Query.Deserializer.String(GetField("Type"))); } set {SetField("Type", value);} }
	public virtual String	UnitOfMeasure { get { return(MOT.Query.Deserializer.String(GetField("UnitOfMeasure"))); } set {SetField("UnitOfMeasure", value);} }
	/// <summary>
	/// UnitPrice and UnitPrice2 are read as strings, so any numeric parsing or currency handling is
	/// up to the caller.
	/// </summary>
	public virtual String	UnitPrice { get { return(MOT.Query.Deserializer.String(GetField("UnitPrice"))); } set {SetField("UnitPrice", value);} }
	public virtual String	UnitPrice2 { get { return(MOT.Query.Deserializer.String(GetField("UnitPrice2"))); } set {SetField("UnitPrice2", value);} }
	/// <summary>
	/// REPORTEDQUANTITY is nullable, so callers must handle a null alongside the non-nullable
	/// Quantity.
	/// </summary>
	public virtual Int32?	REPORTEDQUANTITY { get { return(MOT.Query.Deserializer.NullableInt(GetField("REPORTEDQUANTITY"))); } set {SetField("REPORTEDQUANTITY", value);} }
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
		// Queryname selects which stored query the request runs; every method here sets it first.
		qr.QueryID = Queryname;
		qr.SqlVersion = QuerySqlVersion;
		qr.RetrieveCount = retrieveCount;
		// A null dictionary adds no parameters; a key given twice is passed to AddParameter twice,
		// and what that does depends on AddParameter.
		if(additionalParameter != null)
		{	foreach (KeyValuePair<string, object> entry in additionalParameter){
						qr.AddParameter(entry.Key, entry.Value);
			}
		}
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;

		// With the default null handler, adding null to the event leaves it without a subscriber,
		// so the query runs and its result is not delivered to any callback.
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

		// MaxRecord 2 fetches one row more than needed, which leaves room for ParseSingleResult to
		// see whether the query matched more than one row.
		qr.MaxRecord = 2;
		qr.RetrieveCount = retrieveCount;
		qr.AdditionalClause = whereClause;
		qr.AdditionalOrder = orderByClause;

		// This blocks the calling thread until the query returns.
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

		// Without maxRec the limit falls back to NumRecordFetch, the default shared by the list
		// methods.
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

		// The token is passed on as is, and null is allowed because the parameter is nullable.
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
		// The callback fills the given collection, so it must exist before the query starts and is
		// checked here, before any request is built.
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
			// Rows are added only when Init accepts the result; otherwise the collection is left
			// as Init set it and LoadingComplete is not called.
			if (result.Init(qRes))
			{
				// Change notifications stay off while rows are added, so listeners get one
				// NotifyCollectionChanged after the whole batch instead of one per row.
				result.CollectionChangedActive = false;
				while (qRes.getNext())
				{
					result.Add(ParseResult<T>(qRes));
				}
				result.CollectionChangedActive = true;
				result.NotifyCollectionChanged();
				// LoadingComplete gets RowCount from the result, which is separate from the number
				// of rows added in the loop.
				result.LoadingComplete(qRes.RowCount);
			}
		};
		// This returns at once, and the collection fills in later when the result arrives.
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

		// The request is returned without being run, so the caller can change it further and runs
		// it alone.
		return qr;
	}


}
}
