/*
 * Maps each row of a stored material master query onto typed properties, each of which reads or
 * writes one named field through GetField and SetField. Most getters convert the stored object
 * with a Deserializer helper; two getters cast it directly. The static entry points all build a
 * QueryRequest the same way: the class's query ID and SQL version, the synchAlsoThumb parameter,
 * optional caller parameters, extra clauses, ordering and a row limit. Depending on the method,
 * the request is then run asynchronously with a handler, run synchronously and parsed into one T
 * or a QueryList of T, used to fill an observable collection when the result arrives, or returned
 * without being run.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using Newtonsoft.Json;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Query;

namespace MOT.Sql.warehousing
{
    /// <summary>
    /// Typed row of the replenishment material master query; every property reads and writes a
    /// named field, so a renamed field name breaks the mapping without a compile error.
    /// </summary>
    public class QrReplenishmentMaterialMaster : BaseClass, IMaterialMaster
    {
        /// <summary>
        /// Together with QuerySqlVersion this names the statement the engine runs, so both must
        /// match the stored query definition.
        /// </summary>
        const string Queryname = "FENTEVEX.Sql.warehousing.QrReplenishmentMaterialMaster";
        const int QuerySqlVersion = 6;
        
        /// <summary>
        /// Boolean fields read through Deserializer.Boolean give a plain bool, so unlike
        /// CentralWhAvailable and LocalWhAvailable they cannot report an unknown value; what a
        /// missing field turns into is decided by Deserializer, not here.
        /// </summary>
        public virtual System.Boolean ActivateWhenNoStock
        {
            get { return Deserializer.Boolean(GetField("ActivateWhenNoStock")); }
            // The setter writes under the same key string the getter reads, so the two strings in
            // each property must stay identical; if they differ, the property writes one field and
            // reads another.
            set { SetField("ActivateWhenNoStock", value); }
        }

        public virtual System.Boolean Active
        {
            get { return Deserializer.Boolean(GetField("Active")); }
            set { SetField("Active", value); }
        }

        /// <summary>
        /// The thirteen AddInfo fields are separate string slots, each read and written only under
        /// its own key; they are listed in name order, so AddInfo10 to AddInfo13 come before
        /// AddInfo2.
        /// </summary>
        public virtual System.String AddInfo1
        {
            get { return Deserializer.String(GetField("AddInfo1")); }
            set { SetField("AddInfo1", value); }
        }

        public virtual System.String AddInfo10
        {
            get { return Deserializer.String(GetField("AddInfo10")); }
            set { SetField("AddInfo10", value); }
        }

        public virtual System.String AddInfo11
        {
            get { return Deserializer.String(GetField("AddInfo11")); }
            set { SetField("AddInfo11", value); }
        }

        public virtual System.String AddInfo12
        {
            get { return Deserializer.String(GetField("AddInfo12")); }
            set { SetField("AddInfo12", value); }
        }

        public virtual System.String AddInfo13
        {
            get { return Deserializer.String(GetField("AddInfo13")); }
            set { SetField("AddInfo13", value); }
        }

        public virtual System.String AddInfo2
        {
            get { return Deserializer.String(GetField("AddInfo2")); }
            set { SetField("AddInfo2", value); }
        }

        public virtual System.String AddInfo3
        {
            get { return Deserializer.String(GetField("AddInfo3")); }
            set { SetField("AddInfo3", value); }
        }

        public virtual System.String AddInfo4
        {
            get { return Deserializer.String(GetField("AddInfo4")); }
            set { SetField("AddInfo4", value); }
        }

        public virtual System.String AddInfo5
        {
            get { return Deserializer.String(GetField("AddInfo5")); }
            set { SetField("AddInfo5", value); }
        }

        public virtual System.String AddInfo6
        {
            get { return Deserializer.String(GetField("AddInfo6")); }
            set { SetField("AddInfo6", value); }
        }

        public virtual System.String AddInfo7
        {
            get { return Deserializer.String(GetField("AddInfo7")); }
            set { SetField("AddInfo7", value); }
        }

        public virtual System.String AddInfo8
        {
            get { return Deserializer.String(GetField("AddInfo8")); }
            set { SetField("AddInfo8", value); }
        }

        public virtual System.String AddInfo9
        {
            get { return Deserializer.String(GetField("AddInfo9")); }
            set { SetField("AddInfo9", value); }
        }

        public virtual System.String AdditionalDescription
        {
            get { return Deserializer.String(GetField("AdditionalDescription")); }
            set { SetField("AdditionalDescription", value); }
        }

        public virtual System.Boolean BackflowTracing
        {
            get { return Deserializer.Boolean(GetField("BackflowTracing")); }
            set { SetField("BackflowTracing", value); }
        }

        public virtual System.Boolean BatchNrManaged
        {
            get { return Deserializer.Boolean(GetField("BatchNrManaged")); }
            set { SetField("BatchNrManaged", value); }
        }

        /// <summary>
        /// Int32 fields go through Deserializer.Int and return a plain int, so unlike
        /// ReplacementMatID they give the caller no separate null state.
        /// </summary>
        public virtual System.Int32 BoId
        {
            get { return Deserializer.Int(GetField("BoId")); }
            set { SetField("BoId", value); }
        }

        /// <summary>
        /// Nullable, so an unknown availability stays distinct from false; LocalWhAvailable follows
        /// the same rule.
        /// </summary>
        public virtual System.Boolean? CentralWhAvailable
        {
            get { return Deserializer.NullableBoolean(GetField("CentralWhAvailable")); }
            set { SetField("CentralWhAvailable", value); }
        }

        public virtual System.Int32 ChildCid
        {
            get { return Deserializer.Int(GetField("ChildCid")); }
            set { SetField("ChildCid", value); }
        }

        public virtual System.Boolean Consumable
        {
            get { return Deserializer.Boolean(GetField("Consumable")); }
            set { SetField("Consumable", value); }
        }

        public virtual System.Boolean CreditCustomerNotice
        {
            get { return Deserializer.Boolean(GetField("CreditCustomerNotice")); }
            set { SetField("CreditCustomerNotice", value); }
        }

        public virtual System.String CurrentGroup
        {
            get { return Deserializer.String(GetField("CurrentGroup")); }
            set { SetField("CurrentGroup", value); }
        }

        public virtual System.Boolean CustomerInventoryRelevant
        {
            get { return Deserializer.Boolean(GetField("CustomerInventoryRelevant")); }
            set { SetField("CustomerInventoryRelevant", value); }
        }

        public virtual System.Boolean CustomerSellingAllowed
        {
            get { return Deserializer.Boolean(GetField("CustomerSellingAllowed")); }
            set { SetField("CustomerSellingAllowed", value); }
        }

        public virtual System.String Description
        {
            get { return Deserializer.String(GetField("Description")); }
            set { SetField("Description", value); }
        }

        public virtual System.String EanCode
        {
            get { return Deserializer.String(GetField("EanCode")); }
            set { SetField("EanCode", value); }
        }

        /// <summary>
        /// Typed as Boolean despite its name, so it is read as a flag through Deserializer.Boolean
        /// rather than as text.
        /// </summary>
        public virtual System.Boolean ErrorDesc
        {
            get { return Deserializer.Boolean(GetField("ErrorDesc")); }
            set { SetField("ErrorDesc", value); }
        }

        public virtual System.Boolean Expired
        {
            get { return Deserializer.Boolean(GetField("Expired")); }
            set { SetField("Expired", value); }
        }

        public virtual System.String ExtendedMaterialKey
        {
            get { return Deserializer.String(GetField("ExtendedMaterialKey")); }
            set { SetField("ExtendedMaterialKey", value); }
        }

        public virtual System.String ExternalId2
        {
            get { return Deserializer.String(GetField("ExternalId2")); }
            set { SetField("ExternalId2", value); }
        }

        public virtual System.Boolean FinancialTrack
        {
            get { return Deserializer.Boolean(GetField("FinancialTrack")); }
            set { SetField("FinancialTrack", value); }
        }

        public virtual System.String FwNumber
        {
            get { return Deserializer.String(GetField("FwNumber")); }
            set { SetField("FwNumber", value); }
        }

        public virtual System.String Group
        {
            get { return Deserializer.String(GetField("Group")); }
            set { SetField("Group", value); }
        }

        public virtual System.Int32 Id
        {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        public virtual System.Boolean? LocalWhAvailable
        {
            get { return Deserializer.NullableBoolean(GetField("LocalWhAvailable")); }
            set { SetField("LocalWhAvailable", value); }
        }

        public virtual System.Int32 LogisticsProvider
        {
            get { return Deserializer.Int(GetField("LogisticsProvider")); }
            set { SetField("LogisticsProvider", value); }
        }

        /// <summary>
        /// Read through Deserializer.Int, so callers get an integer rather than a flag, and
        /// deciding what counts as true is left to them; ScrappingAllowed is handled the same way.
        /// </summary>
        public virtual System.Int32 MacAddressRequired
        {
            get { return Deserializer.Int(GetField("MacAddressRequired")); }
            set { SetField("MacAddressRequired", value); }
        }

        public virtual System.String MainGroup
        {
            get { return Deserializer.String(GetField("MainGroup")); }
            set { SetField("MainGroup", value); }
        }

        public virtual System.Boolean Managed
        {
            get { return Deserializer.Boolean(GetField("Managed")); }
            set { SetField("Managed", value); }
        }

        /// <summary>
        /// The key is spelled with a lower-case id in both getter and setter, which differs from
        /// the Master_Id key used by the stock row, so the two spellings must not be aligned by
        /// hand.
        /// </summary>
        public virtual System.Int32 Master_id
        {
            get { return Deserializer.Int(GetField("Master_id")); }
            set { SetField("Master_id", value); }
        }

        public virtual System.String MaterialKey
        {
            get { return Deserializer.String(GetField("MaterialKey")); }
            set { SetField("MaterialKey", value); }
        }

        public virtual System.String PriceCurrency
        {
            get { return Deserializer.String(GetField("PriceCurrency")); }
            set { SetField("PriceCurrency", value); }
        }

        public virtual System.Boolean Purchaseable
        {
            get { return Deserializer.Boolean(GetField("Purchaseable")); }
            set { SetField("Purchaseable", value); }
        }

        /// <summary>
        /// Nullable, so an absent replacement reads as null rather than zero.
        /// </summary>
        public virtual System.Int32? ReplacementMatID
        {
            get { return Deserializer.NullableInt(GetField("ReplacementMatID")); }
            set { SetField("ReplacementMatID", value); }
        }

        public virtual System.Int32 ScrappingAllowed
        {
            get { return Deserializer.Int(GetField("ScrappingAllowed")); }
            set { SetField("ScrappingAllowed", value); }
        }

        public virtual System.Boolean SerialNumberManaged
        {
            get { return Deserializer.Boolean(GetField("SerialNumberManaged")); }
            set { SetField("SerialNumberManaged", value); }
        }

        public virtual System.Boolean SplitValueManaged
        {
            get { return Deserializer.Boolean(GetField("SplitValueManaged")); }
            set { SetField("SplitValueManaged", value); }
        }

        public virtual System.Boolean StockOnly
        {
            get { return Deserializer.Boolean(GetField("StockOnly")); }
            set { SetField("StockOnly", value); }
        }

        public virtual System.String SubGroup
        {
            get { return Deserializer.String(GetField("SubGroup")); }
            set { SetField("SubGroup", value); }
        }

        public virtual System.Boolean Substituted
        {
            get { return Deserializer.Boolean(GetField("Substituted")); }
            set { SetField("Substituted", value); }
        }

        public virtual System.String SubstitutionMatNr
        {
            get { return Deserializer.String(GetField("SubstitutionMatNr")); }
            set { SetField("SubstitutionMatNr", value); }
        }

        public virtual System.DateTime? SuspendReplenishmentUntil
        {
            // Cast directly instead of going through Deserializer: a stored null gives null, but a
            // stored value of another type throws InvalidCastException.
            get { return (System.DateTime?)(GetField("SuspendReplenishmentUntil")); }
            set { SetField("SuspendReplenishmentUntil", value); }
        }

        public virtual System.Boolean TagNumberManaged
        {
            get { return Deserializer.Boolean(GetField("TagNumberManaged")); }
            set { SetField("TagNumberManaged", value); }
        }

        public virtual System.Byte[] Thumbnail
        {
            // Same direct cast as above: null passes through, any non-byte-array value throws.
            get { return (System.Byte[])(GetField("Thumbnail")); }
            set { SetField("Thumbnail", value); }
        }

        public virtual System.String Type
        {
            get { return Deserializer.String(GetField("Type")); }
            set { SetField("Type", value); }
        }

        public virtual System.String UnitOfMeasure
        {
            get { return Deserializer.String(GetField("UnitOfMeasure")); }
            set { SetField("UnitOfMeasure", value); }
        }

        public virtual System.Int32 UnitOfMeasureId
        {
            get { return Deserializer.Int(GetField("UnitOfMeasureId")); }
            set { SetField("UnitOfMeasureId", value); }
        }

        /// <summary>
        /// Read as a nullable decimal, so a missing price stays null instead of becoming zero;
        /// Unitprice2 is a separate string field and is not derived from this one.
        /// </summary>
        public virtual System.Decimal? Unitprice
        {
            get { return Deserializer.NullableDecimal(GetField("Unitprice")); }
            set { SetField("Unitprice", value); }
        }

        public virtual System.String Unitprice2
        {
            get { return Deserializer.String(GetField("Unitprice2")); }
            set { SetField("Unitprice2", value); }
        }

        public virtual System.Boolean Unspecific
        {
            get { return Deserializer.Boolean(GetField("Unspecific")); }
            set { SetField("Unspecific", value); }
        }

        public virtual System.Boolean VanstockAvailable
        {
            get { return Deserializer.Boolean(GetField("VanstockAvailable")); }
            set { SetField("VanstockAvailable", value); }
        }

        public virtual System.Boolean WarrantyTracking
        {
            get { return Deserializer.Boolean(GetField("WarrantyTracking")); }
            set { SetField("WarrantyTracking", value); }
        }

        /// <summary>
        /// With all defaults, the request carries only the query ID, the SQL version,
        /// synchAlsoThumb and RetrieveCount false; every other argument is optional.
        /// </summary>
        public static void Execute(System.Int32 synchAlsoThumb, MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Boolean retrieveCount = false)
        {
            // Fire-and-forget form: MaxRecord is never set here, so the QueryRequest default
            // applies, and rows reach the caller only through handler.
            QueryRequest qR = new QueryRequest();
            // QueryID and SqlVersion come from the class constants, so every request built by this
            // class names the same statement.
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            // Caller parameters are added after synchAlsoThumb, so one named "synchAlsoThumb" in
            // additionalParameter reaches AddParameter a second time, and AddParameter decides
            // which value holds.
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            qR.RetrieveCount = retrieveCount;
            // A null additionalParameter skips the loop; otherwise entries are added in the
            // dictionary's enumeration order.
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            // The clause and order lists are handed to the request as given, and null is passed
            // through unchanged.
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            // Adding a null handler to the event leaves the invocation list unchanged, so the
            // query still runs, but its result is not delivered anywhere.
            qR.onResult += handler;
            // execute is called only after onResult has been attached, so the handler is already
            // registered before any result can be raised.
            qR.execute();
        }

        /// <summary>
        /// synchAlsoThumb is always sent as a query parameter in every entry point of this class.
        /// </summary>
        public static T GetSingleSynchronous<T>(System.Int32 synchAlsoThumb, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // Builds the same request as Execute, except that MaxRecord is fixed and no handler is
            // attached, because the parsed row is returned directly.
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            // Two rows rather than one, so the parsed result can tell a single match from several;
            // what ParseSingleResult does with the second row is decided there.
            qR.MaxRecord = 2;
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            // executeSync returns the query result, which goes straight into ParseSingleResult;
            // nothing here catches exceptions, so a failure in either call reaches the caller.
            return ParseSingleResult<T>(qR.executeSync());
        }

        public static QueryList<T> GetListSynchrounous<T>(System.Int32 synchAlsoThumb, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // Builds the same request that GetQueryRequest returns, then runs it synchronously and
            // parses every row into a QueryList of T.
            QueryRequest qR = new QueryRequest();
            // Two overloads differ only by the cancellation token, so callers passing a token
            // explicitly pick this one; a null token is handed to executeSync unchanged.
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            // A null maxRec falls back to the class-wide NumRecordFetch limit; any non-null value,
            // zero included, is passed through as given.
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            // ParseResultList reads all rows the engine returned, so the list can be no longer
            // than the MaxRecord value set above.
            return ParseResultList<T>(qR.executeSync());
        }

        public static QueryList<T> GetListSynchrounous<T>(System.Int32 synchAlsoThumb, System.Threading.CancellationToken? ct, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            // Example: with maxRec null and NumRecordFetch at 100, MaxRecord becomes 100; with
            // maxRec 5 it becomes 5, whatever NumRecordFetch is.
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            // The nullable token is forwarded to executeSync unchanged, so what happens with a
            // null or cancelled token is decided there; in every other respect this overload
            // matches the one above.
            return ParseResultList<T>(qR.executeSync(ct));
        }

        /// <summary>
        /// The handler below captures result in its closure, so the instance checked here is the
        /// same one that Init and Add act on when the result arrives.
        /// </summary>
        public static void GetListAsychrounous<T>(System.Int32 synchAlsoThumb, QueryObservableCollection<T> result, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a missing target list throws synchronously
            // and no query is started.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            // Runs when the engine raises onResult, which need not be on the caller's thread; the
            // list is filled there, not before GetListAsychrounous returns.
            qR.onResult +=
                qRes =>
                {
                    // If Init rejects the result, no rows are added and LoadingComplete is not
                    // called, so the list keeps whatever state Init left it in.
                    if (result.Init(qRes))
                    {
                        // Notifications stay off while rows are appended so observers see one
                        // change for the whole batch, not one per row; the order off, add, on,
                        // notify must be kept.
                        result.CollectionChangedActive = false;
                        // The loop ends when getNext returns false; for an empty result it adds
                        // nothing, but the collection is still notified and LoadingComplete is
                        // still called, because Init accepted the result.
                        while (qRes.getNext())
                        {
                            // ParseResult reads the row the cursor currently stands on, so it has
                            // to run after each getNext and before the next one.
                            result.Add(ParseResult<T>(qRes));
                        }
                        result.CollectionChangedActive = true;
                        result.NotifyCollectionChanged();
                        // RowCount is passed after the loop so the collection learns the total
                        // only once every row has been added.
                        result.LoadingComplete(qRes.RowCount);
                    }
                };
            // execute is called last, after the handler is attached, so whenever the result is
            // raised it reaches the collection.
            qR.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods but neither executes it nor attaches a
        /// handler; the caller owns running it.
        /// </summary>
        public static QueryRequest GetQueryRequest(System.Int32 synchAlsoThumb, List<System.String> whereClause = null, List<System.String> orderByClause = null, Dictionary<System.String, Object> additionalParameter = null, System.Int32? maxRec = null, System.Boolean retrieveCount = false)
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                    qR.AddParameter(kv.Key, kv.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            // onResult is left empty, so a caller who runs this request with execute must attach a
            // handler first to receive rows; executeSync returns the rows directly instead.
            return qR;
        }
        
        /// <summary>
        /// Constructor of QrReplenishmentMaterialMaster class.
        /// </summary>
        public QrReplenishmentMaterialMaster() : base()
        {

        }
    }
}
