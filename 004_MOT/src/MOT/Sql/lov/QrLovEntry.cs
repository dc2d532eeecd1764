/*
 * Wraps one row of the list-of-values query as a typed object, and provides static helpers that
 * build and run that query. Each property reads a named field from the BaseClass field store
 * through GetField, converts it with Deserializer, and writes it back through SetField under the
 * same name. Every helper builds a QueryRequest from Queryname and QuerySqlVersion and adds
 * maxHash before any extra parameters. It then runs the request asynchronously, runs it
 * synchronously and parses the rows into T, or returns it without running it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EvviRel;
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.lov{ 
	   public class QrLovEntry: BaseClass
	   {
		   /// <summary>
		   /// Sent as QueryID by all five helpers; it is the namespace-qualified class name.
		   /// </summary>
		   private const string Queryname = "MOT.Sql.lov.QrLovEntry";
		   /// <summary>
		   /// Sent as SqlVersion by every helper, so changing it moves all call paths at once.
		   /// </summary>
		   private const int QuerySqlVersion = 0;
		   /// <summary>
		   /// The getter and setter share one key string, so renaming the field means changing
		   /// both.
		   /// </summary>
		   public virtual string AdditionalInfo
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AdditionalInfo"));
				}
		 		set
		   		{
			 		SetField("AdditionalInfo", value);
				}
		  	}
		   public virtual string Code
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("Code"));
				}
		 		set
		   		{
			 		SetField("Code", value);
				}
		  	}
		   /// <summary>
		   /// Read through Deserializer.NullableInt, whereas GroupId and Id use Deserializer.Int
		   /// and are not nullable.
		   /// </summary>
		   public virtual int? FatherId
		   {
		  		get
		   		{
		 			return Deserializer.NullableInt(this.GetField("FatherId"));
				}
		 		set
		   		{
			 		SetField("FatherId", value);
				}
		  	}
		   public virtual int GroupId
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("GroupId"));
				}
		 		set
		   		{
			 		SetField("GroupId", value);
				}
		  	}
		   public virtual int Id
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("Id"));
				}
		 		set
		   		{
			 		SetField("Id", value);
				}
		  	}
		   public virtual int? RestrictionCode
		   {
		  		get
		   		{
		 			return Deserializer.NullableInt(this.GetField("RestrictionCode"));
				}
		 		set
		   		{
			 		SetField("RestrictionCode", value);
				}
		  	}
		   public virtual int ShowSequence
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("ShowSequence"));
				}
		 		set
		   		{
			 		SetField("ShowSequence", value);
				}
		  	}
		   public virtual string Text
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("Text"));
				}
		 		set
		   		{
			 		SetField("Text", value);
				}
		  	}
		   /// <summary>
		   /// Runs the query asynchronously, and results reach the caller only through handler,
		   /// which is attached to onResult before execute is called. MaxRecord is not set here,
		   /// unlike the list helpers, so it keeps whatever QueryRequest starts with. Adding a null
		   /// handler subscribes nothing, so the query still runs but its result goes nowhere.
		   /// </summary>
		   public static void Execute(int maxHash, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, 
		   	List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null , bool retrieveCount = false)
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("maxHash", maxHash);
		   	query.RetrieveCount = retrieveCount;
			// Extra parameters are added after maxHash, in dictionary enumeration order; a null
			// dictionary adds none.
			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
			}
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		   	query.onResult += handler;
			query.execute();
		   }
		   /// <summary>
		   /// Blocks on executeSync and lets ParseSingleResult turn the returned rows into one T.
		   /// </summary>
		   public static T GetSingleSynchronous<T>(int maxHash, 
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("maxHash", maxHash);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}

			// Two rows are requested rather than one, so the result passed to ParseSingleResult
			// can show that more than one row matched.
			query.MaxRecord = 2;
		 	query.RetrieveCount = retrieveCount;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
			return BaseClass.ParseSingleResult<T>(query.executeSync());
		   }
		   public static QueryList<T> GetListSynchrounous<T>(int maxHash,
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("maxHash", maxHash);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	// The row cap is maxRec when it is given, otherwise the inherited NumRecordFetch. For
		   	// example, maxRec 50 caps the fetch at 50, and null falls back to NumRecordFetch.
		   	query.MaxRecord = maxRec??NumRecordFetch;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		 	query.RetrieveCount = retrieveCount;
		   	return BaseClass.ParseResultList<T>(query.executeSync());
		   }
		   public static QueryList<T> GetListSynchrounous<T>(int maxHash, CancellationToken? ct,
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null , bool retrieveCount = false) where T : BaseClass, new()
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("maxHash", maxHash);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	query.MaxRecord = maxRec??NumRecordFetch;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		 	query.RetrieveCount = retrieveCount;
		   	// The only difference from the overload above is that the optional token is passed to
		   	// executeSync.
		   	return BaseClass.ParseResultList<T>(query.executeSync(ct));
		   }
	   		/// <summary>
	   		/// Returns before any rows arrive; the caller-owned collection is filled later, inside
	   		/// the onResult callback.
	   		/// </summary>
	   		public static void GetListAsychrounous<T>(int maxHash, QueryObservableCollection<T> result,
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		   {

		   	// Fails before a request is built, so no query is sent without a collection to receive
		   	// its rows.
		   	if (result == null)
		   	{
		   		throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
		   	}

		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("maxHash", maxHash);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	query.MaxRecord = maxRec??NumRecordFetch;
		 	query.RetrieveCount = retrieveCount;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		   	query.onResult += (QueryResult qRes) =>
			{
				// Rows are loaded only when Init accepts the result.
				if (result.Init(qRes))
				{
					// The flag is off while every row is added and back on before one explicit
					// NotifyCollectionChanged call. Keep this order when changing the loop.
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
			query.execute();
		   }
	   		/// <summary>
	   		/// Builds the same request as the list helpers but does not run it; the caller executes
	   		/// or further configures it.
	   		/// </summary>
	   		public static QueryRequest GetQueryRequest(int maxHash,
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		   {

		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		    query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("maxHash", maxHash);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	query.MaxRecord = maxRec??NumRecordFetch;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		   	query.RetrieveCount = retrieveCount;
		   	return query;
		   }

         
  }
}
