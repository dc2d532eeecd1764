/*
 * Maps rows of one named server query to typed properties and offers static helpers that build and
 * run that query. Each helper creates a QueryRequest with the same QueryID and SqlVersion and adds
 * srcSl and destSl as parameters. It then adds whatever extra parameters, where clauses, ordering
 * and row limit the caller passes. Execute and GetListAsychrounous start the query and receive
 * rows through a callback, while the GetSingle and GetList helpers block on executeSync and parse
 * what it returns. GetQueryRequest hands back the built request without running it. Row values are
 * read and written through GetField and SetField, keyed by property name.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Query;

// ReSharper disable once CheckNamespace
namespace MOT.Sql.warehousing.delivery
{
    /// <summary>
    /// Each instance holds one row's fields. Properties convert the stored object on read, either
    /// with Deserializer or with a direct cast.
    /// </summary>
    public class QrMaterialDemand : BaseClass, IMaterialDemand
    {
        /// <summary>
        /// Identifies the server-side query; every request built in this class carries it together
        /// with QuerySqlVersion.
        /// </summary>
        private const string Queryname = "MOT.Sql.warehousing.delivery.QrMaterialDemand";
        private const int QuerySqlVersion = 2;

        public virtual DateTime CreateDt
        {
            // The unboxing cast to non-nullable DateTime throws if the stored field is null.
            // DeadlineDt instead casts to DateTime? and reads back null.
            get => (DateTime) GetField("CreateDt");
	        set => SetField("CreateDt", value);
        }
        public virtual DateTime? DeadlineDt
        {
            get => (DateTime?) GetField("DeadlineDt");
	        set => SetField("DeadlineDt", value);
        }
        public virtual int DEMAND_TYPE
        {
            get => Deserializer.Int(GetField("DEMAND_TYPE"));
	        set => SetField("DEMAND_TYPE", value);
        }
        public virtual int DestinationId
        {
            get => Deserializer.Int(GetField("DestinationId"));
	        set => SetField("DestinationId", value);
        }
        public virtual string DestinationName
        {
            get => Deserializer.String(GetField("DestinationName"));
	        set => SetField("DestinationName", value);
        }
        public virtual int EisState
        {
            get => Deserializer.Int(GetField("EisState"));
	        set => SetField("EisState", value);
        }
        public virtual int Id
        {
            get => Deserializer.Int(GetField("Id"));
	        set => SetField("Id", value);
        }
        public virtual string Reference
        {
            get => Deserializer.String(GetField("Reference"));
	        set => SetField("Reference", value);
        }
        public virtual string Remarks
        {
            get => Deserializer.String(GetField("Remarks"));
	        set => SetField("Remarks", value);
        }
        public virtual int SourceId
        {
            get => Deserializer.Int(GetField("SourceId"));
	        set => SetField("SourceId", value);
        }
        public virtual string SourceName
        {
            get => Deserializer.String(GetField("SourceName"));
	        set => SetField("SourceName", value);
        }
        public virtual string Type
        {
            get => Deserializer.String(GetField("Type"));
	        set => SetField("Type", value);
        }
        public virtual string TypeCode
        {
            get => Deserializer.String(GetField("TypeCode"));
	        set => SetField("TypeCode", value);
        }

        /// <summary>
        /// Starts the query without waiting, and rows arrive in handler. MaxRecord is not set here,
        /// so the row limit is QueryRequest's default rather than the NumRecordFetch that the list
        /// helpers fall back to.
        /// </summary>
        public static void Execute(
	        int? srcSl, 
	        int? destSl, 
	        QueryExecutionCompletedEventHandler handler = null,
	        List<string> whereClause = null,
	        List<string> orderByClause = null,
	        Dictionary<string, object> additionalParameter = null,
	        bool retrieveCount = false)
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        // srcSl and destSl are added even when null and before any additional parameters, so
	        // every request from this class includes both names.
	        query.AddParameter("srcSl", srcSl);
	        query.AddParameter("destSl", destSl);
	        query.RetrieveCount = retrieveCount;

	        // additionalParameter is optional; its entries are added after srcSl and destSl in the
	        // dictionary's enumeration order.
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;

	        // Adding a null handler leaves the event unchanged, so the query still runs but its
	        // result is not observed here.
	        query.onResult += handler;
            query.execute();
        }

        /// <summary>
        /// Blocks on executeSync until the query returns, then lets ParseSingleResult turn that
        /// result into one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(
	        int? srcSl,
	        int? destSl,
	        List<string> whereClause = null,
	        List<string> orderByClause = null,
	        Dictionary<string, object> additionalParameter = null,
	        bool retrieveCount = false) where T : BaseClass, new()
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        query.AddParameter("srcSl", srcSl);
	        query.AddParameter("destSl", destSl);

	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        // Caps the request at two rows instead of the NumRecordFetch used by the list helpers.
	        query.MaxRecord = 2;
	        query.RetrieveCount = retrieveCount;
	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;

	        return ParseSingleResult<T>(query.executeSync());
        }

        /// <summary>
        /// A null maxRec falls back to NumRecordFetch. For example, maxRec 50 requests 50 rows and
        /// maxRec null requests NumRecordFetch rows.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
	        int? srcSl, 
	        int? destSl, 
	        List<string> whereClause = null,
	        List<string> orderByClause = null, 
	        Dictionary<string, object> additionalParameter = null, 
            int? maxRec = null, 
	        bool retrieveCount = false) where T : BaseClass, new()
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        query.AddParameter("srcSl", srcSl);
	        query.AddParameter("destSl", destSl);
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        query.MaxRecord = maxRec ?? NumRecordFetch;
	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;
	        query.RetrieveCount = retrieveCount;

	        return ParseResultList<T>(query.executeSync());
        }

        /// <summary>
        /// Builds the same request as the overload above, but hands ct to executeSync for the
        /// blocking call.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
	        int? srcSl,
	        int? destSl,
	        System.Threading.CancellationToken? ct,
	        List<string> whereClause = null,
	        List<string> orderByClause = null, 
	        Dictionary<string, object> additionalParameter = null, 
	        int? maxRec = null,
	        bool retrieveCount = false) where T : BaseClass, new()
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        query.AddParameter("srcSl", srcSl);
	        query.AddParameter("destSl", destSl);
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        query.MaxRecord = maxRec ?? NumRecordFetch;
	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;
	        query.RetrieveCount = retrieveCount;

	        return ParseResultList<T>(query.executeSync(ct));
        }

        /// <summary>
        /// Returns nothing; the asynchronous query fills result when it completes.
        /// </summary>
        public static void GetListAsychrounous<T>(
	        int? srcSl, 
	        int? destSl, 
	        QueryObservableCollection<T> result,
	        List<string> whereClause = null,
	        List<string> orderByClause = null, 
	        Dictionary<string, object> additionalParameter = null, 
	        int? maxRec = null,
	        bool retrieveCount = false) where T : BaseClass, new()
        {
	        // Checked before any request is built, so a missing target fails at once in the caller
	        // rather than later inside the callback.
	        if (result == null)
	        {
		        throw new Exception(EvviRel.AppBase.MApplication.Translate(
			        "DefineResultList",
			        "Please define list to store result to."));
	        }

	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        query.AddParameter("srcSl", srcSl);
	        query.AddParameter("destSl", destSl);
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        query.MaxRecord = maxRec ?? NumRecordFetch;
	        query.RetrieveCount = retrieveCount;
	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;

	        query.onResult += qRes =>
	        {
		        // Init decides whether this result is taken. When it returns false, no rows are
		        // read and result is left as Init left it.
		        if (result.Init(qRes))
		        {
			        // Change notifications are switched off while rows are added one by one, then
			        // switched back on and raised once. Observers therefore see a single update
			        // rather than one per row, and re-enabling comes before
			        // NotifyCollectionChanged.
			        result.CollectionChangedActive = false;
			        while (qRes.getNext())
			        {
				        result.Add(ParseResult<T>(qRes));
			        }
			        result.CollectionChangedActive = true;
			        result.NotifyCollectionChanged();
			        // LoadingComplete gets qRes.RowCount only after every row has been added, so
			        // it runs on the fully populated collection.
			        result.LoadingComplete(qRes.RowCount);
		        }
	        };

	        query.execute();
        }

        /// <summary>
        /// Builds the same request as the list helpers but neither subscribes a handler nor
        /// executes it, so the caller decides how to run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(
	        int? srcSl, 
	        int? destSl, 
	        List<string> whereClause = null,
	        List<string> orderByClause = null, 
	        Dictionary<string, object> additionalParameter = null, 
	        int? maxRec = null,
	        bool retrieveCount = false)
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        query.AddParameter("srcSl", srcSl);
	        query.AddParameter("destSl", destSl);
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        query.MaxRecord = maxRec ?? NumRecordFetch;
	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;
	        query.RetrieveCount = retrieveCount;

	        return query;
        }


        public virtual List<IMaterialDemandLine> DemandLines
        {
	        get => (List<IMaterialDemandLine>) GetField("DemandLines");
	        set => SetField("DemandLines", value);
        }

        public virtual IDeliveryLineTaskInfo TaskInfo
        {
	        get => (IDeliveryLineTaskInfo) GetField("TaskInfo");
	        set => SetField("TaskInfo", value);
        }

        /// <summary>
        /// Runs base.Initialize first and then writes null into DemandLines and TaskInfo, so both
        /// hold null once initialization finishes, whatever base.Initialize set from fieldMap.
        /// </summary>
        protected override void Initialize(Dictionary<string, object> fieldMap)
        {
	        base.Initialize(fieldMap);
	        DemandLines = null;
	        TaskInfo = null;
        }
    }
}
