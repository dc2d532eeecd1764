/*
 * Wraps the rows of one fixed, versioned server query as typed objects, with each column exposed
 * as a property that reads from and writes to the field store inherited from BaseClass. The static
 * helpers all build a QueryRequest the same way: fixed query id and version, then the three
 * required parameters (start time, end time, divisions), then optional extra parameters, where
 * clauses and order clauses. They differ in how they run it: asynchronously with a handler,
 * synchronously for one row or a list, streamed into an observable collection, or returned
 * unexecuted. ToCalendarInfos turns one parsed row into a CalendarInfos.
 */
using MOT.Query;
using MOT.Query.Types;
using MOT.Sql.calendar;
using MOT.ViewModel.ResourceStatus;
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

namespace MOT.Sql.gantt
{
    public class QrGanttPlannedCalendar:BaseClass, IGanttCalendarItem, ICalendarItem
    {
        /// <summary>
        /// Sent as the QueryID of every request built here, so every helper targets the same server
        /// query.
        /// </summary>
        private const string Queryname = "MOT.Sql.gantt.QrGanttPlannedCalendar";
        /// <summary>
        /// Sent as SqlVersion with every request alongside the query id.
        /// </summary>
        private const int QuerySqlVersion = 1;

        public virtual bool Absence
        {
            // The raw field goes through Deserializer.Boolean rather than a direct cast, so the
            // stored representation is converted before it is returned.
            get { return Query.Deserializer.Boolean(GetField("Absence")); }
            set { SetField("Absence", value); }
        }

        public virtual DateTime? Begin
        {
            // A direct cast, unlike the other getters: a null field gives null, and a stored value
            // that is neither null nor a DateTime throws InvalidCastException here.
            get { return (DateTime?)GetField("Begin"); }
            set { SetField("Begin", value); }
        }

        public virtual int Cid
        {
            get { return Query.Deserializer.Int(GetField("Cid")); }
            set { SetField("Cid", value); }
        }


        public virtual string Color
        {
            get { return Query.Deserializer.String(GetField("Color")); }
            set { SetField("Color", value); }
        }


        public virtual string Description
        {
            get { return Query.Deserializer.String(GetField("Description")); }
            set { SetField("Description", value); }
        }


        public virtual int DivisionId
        {
            get { return Query.Deserializer.Int(GetField("DivisionId")); }
            set { SetField("DivisionId", value); }
        }

        public virtual string DivisionName
        {
            get { return Query.Deserializer.String(GetField("DivisionName")); }
            set { SetField("DivisionName", value); }
        }

        public virtual DateTime? End
        {
            // Same direct cast as Begin, with the same null and cast behaviour.
            get { return (DateTime?)GetField("End"); }
            set { SetField("End", value); }
        }

        public virtual bool Ended
        {
            get { return Query.Deserializer.Boolean(GetField("Ended")); }
            set { SetField("Ended", value); }
        }

