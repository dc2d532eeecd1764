/*
 * Maps the rows of one named query onto typed properties and supplies static helpers that build
 * and run requests for that query. Each property keeps its value in the base class's field store
 * under a key equal to its own name, converting on read through the MOT.Query.Deserializer helpers
 * or, for the date fields, a direct cast. Every helper creates a fresh QueryRequest, stamps it
 * with Queryname and QuerySqlVersion, and copies the caller's parameters, where clauses and order
 * clauses onto it. The request is then run asynchronously with a callback, run synchronously and
 * parsed into one T or a list of T, or returned unsent.
 */
namespace EvveTra.Sql.SE.task.sync
{
using System;
using MOT.Query;
using System.Collections.Generic;
using MOT.Sql;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase.Utils;
using System.Threading;
    
    /// <summary>
    /// Field storage (GetField, SetField) and the parsers ParseResult, ParseSingleResult and
    /// ParseResultList come from MOT.Sql.BaseClass. With no constructor declared, the class gets a
    /// public parameterless one, so it meets the new() constraint and can be passed as T to its own
    /// helpers.
    /// </summary>
    public class QrTHI_SAPCRM : MOT.Sql.BaseClass {
        
        /// <summary>
        /// Written into QueryID by every helper below, so all of them address the same query; a
        /// change here retargets each helper at once.
        /// </summary>
        private const string Queryname = "EvveTra.Sql.SE.task.sync.QrTHI_SAPCRM";
        
        /// <summary>
        /// Sent as SqlVersion next to QueryID on every request; callers cannot override it through
        /// any helper parameter.
        /// </summary>
        private const int QuerySqlVersion = 7;
        
        /// <summary>
        /// Getter and setter of each property use the same key string, which equals the property
        /// name. Renaming the property does not rename the key, and changing one key without the
        /// other would make a written value unreadable through the property.
        /// </summary>
        public virtual string ApplianceBackdeskInfo {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceBackdeskInfo"));
            }
            set {
                this.SetField("ApplianceBackdeskInfo", value);
            }
        }
        
