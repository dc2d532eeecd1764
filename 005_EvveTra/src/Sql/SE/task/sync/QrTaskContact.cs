/*
 * Holds one result row of a named contact query as typed name, address and communication fields,
 * and offers static helpers that run that query. Every property reads and writes the base class's
 * field store under a key equal to its own name, converting with the MOT.Query.Deserializer
 * helpers. The helpers share one pattern: create a QueryRequest, stamp it with Queryname and
 * QuerySqlVersion, copy in the caller's parameters and clause lists, then either run it with a
 * callback, run it synchronously and parse one or many T, or return it unsent. Apart from Id,
 * master_id and Type, which are int, all fields are strings.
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
    /// Inherits GetField, SetField and the result parsers from MOT.Sql.BaseClass. The implicit
    /// public parameterless constructor satisfies the new() constraint, so this class can itself be
    /// used as T.
    /// </summary>
    public class QrTaskContact : MOT.Sql.BaseClass {
        
        /// <summary>
        /// Every helper copies this into QueryID, tying all of them to one query name.
        /// </summary>
        private const string Queryname = "EvveTra.Sql.SE.task.sync.QrTaskContact";
        
        /// <summary>
        /// Goes into SqlVersion next to the name on every request; it is fixed here and differs
        /// from the value in QrTHI_SAPCRM, so each query class sends its own.
        /// </summary>
        private const int QuerySqlVersion = 3;
        
        /// <summary>
        /// Each property pairs GetField and SetField on one literal key matching the property name;
        /// keeping the two literals equal is what lets a value set through a property be read back
        /// through it.
        /// </summary>
        public virtual string AdditionalLine {
            get {
                return MOT.Query.Deserializer.String(this.GetField("AdditionalLine"));
            }
            set {
                this.SetField("AdditionalLine", value);
            }
        }
        
        public virtual string AddressNote {
            get {
                return MOT.Query.Deserializer.String(this.GetField("AddressNote"));
            }
            set {
                this.SetField("AddressNote", value);
            }
        }
        
        public virtual string Building {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Building"));
            }
            set {
                this.SetField("Building", value);
            }
        }
        
        public virtual string City {
            get {
                return MOT.Query.Deserializer.String(this.GetField("City"));
            }
            set {
                this.SetField("City", value);
            }
        }
        
        public virtual string Company {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Company"));
            }
            set {
                this.SetField("Company", value);
            }
        }
        
        public virtual string Contact {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Contact"));
            }
            set {
                this.SetField("Contact", value);
            }
        }
        
        public virtual string CountryCode {
            get {
                return MOT.Query.Deserializer.String(this.GetField("CountryCode"));
            }
            set {
                this.SetField("CountryCode", value);
            }
        }
        
        public virtual string District {
            get {
                return MOT.Query.Deserializer.String(this.GetField("District"));
            }
            set {
                this.SetField("District", value);
            }
        }
        
        public virtual string Email {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Email"));
            }
            set {
                this.SetField("Email", value);
            }
        }
        
        public virtual string FirstName {
            get {
                return MOT.Query.Deserializer.String(this.GetField("FirstName"));
            }
            set {
                this.SetField("FirstName", value);
            }
        }
        
        public virtual string Floor {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Floor"));
            }
            set {
                this.SetField("Floor", value);
            }
        }
        
        public virtual string HouseNr {
            get {
                return MOT.Query.Deserializer.String(this.GetField("HouseNr"));
            }
            set {
                this.SetField("HouseNr", value);
            }
        }
        
        /// <summary>
        /// Deserializer.Int gives a plain int, so the getter type cannot express a missing Id.
        /// </summary>
        public virtual int Id {
            get {
                return MOT.Query.Deserializer.Int(this.GetField("Id"));
            }
            set {
                this.SetField("Id", value);
            }
        }
        
        public virtual string InternalHouseNumber {
            get {
                return MOT.Query.Deserializer.String(this.GetField("InternalHouseNumber"));
            }
            set {
                this.SetField("InternalHouseNumber", value);
            }
        }
        
        public virtual string JobTitle {
            get {
                return MOT.Query.Deserializer.String(this.GetField("JobTitle"));
            }
            set {
                this.SetField("JobTitle", value);
            }
        }
        
        public virtual string Language {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Language"));
            }
            set {
                this.SetField("Language", value);
            }
        }
        
        public virtual string LastName {
            get {
                return MOT.Query.Deserializer.String(this.GetField("LastName"));
            }
            set {
                this.SetField("LastName", value);
            }
        }
        
        public virtual string Location {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Location"));
            }
            set {
                this.SetField("Location", value);
            }
        }
        
        /// <summary>
        /// Same plain-int conversion as Id, under the lower-case key master_id.
        /// </summary>
        public virtual int master_id {
            get {
                return MOT.Query.Deserializer.Int(this.GetField("master_id"));
            }
            set {
                this.SetField("master_id", value);
            }
        }
        
        public virtual string MediaType {
            get {
                return MOT.Query.Deserializer.String(this.GetField("MediaType"));
            }
            set {
                this.SetField("MediaType", value);
            }
        }
        
        /// <summary>
        /// Name, Name2 and Name3 are independent keys; nothing here combines them into one value.
        /// </summary>
        public virtual string Name {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Name"));
            }
            set {
                this.SetField("Name", value);
            }
        }
        
        public virtual string Name2 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Name2"));
            }
            set {
                this.SetField("Name2", value);
            }
        }
        
        public virtual string Name3 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Name3"));
            }
            set {
                this.SetField("Name3", value);
            }
        }
        
        public virtual string NationalIdNr {
            get {
                return MOT.Query.Deserializer.String(this.GetField("NationalIdNr"));
            }
            set {
                this.SetField("NationalIdNr", value);
            }
        }
        
        public virtual string Organization {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Organization"));
            }
            set {
                this.SetField("Organization", value);
            }
        }
        
        public virtual string PeppolId {
            get {
                return MOT.Query.Deserializer.String(this.GetField("PeppolId"));
            }
            set {
                this.SetField("PeppolId", value);
            }
        }
        
        /// <summary>
        /// Phone through Phone4 are four separate string fields with no ordering or fallback
        /// between them in this class.
        /// </summary>
        public virtual string Phone {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Phone"));
            }
            set {
                this.SetField("Phone", value);
            }
        }
        
        public virtual string Phone2 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Phone2"));
            }
            set {
                this.SetField("Phone2", value);
            }
        }
        
        public virtual string Phone3 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Phone3"));
            }
            set {
                this.SetField("Phone3", value);
            }
        }
        
        public virtual string Phone4 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Phone4"));
            }
            set {
                this.SetField("Phone4", value);
            }
        }
        
        public virtual string Reference {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Reference"));
            }
            set {
                this.SetField("Reference", value);
            }
        }
        
        public virtual string Street {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Street"));
            }
            set {
                this.SetField("Street", value);
            }
        }
        
        /// <summary>
        /// StrSuppl1 to StrSuppl3 are stored separately, like the phone fields, each under its own
        /// key.
        /// </summary>
        public virtual string StrSuppl1 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("StrSuppl1"));
            }
            set {
                this.SetField("StrSuppl1", value);
            }
        }
        
        public virtual string StrSuppl2 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("StrSuppl2"));
            }
            set {
                this.SetField("StrSuppl2", value);
            }
        }
        
        public virtual string StrSuppl3 {
            get {
                return MOT.Query.Deserializer.String(this.GetField("StrSuppl3"));
            }
            set {
                this.SetField("StrSuppl3", value);
            }
        }
        
        public virtual string TaxNumber {
            get {
                return MOT.Query.Deserializer.String(this.GetField("TaxNumber"));
            }
            set {
                this.SetField("TaxNumber", value);
            }
        }
        
        public virtual string Title {
            get {
                return MOT.Query.Deserializer.String(this.GetField("Title"));
            }
            set {
                this.SetField("Title", value);
            }
        }
        
        /// <summary>
        /// Stored and returned as a plain int; the class attaches no meaning to particular values.
        /// </summary>
        public virtual int Type {
            get {
                return MOT.Query.Deserializer.Int(this.GetField("Type"));
            }
            set {
                this.SetField("Type", value);
            }
        }
        
        /// <summary>
        /// Held as a string, so leading zeros and letters in the value survive unchanged.
        /// </summary>
        public virtual string ZipCode {
            get {
                return MOT.Query.Deserializer.String(this.GetField("ZipCode"));
            }
            set {
                this.SetField("ZipCode", value);
            }
        }

        /// <summary>
        /// Sends the query and leaves all result handling to handler; MaxRecord stays at the
        /// QueryRequest default because this helper never sets it.
        /// </summary>
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTaskContact.Queryname;
            request.SqlVersion = QrTaskContact.QuerySqlVersion;
            request.RetrieveCount = retrieveCount;
            // Without a dictionary no parameters are added; with one, each key/value pair becomes
            // a request parameter of that name.
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            // Both lists are handed over as references; null is stored as null.
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Subscribing a null handler is a no-op on the event, so the query still runs but its
            // result goes nowhere.
            request.onResult += handler;
            request.execute();
        }
        
        /// <summary>
        /// Blocking fetch of one row as T; executeSync is the synchronous counterpart of execute.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTaskContact.Queryname;
            request.SqlVersion = QrTaskContact.QuerySqlVersion;
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            // Fixed at two rows regardless of the filter, so a broad where clause still costs at
            // most two rows. Example: 1,000 matching contacts still yield a request for two.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The requested rows, two at most, go to ParseSingleResult, which produces the
            // returned T.
            return MOT.Sql.BaseClass.ParseSingleResult<T>(request.executeSync());
        }
        
        /// <summary>
        /// Caller-controlled row limit through maxRec; for cancellation use the overload that takes
        /// a CancellationToken first.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTaskContact.Queryname;
            request.SqlVersion = QrTaskContact.QuerySqlVersion;
            if ((additionalParameter != null))
            {
                foreach (KeyValuePair<string, object> a in additionalParameter)
                {
                    request.AddParameter(a.Key, a.Value);
                }
            }
            // Only a null maxRec becomes 300. Example: null gives 300, 25 gives 25, and 0 stays 0.
            request.MaxRecord = maxRec ?? 300;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return MOT.Sql.BaseClass.ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Identical request to the overload above; ct, possibly null, is forwarded to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTaskContact.Queryname;
            request.SqlVersion = QrTaskContact.QuerySqlVersion;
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
        /// Fills a caller-supplied observable collection from the query's callback instead of
        /// returning rows, so the caller sees results by watching result.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
            // Validated up front, on the calling thread, before any request exists; the message
            // text comes through MApplication.Translate.
            if ((result == null))
            {
                throw new System.Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTaskContact.Queryname;
            request.SqlVersion = QrTaskContact.QuerySqlVersion;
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
            // The delegate closes over result, so rows land in the collection instance the caller
            // passed in.
            request.onResult += delegate(QueryResult qRes)
            {
                // A false from Init skips the whole block: the collection gets no rows and no
                // LoadingComplete call.
                if (result.Init(qRes))
                {
                    // Rows are added while CollectionChangedActive is false; after the loop the
                    // flag is restored and NotifyCollectionChanged is called once for the whole
                    // batch.
                    result.CollectionChangedActive = false;
                    
                    // Each true from getNext moves qRes to a further row, which ParseResult turns
                    // into a new T.
                    while(qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    
                    // Runs after notification, passing the row count reported by qRes.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }
        
        /// <summary>
        /// Returns a fully configured but unsent request with the same 300-row default as the list
        /// helpers; nothing is subscribed to onResult, so the caller must attach handling and call
        /// execute or executeSync itself.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrTaskContact.Queryname;
            request.SqlVersion = QrTaskContact.QuerySqlVersion;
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
