/*
 * Maps the MOT.Sql.sync.QrLanguage query to a row type with Country, Language and master_id
 * columns, plus static helpers that build and run that query. Every helper makes a new
 * QueryRequest with this class's query name and SQL version. It then adds any extra parameters,
 * where and order clauses and the count flag. Depending on the helper, the request runs
 * asynchronously into a handler or a caller's collection, runs synchronously and is parsed into T,
 * or is returned unexecuted. Column values live in named field slots read through GetField and
 * converted by Deserializer.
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
/// <date>11/10/30 10:37:23</date>
/// </summary>
public class QrLanguage : BaseClass
{
	/// <summary>
	/// QueryID for every request built here; all six static helpers depend on it.
	/// </summary>
	private const string Queryname = "MOT.Sql.sync.QrLanguage";
	/// <summary>
	/// Sent as SqlVersion together with the query name on each request.
	/// </summary>
	private const int     QuerySqlVersion = 0;

	/// <summary>
	/// Values are stored under the string literal, not the property name. Editing the literal
	/// changes which field slot is read and written.
	/// </summary>
	public virtual string Country {
		get { return Deserializer.String(GetField("Country")); }
		set { SetField("Country", value); }
	}

	public virtual string Language {
		get { return Deserializer.String(GetField("Language")); }
		set { SetField("Language", value); }
	}

	/// <summary>
	/// Converted with Deserializer.Int, so the property is a plain int and never null.
	/// </summary>
	public virtual int master_id {
		get { return Deserializer.Int(GetField("master_id")); }
		set { SetField("master_id", value); }
	}


	/// <summary>
	/// Starts the query and returns without waiting; results reach the caller only through handler.
	/// MaxRecord is left unset, so the row cap is whatever QueryRequest starts with, not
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
		// A null dictionary skips this step. Otherwise each key and value is handed to
		// AddParameter in enumeration order.
		if (additionalParameter != null)
			foreach (KeyValuePair<string, object> p in additionalParameter)
				query.AddParameter(p.Key, p.Value);
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        // Adding a null handler leaves the event unchanged, so the query still runs but nobody
        // receives its rows.
        query.onResult                      += handler;

		query.execute();
	}

	/// <summary>
	/// Runs the query on the calling thread through executeSync and returns what ParseSingleResult
	/// yields for T.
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
		
        // Two rows are the cap, so a second matching row still reaches ParseSingleResult when the
        // clauses do not pick out a single row.
        query.MaxRecord                     = 2;
        query.RetrieveCount                 = retrieveCount;
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;

        return ParseSingleResult<T>(query.executeSync());
    }

    /// <summary>
    /// Blocking list fetch limited by maxRec or, when maxRec is null, by NumRecordFetch. For
    /// example, maxRec 10 limits it to 10 rows.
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

  		// The null-coalescing fallback means an explicit maxRec always overrides NumRecordFetch.
  		query.MaxRecord                     = maxRec ?? NumRecordFetch; 
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        query.RetrieveCount                 = retrieveCount;

        return ParseResultList<T>(query.executeSync());
    }

    /// <summary>
    /// Variant that passes ct to executeSync; every other setting is built exactly as in the
    /// overload without a token.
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
	/// Returns as soon as execute is called; the caller's collection is filled later, inside the
	/// onResult callback.
	/// </summary>
	public static void GetListAsychrounous<T>(QueryObservableCollection<T>                  result,
                                              List<string>                           whereClause  = null,
                                              List<string>                           orderByClause= null,
                                              Dictionary<string, object>             additionalParameter = null,
                                              int?                                   maxRec = null,
                                              bool                                   retrieveCount = false)
                                                                                where T : BaseClass, new()
	{
		// Rejects a null collection up front with a translated message, before any request is
		// built.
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
		// The callback captures result, so that same collection object receives the rows whenever
		// the query completes.
		query.onResult                      += (qRes =>
		{                                                                                                                                
			// Rows are added only when Init accepts the result; otherwise nothing in this block
			// runs, including LoadingComplete.
			if (result.Init(qRes))                                                                                                       
			{                                                                                                                            
				// Notifications stay off while rows are appended and are turned back on before a
				// single NotifyCollectionChanged call.
				result.CollectionChangedActive = false;
				while (qRes.getNext())                                                                                                   
					result.Add(ParseResult<T>(qRes));                                                                      
				result.CollectionChangedActive = true;
				result.NotifyCollectionChanged();
				
				// Last step, after the notification, passing the row count the result reports.
				result.LoadingComplete(qRes.RowCount);
			}                                                                                                                            
		});

		query.execute();
	}

	/// <summary>
	/// Builds the same request as the other helpers but attaches no handler and does not execute
	/// it; the caller must do both.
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
		
        // Same cap rule as the list helpers: maxRec if given, otherwise NumRecordFetch.
        query.MaxRecord                     = maxRec ?? NumRecordFetch;
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        query.RetrieveCount                 = retrieveCount;
		return query;
	}
}

}
