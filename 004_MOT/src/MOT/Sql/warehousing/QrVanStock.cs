/*
 * Wraps one row of a named server query as a van stock record that can also be used as a storage
 * location and a van stock cache entry. Each property reads its value by field name from the
 * inherited field store, converting it through MOT.Query.Deserializer, and writes it back under
 * the same name. The static methods build a QueryRequest tagged with this class's query name and
 * SQL version, add the caller's parameters, where-clauses and ordering, and then do one of four
 * things: run it with a callback, run it synchronously for one row or a list, fill an observable
 * collection when results arrive, or return it unexecuted. Initialize gives every new instance
 * empty replenishment and bin location lists.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using System.Threading;
using MOT.Query;

namespace MOT.Sql.warehousing {
    /// <summary>
    /// Field names passed to GetField and SetField must match the column names the query returns,
    /// or reads find no stored value under that name.
    /// </summary>
    public class QrVanStock : BaseClass, IVanstock, IStorageLocation, IVanstockCache
    {
        /// <summary>
        /// Sent as QueryID by every static method, so all requests built here target the same
        /// server query.
        /// </summary>
        private const string Queryname = "MOT.Sql.warehousing.QrVanStock";
        /// <summary>
        /// Sent with every request as SqlVersion alongside the query name.
        /// </summary>
        private const int QuerySqlVersion = 4;
   		
        public virtual bool Active
        {
            // The getter converts the raw stored object through Deserializer, and the setter
            // stores the value as given, so a value round-trips through the field store under the
            // key "Active".
            get { return MOT.Query.Deserializer.Boolean(GetField("Active")); } 
            set { SetField("Active", value); } 
        }
		
        public virtual string AddInfo1
        {
            get { return MOT.Query.Deserializer.String(GetField("AddInfo1")); } 
            set { SetField("AddInfo1", value); } 
        }
		
        public virtual string Address
        {
            get { return MOT.Query.Deserializer.String(GetField("Address")); } 
            set { SetField("Address", value); } 
        }
		
        public virtual string AlternativeAddress
        {
            get { return MOT.Query.Deserializer.String(GetField("AlternativeAddress")); } 
            set { SetField("AlternativeAddress", value); } 
        }
		
        public virtual int? AttachedResourceId
        {
            // Optional reference, read with NullableInt so a missing id comes back as null rather
            // than as an int.
            get { return MOT.Query.Deserializer.NullableInt(GetField("AttachedResourceId")); } 
            set { SetField("AttachedResourceId", value); } 
        }
		
        public virtual string AttachedResourceName
        {
            get { return MOT.Query.Deserializer.String(GetField("AttachedResourceName")); } 
            set { SetField("AttachedResourceName", value); } 
        }
		
        public virtual int BoId
        {
            get { return MOT.Query.Deserializer.Int(GetField("BoId")); } 
            set { SetField("BoId", value); } 
        }
		
        public virtual int BoLogisticsProvider
        {
            get { return MOT.Query.Deserializer.Int(GetField("BoLogisticsProvider")); } 
            set { SetField("BoLogisticsProvider", value); } 
        }
		
        public virtual string BoName
        {
            get { return MOT.Query.Deserializer.String(GetField("BoName")); } 
            set { SetField("BoName", value); } 
        }
		
        public virtual int DeliveryTimeAvailable
        {
            get { return MOT.Query.Deserializer.Int(GetField("DeliveryTimeAvailable")); } 
            set { SetField("DeliveryTimeAvailable", value); } 
        }
		
        public virtual string Description
        {
            get { return MOT.Query.Deserializer.String(GetField("Description")); } 
            set { SetField("Description", value); } 
        }
		
        public virtual string ExternalId
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalId")); } 
            set { SetField("ExternalId", value); } 
        }
		
        public virtual int Id
        {
            get { return MOT.Query.Deserializer.Int(GetField("Id")); } 
            set { SetField("Id", value); } 
        }
		
        public virtual int? InventoryTaskId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("InventoryTaskId")); } 
            set { SetField("InventoryTaskId", value); } 
        }
		
        public virtual int LastDetectedKm
        {
            get { return MOT.Query.Deserializer.Int(GetField("LastDetectedKm")); } 
            set { SetField("LastDetectedKm", value); } 
        }
		
        public virtual double? Latitude
        {
            // Coordinates are nullable, so an unset position is read back as null rather than as a
            // number.
            get { return MOT.Query.Deserializer.NullableDouble(GetField("Latitude")); } 
            set { SetField("Latitude", value); } 
        }
		
        public virtual int LayoutVersion
        {
            get { return MOT.Query.Deserializer.Int(GetField("LayoutVersion")); } 
            set { SetField("LayoutVersion", value); } 
        }
		
        public virtual string LicensePlateNr
        {
            get { return MOT.Query.Deserializer.String(GetField("LicensePlateNr")); } 
            set { SetField("LicensePlateNr", value); } 
        }
		
        public virtual double? Longitude
        {
            get { return MOT.Query.Deserializer.NullableDouble(GetField("Longitude")); } 
            set { SetField("Longitude", value); } 
        }
		
        public virtual bool Managed
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Managed")); } 
            set { SetField("Managed", value); } 
        }
		
        public virtual string Name1
        {
            get { return MOT.Query.Deserializer.String(GetField("Name1")); } 
            set { SetField("Name1", value); } 
        }
		
        public virtual string Name2
        {
            get { return MOT.Query.Deserializer.String(GetField("Name2")); } 
            set { SetField("Name2", value); } 
        }
		
        public virtual string Name3
        {
            get { return MOT.Query.Deserializer.String(GetField("Name3")); } 
            set { SetField("Name3", value); } 
        }
		
        public virtual int PlannedInventoryCounter
        {
            get { return MOT.Query.Deserializer.Int(GetField("PlannedInventoryCounter")); } 
            set { SetField("PlannedInventoryCounter", value); } 
        }
		
        public virtual string PvbNumber
        {
            get { return MOT.Query.Deserializer.String(GetField("PvbNumber")); } 
            set { SetField("PvbNumber", value); } 
        }
		
        public virtual int? ReturnStorageLocationId
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("ReturnStorageLocationId")); } 
            set { SetField("ReturnStorageLocationId", value); } 
        }
		
        public virtual List<IReplenishmentEntry> ReplenishmentList
        {
            // Cast directly rather than deserialized, so the stored value must be null or a List
            // of IReplenishmentEntry; anything else throws InvalidCastException here.
            get { return (List<IReplenishmentEntry>)GetField("ReplenishmentList"); } 
            set { SetField("ReplenishmentList", value); } 
        }
		
        public virtual int SlDirection
        {
            get { return MOT.Query.Deserializer.Int(GetField("SlDirection")); } 
            set { SetField("SlDirection", value); } 
        }
		
        public virtual int StockRestriction
        {
            get { return MOT.Query.Deserializer.Int(GetField("StockRestriction")); } 
            set { SetField("StockRestriction", value); } 
        }
		
        public virtual string Type
        {
            get { return MOT.Query.Deserializer.String(GetField("Type")); } 
            set { SetField("Type", value); } 
        }
		
        public virtual int VehicleCategory
        {
            get { return MOT.Query.Deserializer.Int(GetField("VehicleCategory")); } 
            set { SetField("VehicleCategory", value); } 
        }
		
        public virtual string BOEXTERNALID
        {
            get { return MOT.Query.Deserializer.String(GetField("BOEXTERNALID")); } 
            set { SetField("BOEXTERNALID", value); } 
        }

        public virtual List<IBinLocation> BinLocations
        {
            get { return (List<IBinLocation>)GetField("BinLocations"); }
            set { SetField("BinLocations", value); }
        }


        /// <summary>
        /// Runs the base initialization with the field map first, then overwrites ReplenishmentList
        /// and BinLocations with new empty lists, so these two getters return an empty list until a
        /// caller fills them.
        /// </summary>
        protected override void Initialize(Dictionary<string, object> fieldMap)
        {
            base.Initialize(fieldMap);

            // Placed after base.Initialize so the empty lists are the values left in place, even
            // if the field map carried entries under these names.
            ReplenishmentList = new List<IReplenishmentEntry>();
            BinLocations = new List<IBinLocation>();
        }


        /// <summary>
        /// Starts the query and attaches handler to onResult, so the handler receives the
        /// QueryResult. MaxRecord is not set here, so the request keeps whatever limit QueryRequest
        /// has by default.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.RetrieveCount = retrieveCount;

            // A null dictionary adds no parameters; otherwise every key/value pair is added in the
            // dictionary's enumeration order.
            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Adding a null handler leaves onResult unchanged, so Execute() with no arguments runs
            // the query with no callback attached.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Runs the query on the calling thread and turns the result into one instance of T through
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // The fetch is capped at two rows, so ParseSingleResult never receives more than two
            // rows however many match.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }
        
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // An explicit maxRec wins; with null the inherited NumRecordFetch is used, so maxRec
            // 50 fetches up to 50 rows and no value fetches NumRecordFetch rows.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }
        /// <summary>
        /// Same as the overload above, except that ct is passed to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync(ct));
        }

        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a null collection throws and no query is
            // sent.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Fills the collection only when result.Init accepts qRes. Change notification is
            // switched off while every row is parsed and added, switched back on, and one
            // NotifyCollectionChanged call follows. LoadingComplete then gets the result's
            // RowCount.
            request.onResult += delegate (QueryResult qRes)
               {
                   if (result.Init(qRes))
                   {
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
            request.execute();
        }

        /// <summary>
        /// Builds the same request as GetListSynchrounous, including the NumRecordFetch fallback,
        /// but returns it unexecuted so the caller decides when and how to run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }
    }
}
