/*
 * Wraps the named server query MOT.Sql.sync.QrInventoryTask as a row type plus static helpers that
 * build and run that query. Each helper creates a fresh QueryRequest and stamps it with the query
 * name and SQL version. It then copies in any extra parameters, where and order clauses and the
 * count flag. Depending on the helper, the request runs asynchronously into a handler or a
 * caller's collection, runs synchronously and is parsed into T, or is returned unexecuted. An
 * instance holds one result row: every column property reads and writes a named slot through
 * GetField and SetField and converts it with Deserializer. Integer constants name the type and
 * status codes, and two read-only properties turn id, description and type into display text.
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
/// <date>13/03/06 18:14:54</date>
/// </summary>
public class QrInventoryTask : BaseClass, IInventoryTask
{
	/// <summary>
	/// QueryID sent on every request this class builds. All six static helpers read it, so changing
	/// it retargets every one of them at once.
	/// </summary>
	private const string Queryname = "MOT.Sql.sync.QrInventoryTask";
	/// <summary>
	/// Sent as SqlVersion alongside the query name on every request built here.
	/// </summary>
	private const int     QuerySqlVersion = 0;

    /// <summary>
    /// Backing store for FixedPlaceLayoutDictionary; it stays null until that property is first
    /// read.
    /// </summary>
    private Dictionary<int, string> _fixedPlaceLayoutDictionary;

	/// <summary>
	/// Codes compared against Type in TaskTypeDescription; any other value takes the default branch
	/// there.
	/// </summary>
	public const int TYPE_FULL = 10;
	public const int TYPE_PARTIAL = 20;

	/// <summary>
	/// Integer codes for the Status column. Nothing in this class compares Status with them, so
	/// they only give callers shared names for stored values.
	/// </summary>
	public const int STATUS_NEW = 10;
	public const int STATUS_EXECUTING = 20;
	public const int STATUS_DONE = 30;
	public const int STATUS_ABORTED = 210;

	/// <summary>
	/// The only nullable column here: it is read through Deserializer.NullableInt and typed int?,
	/// so callers must handle null.
	/// </summary>
	public virtual int? BoId {
		get { return Deserializer.NullableInt(GetField("BoId")); }
		set { SetField("BoId", value); }
	}

	/// <summary>
	/// The string literal, not the property name, is the key into GetField and SetField. Changing
	/// the literal changes which field slot is read and written.
	/// </summary>
	public virtual string Description {
		get { return Deserializer.String(GetField("Description")); }
		set { SetField("Description", value); }
	}

	public virtual int master_id {
		get { return Deserializer.Int(GetField("master_id")); }
		set { SetField("master_id", value); }
	}

	public virtual int SlId {
		get { return Deserializer.Int(GetField("SlId")); }
		set { SetField("SlId", value); }
	}

	public virtual string SlName {
		get { return Deserializer.String(GetField("SlName")); }
		set { SetField("SlName", value); }
	}

	/// <summary>
	/// Converted with Deserializer.Boolean, so callers always get a bool rather than a raw field
	/// value.
	/// </summary>
	public virtual bool SlVan {
		get { return Deserializer.Boolean(GetField("SlVan")); }
		set { SetField("SlVan", value); }
	}

	public virtual int Status {
		get { return Deserializer.Int(GetField("Status")); }
		set { SetField("Status", value); }
	}

	public virtual int TaskId {
		get { return Deserializer.Int(GetField("TaskId")); }
		set { SetField("TaskId", value); }
	}

    /// <summary>
    /// Built on each read, with no backing field and no setter: TaskId 42 and Description "Cycle
    /// count" give "42 - Cycle count".
    /// </summary>
    public string TaskDescription
    {
        get
        {
            return string.Format("{0} - {1}", TaskId, Description);
        }
    }

	public virtual int Type {
		get { return Deserializer.Int(GetField("Type")); }
		set { SetField("Type", value); }
	}

    public string TaskTypeDescription
    {
        get
        {
            // Type 10 looks up CreateInventoryTasks_FullCount with the fallback "Full", and 20
            // looks up CreateInventoryTasks_PartialCount with "Partial". Any other value, such as
            // 15, returns the fixed text "Unknown Task Type", which is not translated.
            switch (Type)
            {
                case TYPE_FULL:
                    return MApplication.Translate("CreateInventoryTasks_FullCount", "Full");
                case TYPE_PARTIAL:
                    return MApplication.Translate("CreateInventoryTasks_PartialCount", "Partial");
                default:
                    return "Unknown Task Type";
            }
        }
    }

	public virtual string ITHID {
		get { return Deserializer.String(GetField("ITHID")); }
		set { SetField("ITHID", value); }
	}


	/// <summary>
	/// Starts the query and returns without waiting; rows reach the caller only through handler.
	/// MaxRecord is never set here, so the request keeps its own default cap instead of
	/// NumRecordFetch. A null handler is allowed, because adding null to an event leaves it
	/// unchanged, but then nothing receives the result.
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
		// With a null dictionary no parameters are added. Otherwise each pair goes to AddParameter
		// in the dictionary's enumeration order.
		if (additionalParameter != null)
			foreach (KeyValuePair<string, object> p in additionalParameter)
				query.AddParameter(p.Key, p.Value);
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        // The handler is attached before execute is called, so it is already registered when the
        // query starts.
        query.onResult                      += handler;

		query.execute();
	}

	/// <summary>
	/// Blocks on executeSync and returns whatever ParseSingleResult produces for T from that
	/// result.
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
		
        // The cap is two rows, not one. When the clauses match more than one row, a second row is
        // still fetched and passed to ParseSingleResult.
        query.MaxRecord                     = 2;
        query.RetrieveCount                 = retrieveCount;
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;

        return ParseSingleResult<T>(query.executeSync());
    }

    /// <summary>
    /// Blocking list fetch. T is any BaseClass type with a parameterless constructor, so rows can
    /// be parsed into a class other than this one.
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

  		// A given maxRec wins, so maxRec 50 caps the fetch at 50 rows. Passing null falls back to
  		// the inherited NumRecordFetch value.
  		query.MaxRecord                     = maxRec ?? NumRecordFetch; 
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        query.RetrieveCount                 = retrieveCount;

        return ParseResultList<T>(query.executeSync());
    }

    /// <summary>
    /// Builds the request exactly like the overload above and differs only in handing ct to
    /// executeSync; a null token is passed through as is.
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
	/// Fills a collection the caller owns instead of returning one. The method returns right after
	/// execute, and the collection is filled later inside the result callback.
	/// </summary>
	public static void GetListAsychrounous<T>(QueryObservableCollection<T>                  result,
                                              List<string>                           whereClause  = null,
                                              List<string>                           orderByClause= null,
                                              Dictionary<string, object>             additionalParameter = null,
                                              int?                                   maxRec = null,
                                              bool                                   retrieveCount = false)
                                                                                where T : BaseClass, new()
	{
		// The check runs before any request exists, so a missing collection fails at once with a
		// translated message rather than inside the callback.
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
		query.onResult                      += (qRes =>
		{                                                                                                                                
			// Init gates the result: when it returns false, no rows are added and LoadingComplete
			// is not called.
			if (result.Init(qRes))                                                                                                       
			{                                                                                                                            
				// CollectionChangedActive is false for the whole loop and set back to true before
				// the single NotifyCollectionChanged call. Keep that order if rows are added
				// differently.
				result.CollectionChangedActive = false;
				while (qRes.getNext())                                                                                                   
					result.Add(ParseResult<T>(qRes));                                                                      
				result.CollectionChangedActive = true;
				result.NotifyCollectionChanged();
				
				// Called last, once the rows are in and the change notification has been raised,
				// with the row count reported by the result.
				result.LoadingComplete(qRes.RowCount);
			}                                                                                                                            
		});

		query.execute();
	}

	/// <summary>
	/// Builds the same configured request as the other helpers but neither attaches a handler nor
	/// executes it; the caller must do both.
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
		
        query.MaxRecord                     = maxRec ?? NumRecordFetch;
        query.AdditionalClause              = whereClause;
        query.AdditionalOrder               = orderByClause;
        query.RetrieveCount                 = retrieveCount;
		return query;
	}



    /// <summary>
    /// Created empty on first read, and the same instance is returned on every later read. Nothing
    /// in this class adds entries, so its contents come from callers writing into the returned
    /// dictionary. It is not kept through SetField, so it is not part of the row's field values.
    /// </summary>
    public Dictionary<int, string> FixedPlaceLayoutDictionary
    {
        get
        {
            if (_fixedPlaceLayoutDictionary == null)
            {
                _fixedPlaceLayoutDictionary = new Dictionary<int, string>();
            }
            return _fixedPlaceLayoutDictionary;
        }
    }
}

}