        public virtual int Id
        {
            get { return Query.Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        public virtual string Name
        {
            get { return Query.Deserializer.String(GetField("Name")); }
            set { SetField("Name", value); }
        }

        public virtual int ResourceId
        {
            get { return Query.Deserializer.Int(GetField("ResourceId")); }
            set { SetField("ResourceId", value); }
        }

        public virtual string ResourceName
        {
            get { return Query.Deserializer.String(GetField("ResourceName")); }
            set { SetField("ResourceName", value); }
        }

        public virtual string Title
        {
            get { return Query.Deserializer.String(GetField("Title")); }
            set { SetField("Title", value); }
        }

        /// <summary>
        /// Fire-and-forget execution whose rows reach the caller only through handler. MaxRecord is
        /// not set here, so the request's own default applies.
        /// </summary>
        public static void Execute(DateTime startTime, DateTime endTime, T_INTARRAY divisions, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                RetrieveCount = retrieveCount
            };
               query.AddParameter("startTime", startTime);
                query.AddParameter("endTime", endTime);
                query.AddParameter("divisions", divisions);
            // Extra parameters are added after the three fixed ones, in dictionary enumeration
            // order.
            if (additionalParameter != null)
            {
                foreach (var par in additionalParameter)
                {
                    query.AddParameter(par.Key, par.Value);
                }
            }
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // The handler is attached before execute so that the result event cannot fire
            // unobserved. A null handler adds nothing, and the query then runs with no listener.
            query.onResult += handler;
            query.execute();
        }

        /// <summary>
        /// Runs the query on the calling thread and parses at most one object of type T from the
        /// result.
        /// </summary>
        public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions, List<string> whereClause = null,
            List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
             query.AddParameter("startTime", startTime);
                query.AddParameter("endTime", endTime);
                query.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (var par in additionalParameter)
                {
                    query.AddParameter(par.Key, par.Value);
                }
            }
            // Caps the fetch at two rows rather than one. ParseSingleResult therefore receives at
            // most two rows, and how it treats a second one is up to that method.
            query.MaxRecord = 2;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            return BaseClass.ParseSingleResult<T>(query.executeSync());
        }
        /// <summary>
        /// Blocking list fetch. The row cap is maxRec when given, otherwise NumRecordFetch. For
        /// example, maxRec 50 fetches up to 50 rows, and null falls back to NumRecordFetch.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions, List<string> whereClause = null,
            List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
             query.AddParameter("startTime", startTime);
                query.AddParameter("endTime", endTime);
                query.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (var par in additionalParameter)
                {
                    query.AddParameter(par.Key, par.Value);
                }
            }
            query.MaxRecord = maxRec ?? NumRecordFetch;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T>(query.executeSync());
        }
        /// <summary>
        /// Identical to the overload above except that ct is handed to executeSync, which lets the
        /// caller cancel the blocking call.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions, CancellationToken? ct, List<string> whereClause = null,
            List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null,  int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
             query.AddParameter("startTime", startTime);
                query.AddParameter("endTime", endTime);
                query.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (var par in additionalParameter)
                {
                    query.AddParameter(par.Key, par.Value);
                }
            }
            query.MaxRecord = maxRec ?? NumRecordFetch;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T>(query.executeSync(ct));
        }

        /// <summary>
        /// Loads rows asynchronously into a collection the caller already holds. The method returns
        /// at once, and the collection fills when the result event fires.
        /// </summary>
        public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions, QueryObservableCollection<T> result, List<string> whereClause = null,
            List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            // Checked before any request is built, so a missing target fails immediately instead
            // of inside the callback.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
             query.AddParameter("startTime", startTime);
                query.AddParameter("endTime", endTime);
                query.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (var par in additionalParameter)
                {
                    query.AddParameter(par.Key, par.Value);
                }
            }
            query.MaxRecord = maxRec ?? NumRecordFetch;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // The callback captures result, so the same collection instance receives every row of
            // this request.
            query.onResult += qRes =>
            {
                // Init decides whether this result is applied at all. When it returns false, no
                // rows are read and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Change notifications are suspended during the bulk add, so one notification
                    // is raised after the last row rather than one per row.
                    result.CollectionChangedActive = false;
                    // getNext advances the result cursor, and ParseResult builds one T from the
                    // current row on each pass.
                    while (qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Reports completion with the result's RowCount, which may differ from the
                    // number of rows added when RetrieveCount or MaxRecord limits apply.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            query.execute();
        }

        /// <summary>
        /// Builds the same request as the other helpers but does not run it. The caller must attach
        /// to onResult and call execute, or call executeSync, to get data.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, T_INTARRAY divisions, List<string> whereClause = null, List<string> orderByClause = null,
            Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
             query.AddParameter("startTime", startTime);
                query.AddParameter("endTime", endTime);
                query.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (var par in additionalParameter)
                {
                    query.AddParameter(par.Key, par.Value);
                }
            }
            query.MaxRecord = maxRec ?? NumRecordFetch;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;          
            return query;
        }

        /// <summary>
        /// Copies only Title, Begin, End and Description, mapping them to Activity, Start, End and
        /// Comments. Resource, division, colour and status fields are not carried over.
        /// </summary>
        public CalendarInfos ToCalendarInfos()
        {
            return new CalendarInfos
            {
                Activity = Title,
                Start = Begin,
                End = End,
                Comments = Description
            };
        }
    }
}