        public virtual string ApplianceBackdeskInfoCrmPlanner {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceBackdeskInfoCrmPlanner"));
            }
            set {
                this.SetField("ApplianceBackdeskInfoCrmPlanner", value);
            }
        }
        
        public virtual string ApplianceBrand {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceBrand"));
            }
            set {
                this.SetField("ApplianceBrand", value);
            }
        }
        
        public virtual string ApplianceBrandCode {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceBrandCode"));
            }
            set {
                this.SetField("ApplianceBrandCode", value);
            }
        }
        
        public virtual string ApplianceCommercialCode {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceCommercialCode"));
            }
            set {
                this.SetField("ApplianceCommercialCode", value);
            }
        }
        
        public virtual string ApplianceDescription {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceDescription"));
            }
            set {
                this.SetField("ApplianceDescription", value);
            }
        }
        
        public virtual string ApplianceIndustrialCode {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceIndustrialCode"));
            }
            set {
                this.SetField("ApplianceIndustrialCode", value);
            }
        }
        
        public virtual string ApplianceModelNumber {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceModelNumber"));
            }
            set {
                this.SetField("ApplianceModelNumber", value);
            }
        }
        
        public virtual string ApplianceProductFamily {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceProductFamily"));
            }
            set {
                this.SetField("ApplianceProductFamily", value);
            }
        }
        
        public virtual string ApplianceProductFamilyCode {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceProductFamilyCode"));
            }
            set {
                this.SetField("ApplianceProductFamilyCode", value);
            }
        }
        
        /// <summary>
        /// Unlike the string and number fields, dates are unboxed by a plain cast: a stored null
        /// gives null, a boxed DateTime gives its value, and any other stored type throws
        /// InvalidCastException instead of being converted.
        /// </summary>
        public virtual System.Nullable<System.DateTime> AppliancePurchaseDate {
            get {
                return ((System.Nullable<System.DateTime>)(this.GetField("AppliancePurchaseDate")));
            }
            set {
                this.SetField("AppliancePurchaseDate", value);
            }
        }
        
        public virtual string ApplianceSerialNumber {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceSerialNumber"));
            }
            set {
                this.SetField("ApplianceSerialNumber", value);
            }
        }
        
        public virtual string ApplianceSubartGroup {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceSubartGroup"));
            }
            set {
                this.SetField("ApplianceSubartGroup", value);
            }
        }
        
        public virtual string ApplianceSubartGroupCode {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ApplianceSubartGroupCode"));
            }
            set {
                this.SetField("ApplianceSubartGroupCode", value);
            }
        }
        
        /// <summary>
        /// Read through NullableDecimal, so the getter's type allows null, unlike PrepaidAmount,
        /// which goes through Decimal and returns a plain decimal.
        /// </summary>
        public virtual System.Nullable<decimal> Balance {
            get {
                return MOT.Query.Deserializer.NullableDecimal(this.GetField("Balance"));
            }
            set {
                this.SetField("Balance", value);
            }
        }
        
        /// <summary>
        /// The flag getters in this class (ChargeMeasurement, IsPrepaid, MeasurementAlreadyExists,
        /// MeasurementNeeded) return a plain bool from Deserializer.Boolean, so callers never
        /// receive null for them.
        /// </summary>
        public virtual bool ChargeMeasurement {
            get {
                return MOT.Query.Deserializer.Boolean(this.GetField("ChargeMeasurement"));
            }
            set {
                this.SetField("ChargeMeasurement", value);
            }
        }
        
        /// <summary>
        /// Same direct cast as AppliancePurchaseDate, with the same null and type rules;
        /// ContractStartDate below works the same way.
        /// </summary>
        public virtual System.Nullable<System.DateTime> ContractEndDate {
            get {
                return ((System.Nullable<System.DateTime>)(this.GetField("ContractEndDate")));
            }
            set {
                this.SetField("ContractEndDate", value);
            }
        }
        
        public virtual string ContractNumber {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ContractNumber"));
            }
            set {
                this.SetField("ContractNumber", value);
            }
        }
        
        public virtual System.Nullable<System.DateTime> ContractStartDate {
            get {
                return ((System.Nullable<System.DateTime>)(this.GetField("ContractStartDate")));
            }
            set {
                this.SetField("ContractStartDate", value);
            }
        }
        
        public virtual string ContractType {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ContractType"));
            }
            set {
                this.SetField("ContractType", value);
            }
        }
        
        public virtual string CustomerNumber {
            get {
                return MOT.Query.Deserializer.String(this.GetField("CustomerNumber"));
            }
            set {
                this.SetField("CustomerNumber", value);
            }
        }
        
        public virtual string HistoryUrl {
            get {
                return MOT.Query.Deserializer.String(this.GetField("HistoryUrl"));
            }
            set {
                this.SetField("HistoryUrl", value);
            }
        }
        
        public virtual bool IsPrepaid {
            get {
                return MOT.Query.Deserializer.Boolean(this.GetField("IsPrepaid"));
            }
            set {
                this.SetField("IsPrepaid", value);
            }
        }
        
        public virtual string JobNotes {
            get {
                return MOT.Query.Deserializer.String(this.GetField("JobNotes"));
            }
            set {
                this.SetField("JobNotes", value);
            }
        }
        
        /// <summary>
        /// Held as a string, not a number, so any arithmetic on it needs an explicit parse by the
        /// caller.
        /// </summary>
        public virtual string LabourOnlyPerc {
            get {
                return MOT.Query.Deserializer.String(this.GetField("LabourOnlyPerc"));
            }
            set {
                this.SetField("LabourOnlyPerc", value);
            }
        }
        
        /// <summary>
        /// Uses the lower-case key master_id, identical to the property name; Deserializer.Int
        /// yields a plain int.
        /// </summary>
        public virtual int master_id {
            get {
                return MOT.Query.Deserializer.Int(this.GetField("master_id"));
            }
            set {
                this.SetField("master_id", value);
            }
        }
        
        public virtual bool MeasurementAlreadyExists {
            get {
                return MOT.Query.Deserializer.Boolean(this.GetField("MeasurementAlreadyExists"));
            }
            set {
                this.SetField("MeasurementAlreadyExists", value);
            }
        }
        
        public virtual bool MeasurementNeeded {
            get {
                return MOT.Query.Deserializer.Boolean(this.GetField("MeasurementNeeded"));
            }
            set {
                this.SetField("MeasurementNeeded", value);
            }
        }
        
        public virtual string NoteSecondVisit {
            get {
                return MOT.Query.Deserializer.String(this.GetField("NoteSecondVisit"));
            }
            set {
                this.SetField("NoteSecondVisit", value);
            }
        }
        
        public virtual string NoteSecondVisitOnHold {
            get {
                return MOT.Query.Deserializer.String(this.GetField("NoteSecondVisitOnHold"));
            }
            set {
                this.SetField("NoteSecondVisitOnHold", value);
            }
        }
        
        public virtual string OrderingParty {
            get {
                return MOT.Query.Deserializer.String(this.GetField("OrderingParty"));
            }
            set {
                this.SetField("OrderingParty", value);
            }
        }
        
        public virtual string PONumberSold {
            get {
                return MOT.Query.Deserializer.String(this.GetField("PONumberSold"));
            }
            set {
                this.SetField("PONumberSold", value);
            }
        }
        
        /// <summary>
        /// Non-nullable counterpart to Balance: the getter's type admits no null.
        /// </summary>
        public virtual decimal PrepaidAmount {
            get {
                return MOT.Query.Deserializer.Decimal(this.GetField("PrepaidAmount"));
            }
            set {
                this.SetField("PrepaidAmount", value);
            }
        }
        
        public virtual string PsiUrl {
            get {
                return MOT.Query.Deserializer.String(this.GetField("PsiUrl"));
            }
            set {
                this.SetField("PsiUrl", value);
            }
        }

        /// <summary>
        /// Fires the query and delivers the raw QueryResult only to handler. No MaxRecord is set,
        /// so the row limit is whatever QueryRequest uses by default. Every parameter is optional;
        /// a call with none runs the bare query with no callback attached.
        /// </summary>
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTHI_SAPCRM.Queryname;
            request.SqlVersion = QrTHI_SAPCRM.QuerySqlVersion;
            request.RetrieveCount = retrieveCount;
            // A null dictionary adds no parameters; otherwise each entry becomes one named
            // parameter, in the dictionary's enumeration order.
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            // The lists are assigned by reference, so a null argument leaves the request with a
            // null clause list rather than an empty one.
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Adding a null delegate to an event leaves it unchanged, so with handler null the
            // request still runs but nothing receives its result.
            request.onResult += handler;
            request.execute();
        }
        
        /// <summary>
        /// Runs the query through executeSync and parses the outcome into one T. Unlike the list
        /// helpers it takes no maxRec; the row cap is fixed below.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTHI_SAPCRM.Queryname;
            request.SqlVersion = QrTHI_SAPCRM.QuerySqlVersion;
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            // Caps the request at two rows, which lets more than one candidate reach the parser
            // without pulling a large result for a loose filter. Example: a where clause matching
            // 500 rows still requests only two.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The returned T is whatever ParseSingleResult makes of the requested rows, two at
            // most.
            return MOT.Sql.BaseClass.ParseSingleResult<T>(request.executeSync());
        }
        
        /// <summary>
        /// List fetch without cancellation; the overload below builds the identical request and
        /// differs only in passing a CancellationToken to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTHI_SAPCRM.Queryname;
            request.SqlVersion = QrTHI_SAPCRM.QuerySqlVersion;
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            // The ?? operator replaces only null: maxRec null requests 300 rows, maxRec 50
            // requests 50, and maxRec 0 is passed through as 0, not replaced by 300.
            request.MaxRecord = maxRec ?? 300;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return MOT.Sql.BaseClass.ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Builds the same request as the overload above; the only change is that ct, which may be
        /// null, is handed to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTHI_SAPCRM.Queryname;
            request.SqlVersion = QrTHI_SAPCRM.QuerySqlVersion;
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            request.MaxRecord = maxRec ?? 300;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return MOT.Sql.BaseClass.ParseResultList<T>(request.executeSync(ct));
        }

        /// <summary>
        /// Starts the query without waiting for it and fills result from the callback. The method
        /// can return before any rows arrive, so the caller follows progress through the collection
        /// itself.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            // Checked before any request is built, so a missing collection fails on the calling
            // thread with a message from MApplication.Translate rather than inside the callback.
            if ((result == null))
            {
                throw new System.Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTHI_SAPCRM.Queryname;
            request.SqlVersion = QrTHI_SAPCRM.QuerySqlVersion;
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            request.MaxRecord = maxRec ?? 300;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The anonymous delegate captures result, so the same collection instance receives the
            // rows when the query completes.
            request.onResult += delegate(QueryResult qRes)
            {
                // When Init returns false the callback stops here: no rows are added and
                // LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Notification is switched off for the row loop and back on afterwards,
                    // followed by one explicit NotifyCollectionChanged call once every row of the
                    // batch has been added.
                    result.CollectionChangedActive = false;
                    
                    while(qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    
                    // Called last, after the rows are added and notified, with the row count taken
                    // from qRes.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }
        
        /// <summary>
        /// Builds the same request as the list helpers, including the 300-row default, but attaches
        /// no callback and does not run it; the caller must call execute or executeSync on the
        /// returned object.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTHI_SAPCRM.Queryname;
            request.SqlVersion = QrTHI_SAPCRM.QuerySqlVersion;
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            request.MaxRecord = maxRec ?? 300;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }
    }
}
