/*
 * Wraps the server query MOT.Sql.calendar.QrCalendarReportTemplates at SQL version 4 as a row type
 * with typed properties and static methods that build, run or return a QueryRequest. Properties
 * use four Deserializer conversions: Int, NullableInt, String and Boolean. Only FormConfig,
 * FormOwner and FormTemplateId are typed int?, so they alone can return null; the int and bool
 * properties always yield a value. Every static method takes a string parameterName and adds it
 * under the key "parameterName" before any additionalParameter entries. From there the request is
 * configured and run the same way as in the other query classes: Execute and GetListAsychrounous
 * through execute() and onResult, the synchronous methods through executeSync, and GetQueryRequest
 * without running anything.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
namespace MOT.Sql.calendar {
    public class QrCalendarReportTemplates : BaseClass {
        /// <summary>
        /// QueryID for every request in this class; it is a compile-time constant, so it cannot be
        /// changed per call.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrCalendarReportTemplates";
        /// <summary>
        /// Version 4 travels with every request as SqlVersion; all methods share it, so no call can
        /// ask for another version.
        /// </summary>
        private const int QuerySqlVersion = 4;

        //Properties
        public virtual int CalendarId {
            // The key string passed to GetField and SetField is the field's only link to the data,
            // so it must stay equal to the name used by the query's rows.
            get { return Deserializer.Int(GetField("CalendarId")); }
            set { SetField("CalendarId", value); }
        }

        public virtual string Description {
            get { return Deserializer.String(GetField("Description")); }
            set { SetField("Description", value); }
        }

        public virtual int DestinationStatus {
            get { return Deserializer.Int(GetField("DestinationStatus")); }
            set { SetField("DestinationStatus", value); }
        }

        /// <summary>
        /// Declared int? and read with Deserializer.NullableInt, so callers must handle null here,
        /// unlike the int properties above.
        /// </summary>
        public virtual int? FormConfig {
            get { return Deserializer.NullableInt(GetField("FormConfig")); }
            set { SetField("FormConfig", value); }
        }

        public virtual int? FormOwner {
            get { return Deserializer.NullableInt(GetField("FormOwner")); }
            set { SetField("FormOwner", value); }
        }

        public virtual int? FormTemplateId {
            get { return Deserializer.NullableInt(GetField("FormTemplateId")); }
            set { SetField("FormTemplateId", value); }
        }

        public virtual string FormType {
            get { return Deserializer.String(GetField("FormType")); }
            set { SetField("FormType", value); }
        }

        public virtual int Id {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        /// <summary>
        /// Read with Deserializer.Boolean, so this and the other bool properties return true or
        /// false, never null.
        /// </summary>
        public virtual bool Mandatory {
            get { return Deserializer.Boolean(GetField("Mandatory")); }
            set { SetField("Mandatory", value); }
        }

        public virtual bool MultiCopies {
            get { return Deserializer.Boolean(GetField("MultiCopies")); }
            set { SetField("MultiCopies", value); }
        }

        public virtual bool Multilingual {
            get { return Deserializer.Boolean(GetField("Multilingual")); }
            set { SetField("Multilingual", value); }
        }

        public virtual int ReportTemplateId {
            get { return Deserializer.Int(GetField("ReportTemplateId")); }
            set { SetField("ReportTemplateId", value); }
        }

        public virtual int ShowSequence {
            get { return Deserializer.Int(GetField("ShowSequence")); }
            set { SetField("ShowSequence", value); }
        }

        public virtual bool Signature {
            get { return Deserializer.Boolean(GetField("Signature")); }
            set { SetField("Signature", value); }
        }

        public virtual bool SignatureMandatory {
            get { return Deserializer.Boolean(GetField("SignatureMandatory")); }
            set { SetField("SignatureMandatory", value); }
        }

        /// <summary>
        /// SignatureSE and SignatureSEMandatory use separate key strings from Signature and
        /// SignatureMandatory, so each of the four flags is read and written on its own.
        /// </summary>
        public virtual bool SignatureSE {
            get { return Deserializer.Boolean(GetField("SignatureSE")); }
            set { SetField("SignatureSE", value); }
        }

        public virtual bool SignatureSEMandatory {
            get { return Deserializer.Boolean(GetField("SignatureSEMandatory")); }
            set { SetField("SignatureSEMandatory", value); }
        }

        /// <summary>
        /// SourceStatus and DestinationStatus are plain ints read through Deserializer.Int, with no
        /// range check in this class.
        /// </summary>
        public virtual int SourceStatus {
            get { return Deserializer.Int(GetField("SourceStatus")); }
            set { SetField("SourceStatus", value); }
        }

        //Methods

        public static void Execute(string parameterName, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
            // Execute leaves MaxRecord unset, unlike the list methods that fall back to
            // NumRecordFetch, so the request runs with the QueryRequest default.
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            // parameterName is added as is, even when it is null or empty, because no method here
            // checks it. It is also added before the extra parameters, so an extra entry under the
            // same key comes second.
            req.AddParameter("parameterName", parameterName);
            req.RetrieveCount = retrieveCount;
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // The handler is attached before execute() runs; with a null handler this method
            // offers no other way to read the result.
            req.onResult += handler;
            req.execute();
        }

        /// <summary>
        /// Hides the inherited member through new, so calling it on QrCalendarReportTemplates sends
        /// this query with the fixed parameterName.
        /// </summary>
        public static new T GetSingleSynchronous<T>(string parameterName, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("parameterName", parameterName);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            // MaxRecord is fixed at two whatever the caller wants; ParseSingleResult<T> then turns
            // those rows into the single return value.
            req.MaxRecord = 2;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(req.executeSync());
        }

        /// <summary>
        /// Shares every step with GetQueryRequest except that the request is run with executeSync
        /// and parsed by ParseResultList&lt;T&gt;.
        /// </summary>
        public static new QueryList<T> GetListSynchrounous<T>(string parameterName, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("parameterName", parameterName);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            // maxRec overrides the default only when it has a value: maxRec 25 gives MaxRecord 25,
            // and null gives NumRecordFetch.
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return ParseResultList<T>(req.executeSync());
        }

        /// <summary>
        /// Adds a nullable cancellation token that is handed straight to executeSync(ct); the
        /// request is otherwise built exactly as in the overload above.
        /// </summary>
        public static new QueryList<T> GetListSynchrounous<T>(string parameterName, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("parameterName", parameterName);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return ParseResultList<T>(req.executeSync(ct));
        }

        public static new void GetListAsychrounous<T>(string parameterName, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // Throws before any request is built, so no query is sent when there is no list to
            // fill.
            if (result == null) {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("parameterName", parameterName);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // The callback runs only when onResult fires, so the list stays unfilled until then.
            // If result.Init(qRes) returns false, the rows are never read.
            req.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // Adds run with CollectionChangedActive off and are followed by a single
                    // NotifyCollectionChanged. LoadingComplete then gets qRes.RowCount, which is
                    // passed as is whatever RetrieveCount was set to.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            req.execute();
        }

        /// <summary>
        /// Builds the request with parameterName and all options applied but does not attach a
        /// handler or run it, leaving both to the caller.
        /// </summary>
        public static new QueryRequest GetQueryRequest(string parameterName, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("parameterName", parameterName);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return req;
        }
    }
}
