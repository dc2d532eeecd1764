/*
 * Exposes one material master record as typed properties over the field store inherited from
 * BaseClass, and builds and runs the named, versioned query that returns such records. Each
 * property getter reads a raw value by name through GetField and converts it, and each setter
 * writes the value back with SetField. The static methods all build a QueryRequest the same way:
 * they set the query name and version, add six fixed parameters, then any extra parameters, a
 * where clause, an order clause and a row count flag. They differ only in how the request runs:
 * asynchronously with a caller's handler, synchronously into one record or a list, asynchronously
 * into an observable collection, or not at all, when the request is returned to the caller.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.materialmaster
{
    /// <summary>
    /// Every property uses a string key equal to its own name, and GetField and SetField look
    /// values up by that key. If a property is renamed, its key string has to be changed with it,
    /// or the property will read and write a different field.
    /// </summary>
    public class QrMaterialMaster : BaseClass, MOT.Communication.Datatypes.Warehousing.Materials.IMaterialMaster
    {
        /// <summary>
        /// Each of the five static methods sends this as QueryID, so they all address the same
        /// query.
        /// </summary>
        private const string Queryname = "MOT.Sql.materialmaster.QrMaterialMaster";

        /// <summary>
        /// Each request built here sends this as SqlVersion, so changing it changes the version
        /// that every caller asks for.
        /// </summary>
        private const int QuerySqlVersion = 13;



        /// <summary>
        /// This is the pattern for the properties that follow. The getter passes the stored object
        /// to the Deserializer method that matches the declared type (Boolean, String, Int, or a
        /// nullable variant). The setter stores the value unconverted under the same key.
        /// </summary>
        public virtual bool ActivateWhenNoStock { get { return MOT.Query.Deserializer.Boolean(GetField("ActivateWhenNoStock")); } set { SetField("ActivateWhenNoStock", value); } }



        public virtual bool Active { get { return MOT.Query.Deserializer.Boolean(GetField("Active")); } set { SetField("Active", value); } }



        public virtual string AddInfo1 { get { return MOT.Query.Deserializer.String(GetField("AddInfo1")); } set { SetField("AddInfo1", value); } }



        public virtual string AddInfo10 { get { return MOT.Query.Deserializer.String(GetField("AddInfo10")); } set { SetField("AddInfo10", value); } }



        public virtual string AddInfo11 { get { return MOT.Query.Deserializer.String(GetField("AddInfo11")); } set { SetField("AddInfo11", value); } }



        public virtual string AddInfo12 { get { return MOT.Query.Deserializer.String(GetField("AddInfo12")); } set { SetField("AddInfo12", value); } }



        public virtual string AddInfo13 { get { return MOT.Query.Deserializer.String(GetField("AddInfo13")); } set { SetField("AddInfo13", value); } }



        public virtual string AddInfo2 { get { return MOT.Query.Deserializer.String(GetField("AddInfo2")); } set { SetField("AddInfo2", value); } }



        public virtual string AddInfo3 { get { return MOT.Query.Deserializer.String(GetField("AddInfo3")); } set { SetField("AddInfo3", value); } }



        public virtual string AddInfo4 { get { return MOT.Query.Deserializer.String(GetField("AddInfo4")); } set { SetField("AddInfo4", value); } }



        public virtual string AddInfo5 { get { return MOT.Query.Deserializer.String(GetField("AddInfo5")); } set { SetField("AddInfo5", value); } }



        public virtual string AddInfo6 { get { return MOT.Query.Deserializer.String(GetField("AddInfo6")); } set { SetField("AddInfo6", value); } }



        public virtual string AddInfo7 { get { return MOT.Query.Deserializer.String(GetField("AddInfo7")); } set { SetField("AddInfo7", value); } }



        public virtual string AddInfo8 { get { return MOT.Query.Deserializer.String(GetField("AddInfo8")); } set { SetField("AddInfo8", value); } }



        public virtual string AddInfo9 { get { return MOT.Query.Deserializer.String(GetField("AddInfo9")); } set { SetField("AddInfo9", value); } }



        public virtual string AdditionalDescription { get { return MOT.Query.Deserializer.String(GetField("AdditionalDescription")); } set { SetField("AdditionalDescription", value); } }



        public virtual bool BackflowTracing { get { return MOT.Query.Deserializer.Boolean(GetField("BackflowTracing")); } set { SetField("BackflowTracing", value); } }



        public virtual bool BatchNrManaged { get { return MOT.Query.Deserializer.Boolean(GetField("BatchNrManaged")); } set { SetField("BatchNrManaged", value); } }



        public virtual int BoId { get { return MOT.Query.Deserializer.Int(GetField("BoId")); } set { SetField("BoId", value); } }



        /// <summary>
        /// NullableBoolean returns bool?, so a caller can tell an unset value apart from false,
        /// unlike the plain Boolean properties.
        /// </summary>
        public virtual bool? CentralWhAvailable { get { return MOT.Query.Deserializer.NullableBoolean(GetField("CentralWhAvailable")); } set { SetField("CentralWhAvailable", value); } }



        public virtual int ChildCid { get { return MOT.Query.Deserializer.Int(GetField("ChildCid")); } set { SetField("ChildCid", value); } }



        public virtual bool Consumable { get { return MOT.Query.Deserializer.Boolean(GetField("Consumable")); } set { SetField("Consumable", value); } }



        public virtual bool CreditCustomerNotice { get { return MOT.Query.Deserializer.Boolean(GetField("CreditCustomerNotice")); } set { SetField("CreditCustomerNotice", value); } }



        public virtual string CurrentGroup { get { return MOT.Query.Deserializer.String(GetField("CurrentGroup")); } set { SetField("CurrentGroup", value); } }



        public virtual bool CustomerInventoryRelevant { get { return MOT.Query.Deserializer.Boolean(GetField("CustomerInventoryRelevant")); } set { SetField("CustomerInventoryRelevant", value); } }



        public virtual bool CustomerSellingAllowed { get { return MOT.Query.Deserializer.Boolean(GetField("CustomerSellingAllowed")); } set { SetField("CustomerSellingAllowed", value); } }



        public virtual string Description { get { return MOT.Query.Deserializer.String(GetField("Description")); } set { SetField("Description", value); } }



        public virtual string EanCode { get { return MOT.Query.Deserializer.String(GetField("EanCode")); } set { SetField("EanCode", value); } }



        public virtual bool ErrorDesc { get { return MOT.Query.Deserializer.Boolean(GetField("ErrorDesc")); } set { SetField("ErrorDesc", value); } }



        public virtual bool Expired { get { return MOT.Query.Deserializer.Boolean(GetField("Expired")); } set { SetField("Expired", value); } }



        public virtual string ExtendedMaterialKey { get { return MOT.Query.Deserializer.String(GetField("ExtendedMaterialKey")); } set { SetField("ExtendedMaterialKey", value); } }



        public virtual string ExternalId2 { get { return MOT.Query.Deserializer.String(GetField("ExternalId2")); } set { SetField("ExternalId2", value); } }



        public virtual bool FinancialTrack { get { return MOT.Query.Deserializer.Boolean(GetField("FinancialTrack")); } set { SetField("FinancialTrack", value); } }



        public virtual string FwNumber { get { return MOT.Query.Deserializer.String(GetField("FwNumber")); } set { SetField("FwNumber", value); } }



        public virtual string Group { get { return MOT.Query.Deserializer.String(GetField("Group")); } set { SetField("Group", value); } }



        public virtual int Id { get { return MOT.Query.Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }



        public virtual bool? LocalWhAvailable { get { return MOT.Query.Deserializer.NullableBoolean(GetField("LocalWhAvailable")); } set { SetField("LocalWhAvailable", value); } }



        public virtual int LogisticsProvider { get { return MOT.Query.Deserializer.Int(GetField("LogisticsProvider")); } set { SetField("LogisticsProvider", value); } }



        /// <summary>
        /// This is typed as int, not bool, so callers get the stored number as it is and must
        /// compare it themselves.
        /// </summary>
        public virtual int MacAddressRequired { get { return MOT.Query.Deserializer.Int(GetField("MacAddressRequired")); } set { SetField("MacAddressRequired", value); } }



        public virtual string MainGroup { get { return MOT.Query.Deserializer.String(GetField("MainGroup")); } set { SetField("MainGroup", value); } }



        public virtual bool Managed { get { return MOT.Query.Deserializer.Boolean(GetField("Managed")); } set { SetField("Managed", value); } }



        public virtual string MaterialKey { get { return MOT.Query.Deserializer.String(GetField("MaterialKey")); } set { SetField("MaterialKey", value); } }



        public virtual string PriceCurrency { get { return MOT.Query.Deserializer.String(GetField("PriceCurrency")); } set { SetField("PriceCurrency", value); } }



        public virtual bool Purchaseable { get { return MOT.Query.Deserializer.Boolean(GetField("Purchaseable")); } set { SetField("Purchaseable", value); } }



        /// <summary>
        /// NullableInt lets this be null when no replacement is recorded, unlike the Int-based id
        /// properties such as Id and BoId.
        /// </summary>
        public virtual int? ReplacementMatID { get { return MOT.Query.Deserializer.NullableInt(GetField("ReplacementMatID")); } set { SetField("ReplacementMatID", value); } }



        /// <summary>
        /// Like MacAddressRequired, this is an int and not a flag, so it can carry more than two
        /// values.
        /// </summary>
        public virtual int ScrappingAllowed { get { return MOT.Query.Deserializer.Int(GetField("ScrappingAllowed")); } set { SetField("ScrappingAllowed", value); } }



        public virtual bool SerialNumberManaged { get { return MOT.Query.Deserializer.Boolean(GetField("SerialNumberManaged")); } set { SetField("SerialNumberManaged", value); } }



        public virtual bool SplitValueManaged { get { return MOT.Query.Deserializer.Boolean(GetField("SplitValueManaged")); } set { SetField("SplitValueManaged", value); } }



        public virtual bool StockOnly { get { return MOT.Query.Deserializer.Boolean(GetField("StockOnly")); } set { SetField("StockOnly", value); } }



        public virtual string SubGroup { get { return MOT.Query.Deserializer.String(GetField("SubGroup")); } set { SetField("SubGroup", value); } }



        public virtual bool Substituted { get { return MOT.Query.Deserializer.Boolean(GetField("Substituted")); } set { SetField("Substituted", value); } }



        public virtual string SubstitutionMatNr { get { return MOT.Query.Deserializer.String(GetField("SubstitutionMatNr")); } set { SetField("SubstitutionMatNr", value); } }



        /// <summary>
        /// Unlike the other properties, this is a direct cast and not a Deserializer call. The
        /// stored object must be a boxed DateTime or null; any other type throws
        /// InvalidCastException when the property is read.
        /// </summary>
        public virtual System.Nullable<System.DateTime> SuspendReplenishmentUntil { get { return (System.Nullable<System.DateTime>)GetField("SuspendReplenishmentUntil"); } set { SetField("SuspendReplenishmentUntil", value); } }



        public virtual bool TagNumberManaged { get { return MOT.Query.Deserializer.Boolean(GetField("TagNumberManaged")); } set { SetField("TagNumberManaged", value); } }



        /// <summary>
        /// This is also a direct cast. A null field gives a null array, and a stored object of any
        /// other type throws InvalidCastException.
        /// </summary>
        public virtual byte[] Thumbnail { get { return (System.Byte[])GetField("Thumbnail"); } set { SetField("Thumbnail", value); } }



        public virtual string Type { get { return MOT.Query.Deserializer.String(GetField("Type")); } set { SetField("Type", value); } }



        public virtual string UnitOfMeasure { get { return MOT.Query.Deserializer.String(GetField("UnitOfMeasure")); } set { SetField("UnitOfMeasure", value); } }



        public virtual int UnitOfMeasureId { get { return MOT.Query.Deserializer.Int(GetField("UnitOfMeasureId")); } set { SetField("UnitOfMeasureId", value); } }



        /// <summary>
        /// The price is read as decimal?, while Unitprice2 below is read as a string, so the two
        /// are not interchangeable without parsing.
        /// </summary>
        public virtual decimal? Unitprice { get { return MOT.Query.Deserializer.NullableDecimal(GetField("Unitprice")); } set { SetField("Unitprice", value); } }



        public virtual string Unitprice2 { get { return MOT.Query.Deserializer.String(GetField("Unitprice2")); } set { SetField("Unitprice2", value); } }



        public virtual bool Unspecific { get { return MOT.Query.Deserializer.Boolean(GetField("Unspecific")); } set { SetField("Unspecific", value); } }



        public virtual bool VanstockAvailable { get { return MOT.Query.Deserializer.Boolean(GetField("VanstockAvailable")); } set { SetField("VanstockAvailable", value); } }



        public virtual bool WarrantyTracking { get { return MOT.Query.Deserializer.Boolean(GetField("WarrantyTracking")); } set { SetField("WarrantyTracking", value); } }



        /// <summary>
        /// This starts the query and returns without waiting. Results reach the caller only through
        /// handler. A null handler adds nothing to onResult, so the query still runs but no caller
        /// code sees its result. MaxRecord is never set here, so the request keeps the default of
        /// QueryRequest.
        /// </summary>
        public static void Execute(System.Nullable<System.DateTime> syncDate, bool allowInactive, int synchAlsoThumb, string keyExternalFilter, int keyExternalFilterContext, int keyExternalFilterMatchType, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            MOT.Query.QueryRequest qR = new MOT.Query.QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("syncDate", syncDate);
            qR.AddParameter("allowInactive", allowInactive);
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            qR.AddParameter("keyExternalFilter", keyExternalFilter);
            qR.AddParameter("keyExternalFilterContext", keyExternalFilterContext);
            qR.AddParameter("keyExternalFilterMatchType", keyExternalFilterMatchType);
            qR.RetrieveCount = retrieveCount;
            // Extra parameters are added after the six fixed ones, in the dictionary's enumeration
            // order. A null dictionary simply skips this step.
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kVP in additionalParameter)
                {
                    qR.AddParameter(kVP.Key, kVP.Value);
                }
            }
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;

            // The handler is attached before execute is called, so a result raised during or after
            // execute reaches it.
            qR.onResult += handler;
            qR.execute();
        }



        /// <summary>
        /// This runs the query on the calling thread and turns the result into one record of type
        /// T. T must derive from BaseClass and have a parameterless constructor, so this class or a
        /// subclass can be used. Unlike Execute, it takes no handler, because the result is
        /// returned directly.
        /// </summary>
        public static T GetSingleSynchronous<T>(System.Nullable<System.DateTime> syncDate, bool allowInactive, int synchAlsoThumb, string keyExternalFilter, int keyExternalFilterContext, int keyExternalFilterMatchType, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest qR = new MOT.Query.QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("syncDate", syncDate);
            qR.AddParameter("allowInactive", allowInactive);
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            qR.AddParameter("keyExternalFilter", keyExternalFilter);
            qR.AddParameter("keyExternalFilterContext", keyExternalFilterContext);
            qR.AddParameter("keyExternalFilterMatchType", keyExternalFilterMatchType);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kVP in additionalParameter)
                {
                    qR.AddParameter(kVP.Key, kVP.Value);
                }
            }
            // The fetch is capped at two rows however many records match. ParseSingleResult then
            // works on at most those two.
            qR.MaxRecord = 2;
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(qR.executeSync());
        }



        /// <summary>
        /// This runs the query on the calling thread and parses every returned row into a QueryList
        /// of T. maxRec limits the row count. For example, maxRec 50 sets MaxRecord to 50, and null
        /// falls back to the inherited NumRecordFetch.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(System.Nullable<System.DateTime> syncDate, bool allowInactive, int synchAlsoThumb, string keyExternalFilter, int keyExternalFilterContext, int keyExternalFilterMatchType, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest qR = new MOT.Query.QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("syncDate", syncDate);
            qR.AddParameter("allowInactive", allowInactive);
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            qR.AddParameter("keyExternalFilter", keyExternalFilter);
            qR.AddParameter("keyExternalFilterContext", keyExternalFilterContext);
            qR.AddParameter("keyExternalFilterMatchType", keyExternalFilterMatchType);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kVP in additionalParameter)
                {
                    qR.AddParameter(kVP.Key, kVP.Value);
                }
            }
            // A null maxRec uses NumRecordFetch. Any other value is unwrapped as given, including
            // 0 or a negative number, which this line does not check.
            qR.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qR.executeSync());
        }

        /// <summary>
        /// This overload is the same as the one above, except that ct is passed to executeSync. ct
        /// comes before whereClause and has no default. A call that supplies only the six fixed
        /// arguments therefore binds to the earlier overload, and a caller who wants cancellation
        /// must pass ct in this position, null included.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(System.Nullable<System.DateTime> syncDate, bool allowInactive, int synchAlsoThumb, string keyExternalFilter, int keyExternalFilterContext, int keyExternalFilterMatchType, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest qR = new MOT.Query.QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("syncDate", syncDate);
            qR.AddParameter("allowInactive", allowInactive);
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            qR.AddParameter("keyExternalFilter", keyExternalFilter);
            qR.AddParameter("keyExternalFilterContext", keyExternalFilterContext);
            qR.AddParameter("keyExternalFilterMatchType", keyExternalFilterMatchType);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kVP in additionalParameter)
                {
                    qR.AddParameter(kVP.Key, kVP.Value);
                }
            }
            qR.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            // Only this call differs from the other list overload: executeSync receives the
            // cancellation token.
            return ParseResultList<T>(qR.executeSync(ct));
        }


        /// <summary>
        /// This fills a caller-supplied observable collection when the query finishes, instead of
        /// returning data. The method itself returns as soon as the request has been started. The
        /// collection is filled later from the onResult callback, so callers should rely on
        /// LoadingComplete and the change notification, not on the return of this method.
        /// </summary>
        public static void GetListAsychrounous<T>(System.Nullable<System.DateTime> syncDate, bool allowInactive, int synchAlsoThumb, string keyExternalFilter, int keyExternalFilterContext, int keyExternalFilterMatchType, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // A null target is rejected before any request is built, so no query runs without
            // somewhere to put its rows. The message comes from MApplication.Translate, with
            // "DefineResultList" as the key and an English fallback text.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            MOT.Query.QueryRequest qR = new MOT.Query.QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("syncDate", syncDate);
            qR.AddParameter("allowInactive", allowInactive);
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            qR.AddParameter("keyExternalFilter", keyExternalFilter);
            qR.AddParameter("keyExternalFilterContext", keyExternalFilterContext);
            qR.AddParameter("keyExternalFilterMatchType", keyExternalFilterMatchType);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kVP in additionalParameter)
                {
                    qR.AddParameter(kVP.Key, kVP.Value);
                }
            }
            qR.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;

            // The callback closes over result, so every row of this request goes into the
            // collection that the caller passed in.
            qR.onResult +=
                delegate (QueryResult qRes)
                {
                    // Rows are added only when Init accepts the result. If it returns false,
                    // nothing is added, no notification is raised and LoadingComplete is not
                    // called.
                    if (result.Init(qRes))
                    {
                        // Change notification is switched off during the bulk add and switched
                        // back on before the single NotifyCollectionChanged call below. This way
                        // observers are told once after all rows are in, not as each row is added.
                        result.CollectionChangedActive = false;

                        // Each getNext call moves to the next row, and ParseResult builds a new T
                        // from it. The loop ends when getNext returns false, so an empty result
                        // adds no items.
                        while (qRes.getNext())
                        {
                            result.Add(ParseResult<T>(qRes));
                        }

                        // The flag must be back on before NotifyCollectionChanged, and both must
                        // come after the loop, so that observers see the complete set of rows.
                        result.CollectionChangedActive = true;

                        result.NotifyCollectionChanged();
                        // LoadingComplete receives the RowCount that the result reports, as the
                        // last step after the rows are added and observers are notified.
                        result.LoadingComplete(qRes.RowCount);
                    }
                };

            qR.execute();
        }

        /// <summary>
        /// This builds the request exactly as the list methods do, including the MaxRecord fallback
        /// to NumRecordFetch. It neither attaches a handler nor executes the request, so the caller
        /// decides how and when to run it and must subscribe to onResult before calling execute.
        /// </summary>
        public static MOT.Query.QueryRequest GetQueryRequest(System.Nullable<System.DateTime> syncDate, bool allowInactive, int synchAlsoThumb, string keyExternalFilter, int keyExternalFilterContext, int keyExternalFilterMatchType, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            MOT.Query.QueryRequest qR = new MOT.Query.QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("syncDate", syncDate);
            qR.AddParameter("allowInactive", allowInactive);
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            qR.AddParameter("keyExternalFilter", keyExternalFilter);
            qR.AddParameter("keyExternalFilterContext", keyExternalFilterContext);
            qR.AddParameter("keyExternalFilterMatchType", keyExternalFilterMatchType);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kVP in additionalParameter)
                {
                    qR.AddParameter(kVP.Key, kVP.Value);
                }
            }
            qR.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            return qR;
        }
    }
}
