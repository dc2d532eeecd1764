/*
 * Represents a material master record whose typed properties read and write named fields through
 * GetField and SetField, with Deserializer turning stored values into bool, int, string, decimal
 * and nullable types. The static methods build a QueryRequest for one fixed query identifier and
 * SQL version. Each builder adds the synchAlsoThumb parameter first, then any extra parameters,
 * the where and order clauses and the count flag. Execute and GetListAsychrounous run the request
 * and deliver rows through an onResult callback. GetSingleSynchronous and both GetListSynchrounous
 * overloads call executeSync and parse the returned result into T. GetQueryRequest returns the
 * configured request without running it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Newtonsoft.Json;

using EvviRel;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

using MOT.Query;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Sql.warehousing;

namespace MOT.Sql.warehousing
{
    public class QrStockMaterialMaster : BaseClass, IMaterialMaster
    {
        #region Constants

        /// <summary>
        /// Sent as QueryID by every builder in this class; together with QuerySqlVersion it selects
        /// the query that the request runs.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.warehousing.QrStockMaterialMaster";
        /// <summary>
        /// Sent as SqlVersion alongside Queryname in every request this class builds.
        /// </summary>
        private const int QuerySqlVersion = 6;

        #endregion

        #region Deserialize Property

        /// <summary>
        /// Every property follows one pattern: the getter fetches a field by its string key and
        /// converts it, and the setter stores the raw value under the same key. The key must match
        /// the field name exactly, and a misspelling compiles without error.
        /// </summary>
        public virtual bool ActivateWhenNoStock { get { return Deserializer.Boolean(GetField("ActivateWhenNoStock")); } set { SetField("ActivateWhenNoStock", value); }}


        public virtual bool Active { get { return Deserializer.Boolean(GetField("Active")); } set { SetField("Active", value); }}


        public virtual string AddInfo1 { get { return Deserializer.String(GetField("AddInfo1")); } set { SetField("AddInfo1", value); }}


        public virtual string AddInfo10 { get { return Deserializer.String(GetField("AddInfo10")); } set { SetField("AddInfo10", value); }}


        public virtual string AddInfo11 { get { return Deserializer.String(GetField("AddInfo11")); } set { SetField("AddInfo11", value); }}


        public virtual string AddInfo12 { get { return Deserializer.String(GetField("AddInfo12")); } set { SetField("AddInfo12", value); }}


        public virtual string AddInfo13 { get { return Deserializer.String(GetField("AddInfo13")); } set { SetField("AddInfo13", value); }}


        public virtual string AddInfo2 { get { return Deserializer.String(GetField("AddInfo2")); } set { SetField("AddInfo2", value); }}


        public virtual string AddInfo3 { get { return Deserializer.String(GetField("AddInfo3")); } set { SetField("AddInfo3", value); }}


        public virtual string AddInfo4 { get { return Deserializer.String(GetField("AddInfo4")); } set { SetField("AddInfo4", value); }}


        public virtual string AddInfo5 { get { return Deserializer.String(GetField("AddInfo5")); } set { SetField("AddInfo5", value); }}


        public virtual string AddInfo6 { get { return Deserializer.String(GetField("AddInfo6")); } set { SetField("AddInfo6", value); }}


        public virtual string AddInfo7 { get { return Deserializer.String(GetField("AddInfo7")); } set { SetField("AddInfo7", value); }}


        public virtual string AddInfo8 { get { return Deserializer.String(GetField("AddInfo8")); } set { SetField("AddInfo8", value); }}


        public virtual string AddInfo9 { get { return Deserializer.String(GetField("AddInfo9")); } set { SetField("AddInfo9", value); }}


        public virtual string AdditionalDescription { get { return Deserializer.String(GetField("AdditionalDescription")); } set { SetField("AdditionalDescription", value); }}


        public virtual bool BackflowTracing { get { return Deserializer.Boolean(GetField("BackflowTracing")); } set { SetField("BackflowTracing", value); }}


        public virtual bool BatchNrManaged { get { return Deserializer.Boolean(GetField("BatchNrManaged")); } set { SetField("BatchNrManaged", value); }}


        /// <summary>
        /// Non-nullable int fields go through Deserializer.Int, so a missing value reaches callers
        /// as whatever Int returns, not as null.
        /// </summary>
        public virtual int BoId { get { return Deserializer.Int(GetField("BoId")); } set { SetField("BoId", value); }}


        /// <summary>
        /// Read with NullableBoolean, unlike the plain bool properties, so an absent value stays
        /// distinguishable from false.
        /// </summary>
        public virtual bool? CentralWhAvailable { get { return Deserializer.NullableBoolean(GetField("CentralWhAvailable")); } set { SetField("CentralWhAvailable", value); }}


        public virtual int ChildCid { get { return Deserializer.Int(GetField("ChildCid")); } set { SetField("ChildCid", value); }}


        public virtual bool Consumable { get { return Deserializer.Boolean(GetField("Consumable")); } set { SetField("Consumable", value); }}


        public virtual bool CreditCustomerNotice { get { return Deserializer.Boolean(GetField("CreditCustomerNotice")); } set { SetField("CreditCustomerNotice", value); }}


        public virtual string CurrentGroup { get { return Deserializer.String(GetField("CurrentGroup")); } set { SetField("CurrentGroup", value); }}


        public virtual bool CustomerInventoryRelevant { get { return Deserializer.Boolean(GetField("CustomerInventoryRelevant")); } set { SetField("CustomerInventoryRelevant", value); }}


        public virtual bool CustomerSellingAllowed { get { return Deserializer.Boolean(GetField("CustomerSellingAllowed")); } set { SetField("CustomerSellingAllowed", value); }}


        public virtual string Description { get { return Deserializer.String(GetField("Description")); } set { SetField("Description", value); }}


        public virtual string EanCode { get { return Deserializer.String(GetField("EanCode")); } set { SetField("EanCode", value); }}


        public virtual bool ErrorDesc { get { return Deserializer.Boolean(GetField("ErrorDesc")); } set { SetField("ErrorDesc", value); }}


        public virtual bool Expired { get { return Deserializer.Boolean(GetField("Expired")); } set { SetField("Expired", value); }}


        public virtual string ExtendedMaterialKey { get { return Deserializer.String(GetField("ExtendedMaterialKey")); } set { SetField("ExtendedMaterialKey", value); }}


        public virtual string ExternalId2 { get { return Deserializer.String(GetField("ExternalId2")); } set { SetField("ExternalId2", value); }}


        public virtual bool FinancialTrack { get { return Deserializer.Boolean(GetField("FinancialTrack")); } set { SetField("FinancialTrack", value); }}


        public virtual string FwNumber { get { return Deserializer.String(GetField("FwNumber")); } set { SetField("FwNumber", value); }}


        public virtual string Group { get { return Deserializer.String(GetField("Group")); } set { SetField("Group", value); }}


        public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); }}


        public virtual bool? LocalWhAvailable { get { return Deserializer.NullableBoolean(GetField("LocalWhAvailable")); } set { SetField("LocalWhAvailable", value); }}


        public virtual int LogisticsProvider { get { return Deserializer.Int(GetField("LogisticsProvider")); } set { SetField("LogisticsProvider", value); }}


        /// <summary>
        /// Stored and exposed as an int rather than a bool, so callers compare numbers here;
        /// ScrappingAllowed below does the same.
        /// </summary>
        public virtual int MacAddressRequired { get { return Deserializer.Int(GetField("MacAddressRequired")); } set { SetField("MacAddressRequired", value); }}


        public virtual string MainGroup { get { return Deserializer.String(GetField("MainGroup")); } set { SetField("MainGroup", value); }}


        public virtual bool Managed { get { return Deserializer.Boolean(GetField("Managed")); } set { SetField("Managed", value); }}


        public virtual int Master_id { get { return Deserializer.Int(GetField("Master_id")); } set { SetField("Master_id", value); }}


        public virtual string MaterialKey { get { return Deserializer.String(GetField("MaterialKey")); } set { SetField("MaterialKey", value); }}


        public virtual string PriceCurrency { get { return Deserializer.String(GetField("PriceCurrency")); } set { SetField("PriceCurrency", value); }}


        public virtual bool Purchaseable { get { return Deserializer.Boolean(GetField("Purchaseable")); } set { SetField("Purchaseable", value); }}


        /// <summary>
        /// Nullable int, so a record without this value yields null instead of a number.
        /// </summary>
        public virtual int? ReplacementMatID { get { return Deserializer.NullableInt(GetField("ReplacementMatID")); } set { SetField("ReplacementMatID", value); }}


        public virtual int ScrappingAllowed { get { return Deserializer.Int(GetField("ScrappingAllowed")); } set { SetField("ScrappingAllowed", value); }}


        public virtual bool SerialNumberManaged { get { return Deserializer.Boolean(GetField("SerialNumberManaged")); } set { SetField("SerialNumberManaged", value); }}


        public virtual bool SplitValueManaged { get { return Deserializer.Boolean(GetField("SplitValueManaged")); } set { SetField("SplitValueManaged", value); }}


        public virtual bool StockOnly { get { return Deserializer.Boolean(GetField("StockOnly")); } set { SetField("StockOnly", value); }}


        public virtual string SubGroup { get { return Deserializer.String(GetField("SubGroup")); } set { SetField("SubGroup", value); }}


        public virtual bool Substituted { get { return Deserializer.Boolean(GetField("Substituted")); } set { SetField("Substituted", value); }}


        public virtual string SubstitutionMatNr { get { return Deserializer.String(GetField("SubstitutionMatNr")); } set { SetField("SubstitutionMatNr", value); }}


        /// <summary>
        /// Uses a direct cast instead of Deserializer: a null field gives null and a boxed DateTime
        /// unboxes, but any other stored type, such as a string, throws InvalidCastException.
        /// </summary>
        public virtual DateTime? SuspendReplenishmentUntil { get { return (DateTime?)GetField("SuspendReplenishmentUntil"); } set { SetField("SuspendReplenishmentUntil", value); }}


        public virtual bool TagNumberManaged { get { return Deserializer.Boolean(GetField("TagNumberManaged")); } set { SetField("TagNumberManaged", value); }}


        /// <summary>
        /// Also a direct cast, so null passes through and a field holding anything other than a
        /// byte array throws InvalidCastException.
        /// </summary>
        public virtual byte[] Thumbnail { get { return (byte[]) GetField("Thumbnail"); } set { SetField("Thumbnail", value); }}


        public virtual string Type { get { return Deserializer.String(GetField("Type")); } set { SetField("Type", value); }}


        public virtual string UnitOfMeasure { get { return Deserializer.String(GetField("UnitOfMeasure")); } set { SetField("UnitOfMeasure", value); }}


        public virtual int UnitOfMeasureId { get { return Deserializer.Int(GetField("UnitOfMeasureId")); } set { SetField("UnitOfMeasureId", value); }}


        /// <summary>
        /// Read as a nullable decimal, while Unitprice2 below is read as a string and so is not
        /// numeric.
        /// </summary>
        public virtual decimal? Unitprice { get { return Deserializer.NullableDecimal(GetField("Unitprice")); } set { SetField("Unitprice", value); }}


        public virtual string Unitprice2 { get { return Deserializer.String(GetField("Unitprice2")); } set { SetField("Unitprice2", value); }}


        public virtual bool Unspecific { get { return Deserializer.Boolean(GetField("Unspecific")); } set { SetField("Unspecific", value); }}


        public virtual bool VanstockAvailable { get { return Deserializer.Boolean(GetField("VanstockAvailable")); } set { SetField("VanstockAvailable", value); }}


        public virtual bool WarrantyTracking { get { return Deserializer.Boolean(GetField("WarrantyTracking")); } set { SetField("WarrantyTracking", value); }}


        #endregion

        #region Query Execution Methods

        /// <summary>
        /// Runs the query without returning its rows; results reach the caller only through
        /// handler, attached to onResult before execute is called. With handler null, the += adds
        /// nothing and no one receives the result.
        /// </summary>
        public static void Execute(int synchAlsoThumb, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            // synchAlsoThumb is added before the caller's parameters. An entry with the same key
            // in additionalParameter is added a second time, and what that does depends on
            // AddParameter.
            query.AddParameter("synchAlsoThumb", synchAlsoThumb);
            query.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
            {
                // Each extra parameter is added in the dictionary's enumeration order, under its
                // own key and value.
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            // Both clause lists are assigned as given, including null, and are not copied, so the
            // request holds the caller's list instances.
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // Subscribed before execute so that the handler is in place when the result arrives.
            query.onResult += handler;
            query.execute();
        }

        /// <summary>
        /// Fetches one record as T synchronously. Unlike the list methods, it fixes the row limit
        /// instead of taking maxRec.
        /// </summary>
        public static T GetSingleSynchronous<T>(int synchAlsoThumb, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            // Caps the fetch at two rows rather than one. ParseSingleResult therefore receives at
            // most two rows from which to build the single value.
            query.MaxRecord = 2;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // executeSync hands its result straight to ParseSingleResult<T>, so the record is
            // available when this method returns.
            return ParseSingleResult<T>(query.executeSync());
        }

        /// <summary>
        /// Synchronous list fetch parsed into a QueryList&lt;T&gt;. The row limit is maxRec when
        /// given, otherwise the inherited NumRecordFetch.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(int synchAlsoThumb, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            // Example: maxRec = 50 sets MaxRecord to 50; maxRec = null falls back to
            // NumRecordFetch. The cast is reached only when maxRec has a value.
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return ParseResultList<T>(query.executeSync());
        }

        /// <summary>
        /// Same as the overload above except that the optional cancellation token is passed to
        /// executeSync. The token is a nullable parameter placed second, so callers pass it, or
        /// null, before any clause lists.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(int synchAlsoThumb, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            // The token, possibly null, goes to executeSync unchanged; how cancellation ends the
            // call is up to executeSync.
            return ParseResultList<T>(query.executeSync(ct));
        }

        /// <summary>
        /// Fills the caller's observable collection in the onResult callback instead of returning
        /// rows. The method returns as soon as the query starts.
        /// </summary>
        public static void GetListAsychrounous<T>(int synchAlsoThumb, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a missing collection fails at once with a
            // translated message, not later inside the callback.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // The callback closes over result, so the collection passed in is the one filled when
            // the query completes.
            query.onResult += delegate(QueryResult qRes)
            {
                // Rows are added only when Init accepts this result. Otherwise nothing is added
                // and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Rows are added while CollectionChangedActive is false. After it is set back
                    // to true, one explicit NotifyCollectionChanged call follows the whole batch.
                    result.CollectionChangedActive = false;
                    // getNext advances through the result. Each row is parsed into a new T and
                    // appended in the order the result yields it.
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Passes the result's RowCount to the collection after all rows have been
                    // added and the change notification has been sent.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // execute starts the query; the collection is filled later, when onResult fires, not
            // before this method returns.
            query.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods, with the same parameter order, row limit
        /// rule and clauses, but attaches no handler and does not execute it. The caller subscribes
        /// to onResult and runs the request.
        /// </summary>
        public static QueryRequest GetQueryRequest(int synchAlsoThumb, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            // Same fallback as the list methods: MaxRecord is maxRec when given, otherwise
            // NumRecordFetch.
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return query;
        }

        #endregion
    }
}
