/*
 * Represents rows of the MOT.Sql.sync.QrMaterialAssortment query, which has three long id columns
 * and three text columns. Static helpers build and run that query. Every helper creates a new
 * QueryRequest carrying this class's query name and SQL version, then copies in optional
 * parameters, where and order clauses and the count flag. The request is then run asynchronously
 * into a handler or a caller's collection, run synchronously and parsed into T, or returned
 * unexecuted. Column values are read from and written to named field slots through GetField and
 * SetField and converted by Deserializer.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using MOT.Query;

using EvviRel.AppBase;

using ch.evvirel.mlogistics.core;



namespace MOT.Sql.sync
{
/// <summary>
/// <para>generated</para>
/// <date>11/09/21 13:55:38</date>
/// </summary>
public class QrMaterialAssortment : BaseClass
{
	/// <summary>
	/// QueryID set on every request from the six static helpers, so it decides which query all of
	/// them run.
	/// </summary>
	private const string Queryname = "MOT.Sql.sync.QrMaterialAssortment";
	/// <summary>
	/// Passed as SqlVersion next to the query name on each request.
	/// </summary>
	private const int     QuerySqlVersion = 0;

	/// <summary>
	/// Id columns here go through Deserializer.Long and are typed long, unlike the int columns of
	/// the other row classes in this namespace.
	/// </summary>
	public virtual long ASSORTMENT_ID {
		get { return Deserializer.Long(GetField("ASSORTMENT_ID")); }
		set { SetField("ASSORTMENT_ID", value); }
	}

	/// <summary>
	/// Text columns go through Deserializer.String; the literal passed to GetField and SetField is
	/// the slot key, not the property name.
	/// </summary>
	public virtual string CODE {
		get { return Deserializer.String(GetField("CODE")); }
		set { SetField("CODE", value); }
	}

	public virtual string DESCR {
		get { return Deserializer.String(GetField("DESCR")); }
		set { SetField("DESCR", value); }
	}

	public virtual string DESCR_TMP {
		get { return Deserializer.String(GetField("DESCR_TMP")); }
		set { SetField("DESCR_TMP", value); }
	}

	public virtual long ID {
		get { return Deserializer.Long(GetField("ID")); }
		set { SetField("ID", value); }
	}

	public virtual long MATERIAL_ID {
		get { return Deserializer.Long(GetField("MATERIAL_ID")); }
		set { SetField("MATERIAL_ID", value); }
	}


	/// <summary>
	/// Fire-and-forget run: it builds the request, attaches handler and calls execute without
	/// waiting. No MaxRecord is set, so the default cap of QueryRequest applies rather than
	/// NumRecordFetch.
	/// </summary>
	public static void Execute(QueryExecutionCompletedEventHandler    handler      = null,
                               List<string>                           whereClause  = null,
                               List<string>                           orderByClause= null,
                               Dictionary<string, object>             additionalParameter = null,
                               bool                                   retrieveCount = false)
	{
		QueryRequest  query = new QueryRequest();
		query.QueryID                       = Queryname;
		query.SqlVersion                    = QuerySqlVersion; 
		
        query.RetrieveCount                 = retrieveCount;
		// Each entry of a non-null dictionary becomes one AddParameter call, in enumeration order;
		// a null dictionary adds nothing.
		if (additionalParameter != null)
			foreach (KeyValuePair<string, object> p in additionalParameter)
				query.AddParameter(p.Key, p.Value);
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        // The handler is registered before execute; a null handler is accepted by the event but
        // leaves the result unobserved.
        query.onResult                      += handler;

		query.execute();
	}

	/// <summary>
	/// Blocking single-row helper: executeSync waits for the result, and ParseSingleResult turns it
	/// into one T.
	/// </summary>
	public static T GetSingleSynchronous<T>(List<string>                           whereClause  = null,
                                            List<string>                           orderByClause= null,
                                            Dictionary<string, object>             additionalParameter = null,
                                            bool                                   retrieveCount = false)
                                                                                where T : BaseClass, new()
    {
        QueryRequest  query = new QueryRequest();
		query.QueryID                       = Queryname;
		query.SqlVersion                    = QuerySqlVersion;
        
		if (additionalParameter != null)
			foreach (KeyValuePair<string, object> p in additionalParameter)
				query.AddParameter(p.Key, p.Value);
		
        // A cap of two instead of one lets a second match, if there is one, reach
        // ParseSingleResult.
        query.MaxRecord                     = 2;
        query.RetrieveCount                 = retrieveCount;
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;

        return ParseSingleResult<T>(query.executeSync());
    }

    /// <summary>
    /// Blocking list fetch whose T only needs to derive from BaseClass and have a parameterless
    /// constructor.
    /// </summary>
    public static QueryList<T> GetListSynchrounous<T>(List<string>                           whereClause  = null,
                                                 List<string>                           orderByClause= null,
                                                 Dictionary<string, object>             additionalParameter = null,
                                                 int?                                   maxRec = null,
                                                 bool                                   retrieveCount = false)
                                                                                where T : BaseClass, new()
	{
		QueryRequest  query = new QueryRequest();
		query.QueryID                       = Queryname;
		query.SqlVersion                    = QuerySqlVersion;
		if (additionalParameter != null)
			foreach (KeyValuePair<string, object> p in additionalParameter)
				query.AddParameter(p.Key, p.Value);

  		// maxRec 25 caps the fetch at 25 rows; leaving it null uses NumRecordFetch instead.
  		query.MaxRecord                     = maxRec ?? NumRecordFetch; 
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        query.RetrieveCount                 = retrieveCount;

        return ParseResultList<T>(query.executeSync());
    }

    /// <summary>
    /// Identical to the token-free overload except that ct is handed to executeSync, null included.
    /// </summary>
    public static QueryList<T> GetListSynchrounous<T>(CancellationToken?                      ct,
                                                      List<string>                           whereClause  = null,
                                                      List<string>                           orderByClause= null,
                                                      Dictionary<string, object>             additionalParameter = null,
                                                      int?                                   maxRec = null,
                                                      bool                                   retrieveCount = false)
                                                                                where T : BaseClass, new()
    {
        QueryRequest  query = new QueryRequest();
        query.QueryID = Queryname;
        query.SqlVersion = QuerySqlVersion;
        if (additionalParameter != null)
            foreach (KeyValuePair<string, object> p in additionalParameter)
                query.AddParameter(p.Key, p.Value);

        query.MaxRecord = maxRec ?? NumRecordFetch;
        query.AdditionalClause = whereClause;
        query.AdditionalOrder = orderByClause;
        query.RetrieveCount = retrieveCount;

        return ParseResultList<T>(query.executeSync(ct));
    }

	/// <summary>
	/// Fills the caller's collection in the result callback and returns right after execute, before
	/// any rows exist.
	/// </summary>
	public static void GetListAsychrounous<T>(QueryObservableCollection<T>                  result,
                                              List<string>                           whereClause  = null,
                                              List<string>                           orderByClause= null,
                                              Dictionary<string, object>             additionalParameter = null,
                                              int?                                   maxRec = null,
                                              bool                                   retrieveCount = false)
                                                                                where T : BaseClass, new()
	{
		// A null collection throws immediately with a translated message, so no request is created
		// or started.
		if (result == null)
		{
			throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
		}
      

		QueryRequest  query = new QueryRequest();
		query.QueryID                       = Queryname;
		query.SqlVersion                    = QuerySqlVersion;
		if (additionalParameter != null)
			foreach (KeyValuePair<string, object> p in additionalParameter)
				query.AddParameter(p.Key, p.Value);
		
        query.MaxRecord = maxRec ?? NumRecordFetch;
		query.RetrieveCount                 = retrieveCount;
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
		// The callback closes over result; the rows land in that collection whenever the query
		// finishes.
		query.onResult                      += (qRes =>
		{                                                                                                                                
			// Init decides whether this result is applied; if it returns false, no rows are added
			// and LoadingComplete is skipped.
			if (result.Init(qRes))                                                                                                       
			{                                                                                                                            
				// CollectionChangedActive is off for the whole append loop and back on before
				// NotifyCollectionChanged, which runs once after all rows are added.
				result.CollectionChangedActive = false;
				while (qRes.getNext())                                                                                                   
					result.Add(ParseResult<T>(qRes));                                                                      
				result.CollectionChangedActive = true;
				result.NotifyCollectionChanged();
				
				// Runs last, once the rows are in and the notification has fired, passing the
				// result's RowCount.
				result.LoadingComplete(qRes.RowCount);
			}                                                                                                                            
		});

		query.execute();
	}

	/// <summary>
	/// Returns the fully configured request without a handler and without running it, leaving
	/// execution to the caller.
	/// </summary>
	public static QueryRequest GetQueryRequest(List<string>                           whereClause  = null,
                                               List<string>                           orderByClause= null,
                                               Dictionary<string, object>             additionalParameter = null,
                                               int?                                   maxRec = null,
                                               bool                                   retrieveCount = false)
	{
		QueryRequest  query = new QueryRequest();
		query.QueryID                       = Queryname;
		query.SqlVersion                    = QuerySqlVersion; 
		
		if (additionalParameter != null)
			foreach (KeyValuePair<string, object> p in additionalParameter)
				query.AddParameter(p.Key, p.Value);
		
        // maxRec overrides NumRecordFetch when given, the same rule as in the list helpers.
        query.MaxRecord                     = maxRec ?? NumRecordFetch;
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        query.RetrieveCount                 = retrieveCount;
		return query;
	}
}

}
