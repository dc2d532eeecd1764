/*
 * Maps each row of a stored stock query onto typed properties. Scalar fields go through
 * Deserializer helpers, while MaterialMaster, Position and StockType hold stored objects that are
 * cast to their interfaces. The static entry points build a QueryRequest from the class's query ID
 * and SQL version, caller parameters, clauses, ordering and a row limit. They then run it with a
 * handler, run it synchronously into one T or a QueryList of T, fill an observable collection when
 * the result arrives, or return it unexecuted. The Initialize override puts a new QrStockType in
 * place when StockType is null after the field map is loaded.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Sql.warehousing
{
    /// <summary>
    /// The interface-typed members near the end are kept in the same field map as the scalar fields
    /// and are read back by casting rather than through Deserializer.
    /// </summary>
    public class QrStock : BaseClass, IStock
    {
        /// <summary>
        /// This query takes no fixed parameters; only caller-supplied ones reach AddParameter.
        /// </summary>
        const string Queryname = "FENTEVEX.Sql.warehousing.QrStock";
        const int QuerySqlVersion = 0;
        
        public virtual System.String FixedPlaceLayout
        {
            get { return Deserializer.String(GetField("FixedPlaceLayout")); }
            set { SetField("FixedPlaceLayout", value); }
        }

        public virtual System.Int32 Id
        {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        /// <summary>
        /// The key uses a capital I, unlike the Master_id key in the replenishment row; the string
        /// has to match this query's field exactly.
        /// </summary>
        public virtual System.Int32 Master_Id
        {
            get { return Deserializer.Int(GetField("Master_Id")); }
            set { SetField("Master_Id", value); }
        }

        public virtual System.Int32 MaterialMasterId
        {
            get { return Deserializer.Int(GetField("MaterialMasterId")); }
            set { SetField("MaterialMasterId", value); }
        }

        /// <summary>
        /// Quantity, ReservedQuantity and FreeQuantity are three separate fields; FreeQuantity is
        /// read from its own field and is not computed from the other two here.
        /// </summary>
        public virtual System.Int32 Quantity
        {
            get { return Deserializer.Int(GetField("Quantity")); }
            set { SetField("Quantity", value); }
        }

        public virtual System.Int32 ReservedQuantity
        {
            get { return Deserializer.Int(GetField("ReservedQuantity")); }
            set { SetField("ReservedQuantity", value); }
        }

        public virtual System.String SerialNumber
        {
            get { return Deserializer.String(GetField("SerialNumber")); }
            set { SetField("SerialNumber", value); }
        }

        public virtual System.Int32 StorageLocationId
        {
            get { return Deserializer.Int(GetField("StorageLocationId")); }
            set { SetField("StorageLocationId", value); }
        }
        
        /// <summary>
        /// No MaxRecord is set here, so the QueryRequest default limit applies; a null handler
        /// means the result is not delivered anywhere.
        /// </summary>
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Boolean retrieveCount = false)
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            // The handler is attached before execute, so it is registered before any result can be
            // raised.
            qR.onResult += handler;
            qR.execute();
        }

        public static T GetSingleSynchronous<T>(List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            // This query has no fixed parameter, so a null additionalParameter leaves the request
            // with no parameters at all.
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            // Two rows rather than one, so the parsed result can tell a single match from several.
            qR.MaxRecord = 2;
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            // ParseSingleResult gets at most two rows and returns one T; exceptions from
            // executeSync or from parsing reach the caller uncaught.
            return ParseSingleResult<T>(qR.executeSync());
        }

        public static QueryList<T> GetListSynchrounous<T>(List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            // A null maxRec falls back to NumRecordFetch; zero and other values pass through
            // unchanged.
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            // Example: maxRec 20 limits the request to 20 rows, and maxRec null uses
            // NumRecordFetch; ParseResultList then parses every row returned.
            return ParseResultList<T>(qR.executeSync());
        }

        public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            // The nullable token is forwarded to executeSync unchanged; in every other respect
            // this overload matches the one above.
            return ParseResultList<T>(qR.executeSync(ct));
        }

        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // Throws before a request is built, so no query starts without a target list.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            // The closure captures result, so the instance checked above is the one filled when
            // the engine raises onResult.
            qR.onResult +=
                qRes =>
                {
                    // When Init rejects the result nothing is added and LoadingComplete is not
                    // called.
                    if (result.Init(qRes))
                    {
                        // Notifications are off during the row loop so observers get one change
                        // for the batch; keep the order off, add, on, notify.
                        result.CollectionChangedActive = false;
                        while (qRes.getNext())
                        {
                            // ParseResult reads the row getNext has just moved to; an empty but
                            // accepted result adds nothing, yet still triggers the notification
                            // and LoadingComplete with the row count.
                            result.Add(ParseResult<T>(qRes));
                        }
                        result.CollectionChangedActive = true;
                        result.NotifyCollectionChanged();
                        result.LoadingComplete(qRes.RowCount);
                    }
                };
            qR.execute();
        }

        /// <summary>
        /// Returns the prepared request without executing it or attaching a handler.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false)
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            return qR;
        }
        
        public virtual System.String Comment
        {
            get { return Deserializer.String(GetField("Comment")); }
            set { SetField("Comment", value); }
        }

        /// <summary>
        /// Unlike the other quantities, this one is nullable and not virtual, so a missing value
        /// stays null and subclasses cannot override the property.
        /// </summary>
        public System.Int32? FreeQuantity
        {
            get { return Deserializer.NullableInt(GetField("FreeQuantity")); }
            set { SetField("FreeQuantity", value); }
        }

        public IMaterialMaster MaterialMaster
        {
            // Direct interface cast: a stored null gives null, a stored object not implementing
            // IMaterialMaster throws.
            get { return (IMaterialMaster)(GetField("MaterialMaster")); }
            set { SetField("MaterialMaster", value); }
        }

        /// <summary>
        /// Position uses the same direct interface cast as MaterialMaster: a stored null gives
        /// null, and an object that does not implement IMaterialPosition throws.
        /// </summary>
        public IMaterialPosition Position
        {
            get { return (IMaterialPosition)(GetField("Position")); }
            set { SetField("Position", value); }
        }

        /// <summary>
        /// Initialize replaces a null StockType with a new QrStockType; the setter itself takes
        /// whatever value it is given, null included.
        /// </summary>
        public IStockType StockType
        {
            get { return (IStockType)(GetField("StockType")); }
            set { SetField("StockType", value); }
        }

        /// <summary>
        /// Fills defaults after the field map is loaded; base.Initialize must run first or the null
        /// checks would see an empty record.
        /// </summary>
        protected override void Initialize(Dictionary<string, object> fieldMap)
        {
            base.Initialize(fieldMap);
            if (Comment == null)
                Comment = null;
            if (FreeQuantity == null)
                FreeQuantity = null;
            if (MaterialMaster == null)
                MaterialMaster = null;
            if (Position == null)
                Position = null;
            // After initialization StockType is never null; a record without that field gets a
            // fresh QrStockType.
            if (StockType == null)
                StockType = new QrStockType();
        }
        
        /// <summary>
        /// Constructor of QrStock class.
        /// </summary>
        public QrStock() : base()
        {

        }
    }
}
