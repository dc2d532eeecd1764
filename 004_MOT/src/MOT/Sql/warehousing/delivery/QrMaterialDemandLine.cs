/*
 * Holds the fields of one row of a second named query and offers the same set of static helpers to
 * build and run it. Unlike the demand query, no fixed parameters are added. The request carries
 * only QueryID, SqlVersion and whatever parameters, where clauses, ordering and row limit the
 * caller passes, so any filtering has to come through those arguments. Execute and
 * GetListAsychrounous deliver rows through a handler or a QueryObservableCollection, the
 * synchronous helpers block on executeSync, and GetQueryRequest returns the request unexecuted.
 * Properties read and write the row through GetField and SetField by name.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Query;

// ReSharper disable once CheckNamespace
namespace MOT.Sql.warehousing.delivery
{
    /// <summary>
    /// Each instance is one row. Most properties convert through Deserializer, while Expected,
    /// MaterialMaster and Manufacturer use direct casts.
    /// </summary>
    public class QrMaterialDemandLine : BaseClass, IMaterialDemandLine
    {
        private const string Queryname = "MOT.Sql.warehousing.delivery.QrMaterialDemandLine";
        /// <summary>
        /// Sent with every request from this class alongside Queryname.
        /// </summary>
        private const int QuerySqlVersion = 0;

        public virtual string AltDescription
        {
            get => Deserializer.String(GetField("AltDescription"));
	        set => SetField("AltDescription", value);
        }
        public virtual int DeliveredQuantity
        {
            get => Deserializer.Int(GetField("DeliveredQuantity"));
	        set => SetField("DeliveredQuantity", value);
        }
        public virtual bool DeliveryBlocked
        {
            // Read through Deserializer.Boolean rather than a direct cast.
            get => Deserializer.Boolean(GetField("DeliveryBlocked"));
	        set => SetField("DeliveryBlocked", value);
        }
        public virtual DateTime? Expected
        {
            // Casting to DateTime? lets a null stored field read back as null instead of throwing.
            get => (DateTime?) GetField("Expected");
	        set => SetField("Expected", value);
        }
        public virtual string FixedPlaceLayout
        {
            get => Deserializer.String(GetField("FixedPlaceLayout"));
	        set => SetField("FixedPlaceLayout", value);
        }
        public virtual int Id
        {
            get => Deserializer.Int(GetField("Id"));
	        set => SetField("Id", value);
        }
        public virtual int master_id
        {
            get => Deserializer.Int(GetField("master_id"));
	        set => SetField("master_id", value);
        }
        public virtual int MaterialMasterId
        {
            get => Deserializer.Int(GetField("MaterialMasterId"));
	        set => SetField("MaterialMasterId", value);
        }
        public virtual int Quantity
        {
            get => Deserializer.Int(GetField("Quantity"));
	        set => SetField("Quantity", value);
        }
        public virtual string Remarks
        {
            get => Deserializer.String(GetField("Remarks"));
	        set => SetField("Remarks", value);
        }
        public virtual string SerialNumber
        {
            get => Deserializer.String(GetField("SerialNumber"));
	        set => SetField("SerialNumber", value);
        }
        /// <summary>
        /// Runs the query without waiting and leaves MaxRecord at QueryRequest's default. A null
        /// handler leaves the event unchanged, so the result goes unobserved.
        /// </summary>
        public static void Execute(
	        QueryExecutionCompletedEventHandler handler = null,
	        List<string> whereClause = null,
	        List<string> orderByClause = null,
	        Dictionary<string, object> additionalParameter = null,
	        bool retrieveCount = false)
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        query.RetrieveCount = retrieveCount;
	        // When additionalParameter is null, the request has no parameters at all, since this
	        // query adds none of its own.
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;

	        query.onResult += handler;
            query.execute();
        }

        /// <summary>
        /// Blocks on executeSync and hands the result to ParseSingleResult to produce one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(
	        List<string> whereClause = null,
	        List<string> orderByClause = null,
	        Dictionary<string, object> additionalParameter = null,
	        bool retrieveCount = false) where T : BaseClass, new()
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        // Limits the request to two rows instead of NumRecordFetch.
	        query.MaxRecord = 2;
	        query.RetrieveCount = retrieveCount;
	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;

	        return ParseSingleResult<T>(query.executeSync());
        }

        public static QueryList<T> GetListSynchrounous<T>(
	        List<string> whereClause = null,
	        List<string> orderByClause = null, 
	        Dictionary<string, object> additionalParameter = null, 
	        int? maxRec = null,
	        bool retrieveCount = false) where T : BaseClass, new()
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
	        if (additionalParameter != null)
	        {
		        foreach (KeyValuePair<string, object> par in additionalParameter)
		        {
			        query.AddParameter(par.Key , par.Value);
		        }
	        }

	        // A null maxRec falls back to NumRecordFetch; maxRec 10 requests 10 rows.
	        query.MaxRecord = maxRec ?? NumRecordFetch;
	        query.AdditionalClause = whereClause;
	        query.AdditionalOrder = orderByClause;
	        query.RetrieveCount = retrieveCount;

	        return ParseResultList<T>(query.executeSync());
        }

        /// <summary>
        /// Builds the same request as the overload above, with ct passed through to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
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

        public static void GetListAsychrounous<T>(
	        QueryObservableCollection<T> result,
	        List<string> whereClause = null,
	        List<string> orderByClause = null, 
	        Dictionary<string, object> additionalParameter = null, 
	        int? maxRec = null,
	        bool retrieveCount = false) where T : BaseClass, new()
        {
	        // Throws before the request is built, so no query is started without a target
	        // collection.
	        if (result == null)
	        {
		        throw new Exception(EvviRel.AppBase.MApplication.Translate(
			        "DefineResultList",
			        "Please define list to store result to."));
	        }

	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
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
		        // Rows are read only if Init accepts the result.
		        if (result.Init(qRes))
		        {
			        // Notifications stay off during the per-row adds and are raised once
			        // afterwards. LoadingComplete then follows with qRes.RowCount.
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
        /// Returns the configured request unexecuted and with no handler attached, so running it is
        /// left to the caller.
        /// </summary>
        public static QueryRequest GetQueryRequest(
	        List<string> whereClause = null,
	        List<string> orderByClause = null, 
	        Dictionary<string, object> additionalParameter = null, 
	        int? maxRec = null,
	        bool retrieveCount = false)
        {
	        QueryRequest query = new QueryRequest();
	        query.QueryID = Queryname;
	        query.SqlVersion = QuerySqlVersion;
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


        /// <summary>
        /// Unlike the row properties above, this and Manufacturer are not virtual, so subclasses
        /// cannot override them.
        /// </summary>
        public IMaterialMaster MaterialMaster
        {
	        get => (IMaterialMaster) GetField("MaterialMaster");
	        set => SetField("MaterialMaster", value);
        }

        public string Manufacturer
        {
	        // Uses a direct string cast instead of Deserializer.String; Initialize seeds it with
	        // an empty string.
	        get => (string) GetField("Manufacturer");
	        set => SetField("Manufacturer", value);
        }

        /// <summary>
        /// After base.Initialize, MaterialMaster is set to null and Manufacturer to an empty
        /// string, so both have values once initialization finishes.
        /// </summary>
        protected override void Initialize(Dictionary<string, object> fieldMap)
        {
	        base.Initialize(fieldMap);
	        MaterialMaster = null;
	        Manufacturer = "";
        }
    }
}
