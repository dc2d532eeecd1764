/*
 * Wraps one named server query, picked by a fixed query id and SQL version, that takes a single
 * string parameter and returns report rows with calendar, form, template and status columns. Each
 * row is kept in the inherited field store and read through typed properties keyed by column name.
 * Every static entry point builds a QueryRequest the same way: query id, version, the fixed
 * parameter, then optional extra parameters, extra where and order-by fragments, a row limit and a
 * count flag. They differ only in how the request is run: with a callback, synchronously for one
 * row or a list, asynchronously into an observable collection, or not at all so the caller runs it
 * later.
 */
using System;
using System.Collections.Generic;
using MOT;
using MOT.Query;
using MOT.ViewModel;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;



namespace MOT.Sql.calendar
{
    public class QrEntityFulfilledReport : BaseClass
    {
        /// <summary>
        /// Sent as QueryID by every factory method below, so changing it changes which query all of
        /// them run.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrEntityFulfilledReport";
        /// <summary>
        /// Sent as SqlVersion next to the query id on each request built in this class.
        /// </summary>
        private const int QuerySqlVersion = 5;





        /// <summary>
        /// Each property reads and writes the inherited field store under a key equal to its own
        /// name, here "CalId". The key has to match the name the row values are stored under, or
        /// the getter looks up a key that no row fills.
        /// </summary>
        public virtual int CalId
        {
            get
            {
                return Deserializer.Int(GetField("CalId"));
            }
            set
            {
                SetField("CalId", value);
            }
        }
        /// <summary>
        /// Unlike the integer columns, this is a direct cast rather than a Deserializer call. A
        /// null field gives null, and a stored value of any type other than DateTime throws
        /// InvalidCastException.
        /// </summary>
        public virtual System.Nullable<DateTime> CreationDt
        {
            get
            {
                return (System.Nullable<DateTime>)GetField("CreationDt");
            }
            set
            {
                SetField("CreationDt", value);
            }
        }
        public virtual int DestinationStatus
        {
            get
            {
                return Deserializer.Int(GetField("DestinationStatus"));
            }
            set
            {
                SetField("DestinationStatus", value);
            }
        }
        public virtual bool DocumentAvailable
        {
            get
            {
                return Deserializer.Boolean(GetField("DocumentAvailable"));
            }
            set
            {
                SetField("DocumentAvailable", value);
            }
        }
        /// <summary>
        /// Read through NullableInt, so the property type lets callers see null, while the other
        /// integer columns are returned as plain int.
        /// </summary>
        public virtual System.Nullable<int> FormId
        {
            get
            {
                return Deserializer.NullableInt(GetField("FormId"));
            }
            set
            {
                SetField("FormId", value);
            }
        }
        /// <summary>
        /// The underscore is part of the field key, which keeps this value separate from the Status
        /// column below.
        /// </summary>
        public virtual int Report_Status
        {
            get
            {
                return Deserializer.Int(GetField("Report_Status"));
            }
            set
            {
                SetField("Report_Status", value);
            }
        }
        public virtual int ReportId
        {
            get
            {
                return Deserializer.Int(GetField("ReportId"));
            }
            set
            {
                SetField("ReportId", value);
            }
        }
        public virtual int ReportTemplateId
        {
            get
            {
                return Deserializer.Int(GetField("ReportTemplateId"));
            }
            set
            {
                SetField("ReportTemplateId", value);
            }
        }
        public virtual int SourceStatus
        {
            get
            {
                return Deserializer.Int(GetField("SourceStatus"));
            }
            set
            {
                SetField("SourceStatus", value);
            }
        }
        public virtual int Status
        {
            get
            {
                return Deserializer.Int(GetField("Status"));
            }
            set
            {
                SetField("Status", value);
            }
        }
        public virtual String HID
        {
            get
            {
                return Deserializer.String(GetField("HID"));
            }
            set
            {
                SetField("HID", value);
            }
        }

        /// <summary>
        /// Starts the query and returns at once, and rows reach handler through onResult. Adding a
        /// null handler to an event does nothing in C#, so the query still runs but no one receives
        /// its rows. No MaxRecord is set here, unlike the other entry points, so the request keeps
        /// whatever limit QueryRequest starts with.
        /// </summary>
        public static void Execute(string parameterName, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
        {
            var request = new QueryRequest();
            request.QueryID = QrEntityFulfilledReport.Queryname;
            request.SqlVersion = QrEntityFulfilledReport.QuerySqlVersion;
                request.AddParameter("parameterName",parameterName);
            request.RetrieveCount = retrieveCount;
            // Extra parameters are added after the fixed one. A key that repeats "parameterName"
            // reaches AddParameter a second time, and AddParameter alone decides which value
            // counts.
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            // Null where and order-by lists are passed on unchanged.
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Blocks until executeSync returns, then hands that result to ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(string parameterName, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var request = new QueryRequest();
            request.QueryID = QrEntityFulfilledReport.Queryname;
            request.SqlVersion = QrEntityFulfilledReport.QuerySqlVersion;
                request.AddParameter("parameterName",parameterName);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            // Caps the fetch at two rows rather than one, so at most two rows reach
            // ParseSingleResult, which is enough to tell a single match from several.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Blocking list fetch. When maxRec is null the limit falls back to the inherited
        /// NumRecordFetch; maxRec 50 sends 50.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(string parameterName, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var request = new QueryRequest();
            request.QueryID = QrEntityFulfilledReport.Queryname;
            request.SqlVersion = QrEntityFulfilledReport.QuerySqlVersion;
                request.AddParameter("parameterName",parameterName);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Same steps as the overload above. The only difference is that ct is passed on to
        /// executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(string parameterName, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var request = new QueryRequest();
            request.QueryID = QrEntityFulfilledReport.Queryname;
            request.SqlVersion = QrEntityFulfilledReport.QuerySqlVersion;
                request.AddParameter("parameterName",parameterName);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync(ct));
        }

        /// <summary>
        /// Runs the query without blocking and fills result when the reply arrives. The collection
        /// has to exist before the call because the callback writes into it.
        /// </summary>
        public static void GetListAsychrounous<T>(string parameterName, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a null collection fails at once with a
            // translated message rather than later inside the callback.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            var request = new QueryRequest();
            request.QueryID = QrEntityFulfilledReport.Queryname;
            request.SqlVersion = QrEntityFulfilledReport.QuerySqlVersion;
                request.AddParameter("parameterName",parameterName);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The callback captures result. If Init returns false, no rows are added and
            // LoadingComplete is not called.
            request.onResult += (QueryResult qRes) =>
            {
                 if (result.Init(qRes))
                 {
                     // Rows are appended while CollectionChangedActive is false. It is set back to
                     // true and NotifyCollectionChanged is called once after the loop, not once
                     // per row.
                     result.CollectionChangedActive = false;
                     while (qRes.getNext())
                             result.Add(ParseResult<T>(qRes));
                     result.CollectionChangedActive = true;
                     result.NotifyCollectionChanged();
                     // Passes the RowCount reported by the result, whatever retrieveCount was set
                     // to.
                     result.LoadingComplete(qRes.RowCount);
                 }
            };
            request.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods but neither runs it nor attaches a handler.
        /// The caller owns the returned request and must subscribe to it and execute it.
        /// </summary>
        public static QueryRequest GetQueryRequest(string parameterName, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            var request = new QueryRequest();
            request.QueryID = QrEntityFulfilledReport.Queryname;
            request.SqlVersion = QrEntityFulfilledReport.QuerySqlVersion;
                request.AddParameter("parameterName",parameterName);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }
}
}
