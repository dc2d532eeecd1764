/*
 * Maps the rows of one named server-side query onto typed, overridable properties and builds the
 * requests that fetch those rows. Each property reads or writes one named column through the
 * inherited GetField/SetField store and converts the value on read, mostly through Deserializer
 * helpers. Every static method builds a QueryRequest with the same query id, SQL version and
 * synchAlsoThumb parameter, then adds the caller's extra parameters, filter and ordering. The
 * request is then run asynchronously with a callback, run synchronously and parsed into one T or a
 * list, streamed into an observable collection, or returned unsent. T can be any BaseClass with a
 * parameterless constructor, so results need not be parsed into this class.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvviRel;
using ch.evvirel.mlogistics.core;
using System.Threading;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Query;

namespace MOT.Sql.warehousing.delivery

{
    /**   \file
    * Automatic generated serialize/deserialize class of the main Query as described:
    *
    * Name of Query: QrDemandLineMaterialMaster
    *
    * QuerySQLVersion:4
     *
    * Attention: This CS-File is generated, every modifications will be overwritten by next generation. 
    */
    public class QrDemandLineMaterialMaster : BaseClass, IMaterialMaster
    {
        /// <summary>
        /// Sent as QueryID by all six request builders below, so this one string names the query
        /// every request asks for, and changing it redirects all of them at once.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.warehousing.delivery.QrDemandLineMaterialMaster";

        /// <summary>
        /// Sent as SqlVersion next to Queryname in every request built below; as a compile-time
        /// constant it cannot be changed per call by callers.
        /// </summary>
        private const int QuerySqlVersion = 4;

		#region Parameter static read-write properties
		#endregion Parameter static read-write properties
        #region Fields read-write properties
        /// <summary>
        /// Each property is a thin view over the inherited field store. The getter looks the value
        /// up by its column name on every access and converts it, and the setter writes under the
        /// same name. Nothing is cached in this class, so the key string in get and in set must
        /// match each other and the query's column; a mismatch would read one entry and write
        /// another.
        /// </summary>
        virtual public bool ActivateWhenNoStock
        {
            get
            {
                // The string key is the only link to the row's column; Deserializer.Boolean turns
                // the stored object into the non-nullable bool this property exposes.
                return Deserializer.Boolean(this.GetField("ActivateWhenNoStock"));                
            }
            set
            {
                this.SetField("ActivateWhenNoStock", value);
            }
        }

        /// <summary>
        /// Separate column from ActivateWhenNoStock above; each setter writes only its own key, so
        /// setting one flag never changes the other.
        /// </summary>
        virtual public bool Active
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Active"));                
            }
            set
            {
                this.SetField("Active", value);
            }
        }

        /// <summary>
        /// AddInfo1 to AddInfo13 are thirteen free string columns handled identically; they are
        /// declared in text order, so AddInfo10 to AddInfo13 come between AddInfo1 and AddInfo2.
        /// </summary>
        virtual public string AddInfo1
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo1"));                
            }
            set
            {
                this.SetField("AddInfo1", value);
            }
        }

        virtual public string AddInfo10
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo10"));                
            }
            set
            {
                this.SetField("AddInfo10", value);
            }
        }

        virtual public string AddInfo11
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo11"));                
            }
            set
            {
                this.SetField("AddInfo11", value);
            }
        }

        virtual public string AddInfo12
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo12"));                
            }
            set
            {
                this.SetField("AddInfo12", value);
            }
        }

        virtual public string AddInfo13
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo13"));                
            }
            set
            {
                this.SetField("AddInfo13", value);
            }
        }

        virtual public string AddInfo2
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo2"));                
            }
            set
            {
                this.SetField("AddInfo2", value);
            }
        }

        virtual public string AddInfo3
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo3"));                
            }
            set
            {
                this.SetField("AddInfo3", value);
            }
        }

        virtual public string AddInfo4
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo4"));                
            }
            set
            {
                this.SetField("AddInfo4", value);
            }
        }

        virtual public string AddInfo5
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo5"));                
            }
            set
            {
                this.SetField("AddInfo5", value);
            }
        }

        virtual public string AddInfo6
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo6"));                
            }
            set
            {
                this.SetField("AddInfo6", value);
            }
        }

        virtual public string AddInfo7
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo7"));                
            }
            set
            {
                this.SetField("AddInfo7", value);
            }
        }

        virtual public string AddInfo8
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo8"));                
            }
            set
            {
                this.SetField("AddInfo8", value);
            }
        }

        virtual public string AddInfo9
        {
            get
            {
                return Deserializer.String(this.GetField("AddInfo9"));                
            }
            set
            {
                this.SetField("AddInfo9", value);
            }
        }

        virtual public string AdditionalDescription
        {
            get
            {
                return Deserializer.String(this.GetField("AdditionalDescription"));                
            }
            set
            {
                this.SetField("AdditionalDescription", value);
            }
        }

        virtual public bool BackflowTracing
        {
            get
            {
                return Deserializer.Boolean(this.GetField("BackflowTracing"));                
            }
            set
            {
                this.SetField("BackflowTracing", value);
            }
        }

        /// <summary>
        /// BatchNrManaged, SerialNumberManaged, SplitValueManaged and TagNumberManaged are four
        /// independent bool columns; no code here couples them, so any combination can be set.
        /// </summary>
        virtual public bool BatchNrManaged
        {
            get
            {
                return Deserializer.Boolean(this.GetField("BatchNrManaged"));                
            }
            set
            {
                this.SetField("BatchNrManaged", value);
            }
        }

        /// <summary>
        /// Read through Deserializer.Int into a plain int, unlike ReplacementMatID further down, so
        /// this property has no null state to report a missing value with.
        /// </summary>
        virtual public int BoId
        {
            get
            {
                return Deserializer.Int(this.GetField("BoId"));                
            }
            set
            {
                this.SetField("BoId", value);
            }
        }

        /// <summary>
        /// One of two bool? columns, with LocalWhAvailable, read through NullableBoolean; callers
        /// must handle true, false and null, while VanstockAvailable is a plain bool.
        /// </summary>
        virtual public bool? CentralWhAvailable
        {
            get
            {
                return Deserializer.NullableBoolean(this.GetField("CentralWhAvailable"));                
            }
            set
            {
                this.SetField("CentralWhAvailable", value);
            }
        }

        virtual public int ChildCid
        {
            get
            {
                return Deserializer.Int(this.GetField("ChildCid"));                
            }
            set
            {
                this.SetField("ChildCid", value);
            }
        }

        virtual public bool Consumable
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Consumable"));                
            }
            set
            {
                this.SetField("Consumable", value);
            }
        }

        virtual public bool CreditCustomerNotice
        {
            get
            {
                return Deserializer.Boolean(this.GetField("CreditCustomerNotice"));                
            }
            set
            {
                this.SetField("CreditCustomerNotice", value);
            }
        }

        /// <summary>
        /// CurrentGroup, Group, MainGroup and SubGroup are four separate string columns; no setter
        /// here keeps them consistent with each other.
        /// </summary>
        virtual public string CurrentGroup
        {
            get
            {
                return Deserializer.String(this.GetField("CurrentGroup"));                
            }
            set
            {
                this.SetField("CurrentGroup", value);
            }
        }

        virtual public bool CustomerInventoryRelevant
        {
            get
            {
                return Deserializer.Boolean(this.GetField("CustomerInventoryRelevant"));                
            }
            set
            {
                this.SetField("CustomerInventoryRelevant", value);
            }
        }

        virtual public bool CustomerSellingAllowed
        {
            get
            {
                return Deserializer.Boolean(this.GetField("CustomerSellingAllowed"));                
            }
            set
            {
                this.SetField("CustomerSellingAllowed", value);
            }
        }

        virtual public string Description
        {
            get
            {
                return Deserializer.String(this.GetField("Description"));                
            }
            set
            {
                this.SetField("Description", value);
            }
        }

        virtual public string EanCode
        {
            get
            {
                return Deserializer.String(this.GetField("EanCode"));                
            }
            set
            {
                this.SetField("EanCode", value);
            }
        }

        virtual public bool ErrorDesc
        {
            get
            {
                return Deserializer.Boolean(this.GetField("ErrorDesc"));                
            }
            set
            {
                this.SetField("ErrorDesc", value);
            }
        }

        virtual public bool Expired
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Expired"));                
            }
            set
            {
                this.SetField("Expired", value);
            }
        }

        virtual public string ExtendedMaterialKey
        {
            get
            {
                return Deserializer.String(this.GetField("ExtendedMaterialKey"));                
            }
            set
            {
                this.SetField("ExtendedMaterialKey", value);
            }
        }

        virtual public string ExternalId2
        {
            get
            {
                return Deserializer.String(this.GetField("ExternalId2"));                
            }
            set
            {
                this.SetField("ExternalId2", value);
            }
        }

        virtual public bool FinancialTrack
        {
            get
            {
                return Deserializer.Boolean(this.GetField("FinancialTrack"));                
            }
            set
            {
                this.SetField("FinancialTrack", value);
            }
        }

        virtual public string FwNumber
        {
            get
            {
                return Deserializer.String(this.GetField("FwNumber"));                
            }
            set
            {
                this.SetField("FwNumber", value);
            }
        }

        virtual public string Group
        {
            get
            {
                return Deserializer.String(this.GetField("Group"));                
            }
            set
            {
                this.SetField("Group", value);
            }
        }

        /// <summary>
        /// Non-nullable like BoId and ChildCid; ReplacementMatID is the only nullable int in this
        /// type.
        /// </summary>
        virtual public int Id
        {
            get
            {
                return Deserializer.Int(this.GetField("Id"));                
            }
            set
            {
                this.SetField("Id", value);
            }
        }

        virtual public bool? LocalWhAvailable
        {
            get
            {
                return Deserializer.NullableBoolean(this.GetField("LocalWhAvailable"));                
            }
            set
            {
                this.SetField("LocalWhAvailable", value);
            }
        }

        virtual public int LogisticsProvider
        {
            get
            {
                return Deserializer.Int(this.GetField("LogisticsProvider"));                
            }
            set
            {
                this.SetField("LogisticsProvider", value);
            }
        }

        /// <summary>
        /// Typed as int, not bool, like ScrappingAllowed, so it goes through Deserializer.Int and
        /// can carry any integer the query returns; compare it with numbers, not true/false.
        /// </summary>
        virtual public int MacAddressRequired
        {
            get
            {
                return Deserializer.Int(this.GetField("MacAddressRequired"));                
            }
            set
            {
                this.SetField("MacAddressRequired", value);
            }
        }

        virtual public string MainGroup
        {
            get
            {
                return Deserializer.String(this.GetField("MainGroup"));                
            }
            set
            {
                this.SetField("MainGroup", value);
            }
        }

        virtual public bool Managed
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Managed"));                
            }
            set
            {
                this.SetField("Managed", value);
            }
        }

        virtual public string Manufacturer
        {
            get
            {
                return Deserializer.String(this.GetField("Manufacturer"));                
            }
            set
            {
                this.SetField("Manufacturer", value);
            }
        }

        virtual public string MaterialKey
        {
            get
            {
                return Deserializer.String(this.GetField("MaterialKey"));                
            }
            set
            {
                this.SetField("MaterialKey", value);
            }
        }

        virtual public string PriceCurrency
        {
            get
            {
                return Deserializer.String(this.GetField("PriceCurrency"));                
            }
            set
            {
                this.SetField("PriceCurrency", value);
            }
        }

        virtual public bool Purchaseable
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Purchaseable"));                
            }
            set
            {
                this.SetField("Purchaseable", value);
            }
        }

        /// <summary>
        /// The only int? here; NullableInt lets the getter return null, so callers need HasValue or
        /// ?? before using it as a number.
        /// </summary>
        virtual public int? ReplacementMatID
        {
            get
            {
                return Deserializer.NullableInt(this.GetField("ReplacementMatID"));                
            }
            set
            {
                this.SetField("ReplacementMatID", value);
            }
        }

        virtual public int ScrappingAllowed
        {
            get
            {
                return Deserializer.Int(this.GetField("ScrappingAllowed"));                
            }
            set
            {
                this.SetField("ScrappingAllowed", value);
            }
        }

        virtual public bool SerialNumberManaged
        {
            get
            {
                return Deserializer.Boolean(this.GetField("SerialNumberManaged"));                
            }
            set
            {
                this.SetField("SerialNumberManaged", value);
            }
        }

        virtual public bool SplitValueManaged
        {
            get
            {
                return Deserializer.Boolean(this.GetField("SplitValueManaged"));                
            }
            set
            {
                this.SetField("SplitValueManaged", value);
            }
        }

        virtual public bool StockOnly
        {
            get
            {
                return Deserializer.Boolean(this.GetField("StockOnly"));                
            }
            set
            {
                this.SetField("StockOnly", value);
            }
        }

        virtual public string SubGroup
        {
            get
            {
                return Deserializer.String(this.GetField("SubGroup"));                
            }
            set
            {
                this.SetField("SubGroup", value);
            }
        }

        virtual public bool Substituted
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Substituted"));                
            }
            set
            {
                this.SetField("Substituted", value);
            }
        }

        /// <summary>
        /// Stored apart from the Substituted flag and ReplacementMatID; setting this string changes
        /// neither of them.
        /// </summary>
        virtual public string SubstitutionMatNr
        {
            get
            {
                return Deserializer.String(this.GetField("SubstitutionMatNr"));                
            }
            set
            {
                this.SetField("SubstitutionMatNr", value);
            }
        }

        /// <summary>
        /// Unlike most properties, this getter uses a direct cast instead of a Deserializer helper.
        /// A stored null becomes null, a boxed DateTime unboxes to DateTime?, and a stored value of
        /// any other type throws InvalidCastException when the property is read.
        /// </summary>
        virtual public DateTime? SuspendReplenishmentUntil
        {
            get
            {
                return (DateTime?)this.GetField("SuspendReplenishmentUntil");                
            }
            set
            {
                this.SetField("SuspendReplenishmentUntil", value);
            }
        }

        virtual public bool TagNumberManaged
        {
            get
            {
                return Deserializer.Boolean(this.GetField("TagNumberManaged"));                
            }
            set
            {
                this.SetField("TagNumberManaged", value);
            }
        }

        /// <summary>
        /// Also a direct cast: a stored null stays null, a stored byte[] passes through the cast,
        /// and a value of any other type throws InvalidCastException on read.
        /// </summary>
        virtual public byte[] Thumbnail
        {
            get
            {
                return (byte[])this.GetField("Thumbnail");                
            }
            set
            {
                this.SetField("Thumbnail", value);
            }
        }

        virtual public string Type
        {
            get
            {
                return Deserializer.String(this.GetField("Type"));                
            }
            set
            {
                this.SetField("Type", value);
            }
        }

        virtual public string UnitOfMeasure
        {
            get
            {
                return Deserializer.String(this.GetField("UnitOfMeasure"));                
            }
            set
            {
                this.SetField("UnitOfMeasure", value);
            }
        }

        /// <summary>
        /// Separate from the UnitOfMeasure string above; each setter writes only its own key, so
        /// changing one leaves the other as it was.
        /// </summary>
        virtual public int UnitOfMeasureId
        {
            get
            {
                return Deserializer.Int(this.GetField("UnitOfMeasureId"));                
            }
            set
            {
                this.SetField("UnitOfMeasureId", value);
            }
        }

        /// <summary>
        /// Nullable decimal via NullableDecimal, while Unitprice2 below is a plain string; the two
        /// are distinct columns and nothing here converts between them.
        /// </summary>
        virtual public decimal? Unitprice
        {
            get
            {
                return Deserializer.NullableDecimal(this.GetField("Unitprice"));                
            }
            set
            {
                this.SetField("Unitprice", value);
            }
        }

        virtual public string Unitprice2
        {
            get
            {
                return Deserializer.String(this.GetField("Unitprice2"));                
            }
            set
            {
                this.SetField("Unitprice2", value);
            }
        }

        virtual public bool Unspecific
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Unspecific"));                
            }
            set
            {
                this.SetField("Unspecific", value);
            }
        }

        virtual public bool VanstockAvailable
        {
            get
            {
                return Deserializer.Boolean(this.GetField("VanstockAvailable"));                
            }
            set
            {
                this.SetField("VanstockAvailable", value);
            }
        }

        virtual public bool WarrantyTracking
        {
            get
            {
                return Deserializer.Boolean(this.GetField("WarrantyTracking"));                
            }
            set
            {
                this.SetField("WarrantyTracking", value);
            }
        }

		#endregion Fields read-write properties
		#region Execution Functions

		/**  Function to execute resulting, asynchronous QueryRequest. */
        public static void Execute(int synchAlsoThumb, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // Builds the request, attaches the optional handler and returns once execute()
            // returns, so the result reaches the caller only through handler; no value is returned
            // here.
            QueryRequest queryReq = new QueryRequest();
            queryReq.QueryID = QrDemandLineMaterialMaster.Queryname;
            queryReq.SqlVersion = QrDemandLineMaterialMaster.QuerySqlVersion;
            // Every builder in this class adds synchAlsoThumb first and then the caller's extra
            // parameters in the dictionary's enumeration order.
            queryReq.AddParameter("synchAlsoThumb", synchAlsoThumb);
            queryReq.RetrieveCount = retrieveCount;
            // A null dictionary skips the loop entirely and an empty one adds nothing, so both
            // leave synchAlsoThumb as the only parameter.
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    queryReq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Null lists are assigned as they are; this method adds no default filter or ordering
            // of its own.
            queryReq.AdditionalClause = whereClause;
            queryReq.AdditionalOrder = orderByClause;
            // The handler is subscribed before execute() is called, so a result raised by that
            // call already finds it attached.
            queryReq.onResult += handler;
            queryReq.execute();
        }

		/** Function to execute resulting, synchronous QueryRequest with single result. */
        public static T GetSingleSynchronous<T>(int synchAlsoThumb, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
            where T: BaseClass, new()
        {
            // Blocks until executeSync returns and then hands the raw result to
            // BaseClass.ParseSingleResult to build one T; there is no callback path here.
            QueryRequest queryReq = new QueryRequest();
            queryReq.QueryID = QrDemandLineMaterialMaster.Queryname;
            queryReq.SqlVersion = QrDemandLineMaterialMaster.QuerySqlVersion;
            queryReq.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    queryReq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Two rows rather than one, so when the filter matches several records the result
            // still carries a second row for ParseSingleResult to see, while no more than two are
            // asked for.
            queryReq.MaxRecord = 2; // expect single record
            queryReq.RetrieveCount = retrieveCount;
            queryReq.AdditionalClause = whereClause;
            queryReq.AdditionalOrder = orderByClause;
            // Nothing is sent before this call, so the order of the property assignments above has
            // no effect on the request.
            QueryResult result = queryReq.executeSync();
            return BaseClass.ParseSingleResult<T>(result);
        }

		/** Function to execute resulting, synchronous QueryRequest with list of many results. */
        public static QueryList<T> GetListSynchrounous<T>(int synchAlsoThumb, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T: BaseClass, new()
        {
            // Blocks for the whole result and returns it parsed by BaseClass.ParseResultList into
            // a QueryList<T>.
            QueryRequest queryReq = new QueryRequest();
            queryReq.QueryID = QrDemandLineMaterialMaster.Queryname;
            queryReq.SqlVersion = QrDemandLineMaterialMaster.QuerySqlVersion;
            queryReq.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    queryReq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // maxRec replaces the inherited NumRecordFetch only when it is not null: maxRec 50
            // sends 50, maxRec null sends NumRecordFetch, and maxRec 0 is sent as 0 because ??
            // tests only for null.
            queryReq.MaxRecord = maxRec ?? QrDemandLineMaterialMaster.NumRecordFetch;
            queryReq.AdditionalClause = whereClause;
            queryReq.AdditionalOrder = orderByClause;
            queryReq.RetrieveCount = retrieveCount;
            QueryResult res = queryReq.executeSync();
            return BaseClass.ParseResultList<T>(res);
        }

		/** Function to execute resulting, synchronous QueryRequest with list of many results (with special cancel token). */
        public static QueryList<T> GetListSynchrounous<T>(int synchAlsoThumb, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T: BaseClass, new()
        {
            // Identical to the overload above except that ct reaches executeSync; passing a
            // CancellationToken in the second position selects this overload, since it does not
            // convert to List<string>.
            QueryRequest queryReq = new QueryRequest();
            queryReq.QueryID = QrDemandLineMaterialMaster.Queryname;
            queryReq.SqlVersion = QrDemandLineMaterialMaster.QuerySqlVersion;
            queryReq.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    queryReq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Same limit rule as the overload above: only a null maxRec falls back to
            // NumRecordFetch.
            queryReq.MaxRecord = maxRec ?? QrDemandLineMaterialMaster.NumRecordFetch;
            queryReq.AdditionalClause = whereClause;
            queryReq.AdditionalOrder = orderByClause;
            queryReq.RetrieveCount = retrieveCount;
            // How a cancelled token affects the call and what res then holds is decided inside
            // executeSync; this method parses whatever it returns.
            QueryResult res = queryReq.executeSync(ct);
            return BaseClass.ParseResultList<T>(res);
        }

		/** Function to execute resulting, synchronous QueryRequest with list of many results. Queried data are stored to result parameter (use for refresh). */
        public static void GetListAsychrounous<T>(int synchAlsoThumb, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T: BaseClass, new()
        {
            // Checked before any request is built, so a missing list fails at once and nothing is
            // sent; the message goes through MApplication.Translate with key DefineResultList and
            // the English text as its second argument.
            if (result == null)
            {
                throw new Exception((EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")));
            } 
            QueryRequest queryReq = new QueryRequest();
            queryReq.QueryID = QrDemandLineMaterialMaster.Queryname;
            queryReq.SqlVersion = QrDemandLineMaterialMaster.QuerySqlVersion;
            queryReq.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    queryReq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Same maxRec fallback as the list methods above: null sends NumRecordFetch, any other
            // value is sent unchanged.
            queryReq.MaxRecord = maxRec ?? QrDemandLineMaterialMaster.NumRecordFetch;
            queryReq.RetrieveCount = retrieveCount;
            queryReq.AdditionalClause = whereClause;
            queryReq.AdditionalOrder = orderByClause;
            // The lambda captures result, so rows go into the caller's own collection instead of a
            // new one, which lets the same QueryObservableCollection be refilled on each call; it
            // runs when onResult fires for this request.
            queryReq.onResult += (QueryResult qRes) => {
                // Init decides whether this result is used at all; when it returns false no rows
                // are added, no change notification is raised and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Notifications are switched off for the bulk add and set back to true before
                    // a single NotifyCollectionChanged, so listeners are told once for the whole
                    // batch instead of once per row.
                    result.CollectionChangedActive = false;
                    // getNext moves qRes to its next row and ParseResult reads that current row,
                    // so each row becomes one T, added in the order qRes yields them.
                    while (qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called last, after the notification, with the RowCount reported by qRes.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // The handler above is attached before this call, so the result of this request is
            // handled by it.
            queryReq.execute();
        }

        /// <summary>
        /// Creates a QueryRequest result. Does not execute it.
        /// </summary>
        public static QueryRequest GetQueryRequest(int synchAlsoThumb, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Builds the same request as GetListSynchrounous but returns it unsent and with no
            // onResult handler; the caller subscribes if needed and runs it with execute() or
            // executeSync().
            QueryRequest queryReq = new QueryRequest();
            queryReq.QueryID = QrDemandLineMaterialMaster.Queryname;
            queryReq.SqlVersion = QrDemandLineMaterialMaster.QuerySqlVersion;
            queryReq.AddParameter("synchAlsoThumb", synchAlsoThumb);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    queryReq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Same limit rule as the list methods: maxRec null gives NumRecordFetch, maxRec 0
            // stays 0.
            queryReq.MaxRecord = maxRec ?? QrDemandLineMaterialMaster.NumRecordFetch;
            queryReq.AdditionalClause = whereClause;
            queryReq.AdditionalOrder = orderByClause;
            queryReq.RetrieveCount = retrieveCount;
            return queryReq;
        }

		#endregion Execution Functions
	}
}
