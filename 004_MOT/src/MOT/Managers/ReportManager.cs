/*
 * Keeps navigation reports in a local database table keyed by entity, allocation id, report type,
 * template link, sequence and state transition, and builds its SQL by joining text filters onto
 * the query string. Store updates an existing row with the same key or inserts a new one, and
 * Store, Remove and Changed raise storage events so listeners can react. Task code checks
 * mandatory reports for a status transition through FindAll and the Fullfilled status, and opens a
 * report view after maybe prefilling it from a partial or earlier fulfilled report. Reports sent
 * in a status-change request are moved into a separate sent table. After the sync they are either
 * deleted from it or moved back. Virtual hooks let subclasses adjust the allocation id,
 * post-process query results, decide which reports are mandatory and customize the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TaskStatus = MOT.ViewModel.TaskStatus;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.DB;
using MOT.ViewModel;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using System.Text.Json.Serialization;


namespace MOT.Managers
{
    /// <summary>
    /// The goal of the report manager is to hold the reports from the navigation UI's and send them to the server.
    /// Additionally reports are retained in the database to keep them\" Offline first" in case of delayed network delivery. 
    /// </summary>
    public class ReportManager
    {
        /// <summary>
        /// Handlers are held by the _storageEventNotification object, and every Raise on it reaches
        /// them. Store raises Saved. Changed raises Removed first and Changed last. Remove raises
        /// Aborted.
        /// </summary>
        public event EventHandler<ReportStorageEvent> StorageEventNotification
        {
            add => _storageEventNotification.Add(value);
            remove => _storageEventNotification.Remove(value);
        }
        /// <summary>
        /// Protected, so a subclass can raise the same storage events that this class raises.
        /// </summary>
        protected SmartWeakEvent<ReportStorageEvent> _storageEventNotification = new SmartWeakEvent<ReportStorageEvent>();

        /// <summary>
        /// Must run before any query or store below, because all of them read or write
        /// tbreportstorage. The sent table is used only by the in-transaction methods at the end.
        /// </summary>
        public void InitializeDBTable()
        {
            MLDatabase DB = MLApplication.MLInstance.DB;

            // The UNIQUE constraint covers the same eight columns that Store matches when it looks
            // for an existing row. Storing a report twice under one key therefore updates that row
            // instead of adding a second one.
            DB.CreateTable("tbreportstorage", "create table tbreportstorage ( " +
                                              "id integer primary key autoincrement, " +
                                              "EntityTemplReportTemplId  integer not null, " +
                                              "EntityID integer not null, Entity integer not null, TaskAllocId integer not null, " +
                                              "reporttype integer not null, " +
                                              "sequence integer not null," +
                                              "status integer not null," +
                                              "sourcestate integer not null," +
                                              "destinationstate integer not null," +
                                              "createDt integer," +
                                              "additionalInfo varchar(64)," +
                                              "value blob not null,UNIQUE (EntityTemplReportTemplId," +
                                              "EntityID, Entity, TaskAllocId, reporttype, sourcestate, destinationstate, sequence))" , 9); //NOTE table name must be lowercase

            // Receives copies of reports that are moved out of tbreportstorage while a
            // status-change request is in flight.
            DB.CreateTable(typeof(TbSentReportStorageEntry), 1);//NOTE table name must be lowercase
        }

        /**
         * For Report not liked to a Task 
         */
        public List<MReport> FindAllEntityReports(int? id, TBReportStorageEntry.EntityType? entityType,
            int? reportType = null, int? EntityTemplReportTemplId = null,
            int? sourceStatus = null, int? destinationStatus = null,
            int? templateId = null, int? taskAllocId = null, int? status = null)
        {
            // Passes a null sequence, so only rows with sequence >= 0 come back. Rows whose Value
            // is not an MReport are dropped. The Sequence and CreateDt columns are copied onto
            // each report object, since those live in the row rather than in the stored value. If
            // FindAllGeneric returns null, the whole chain yields null rather than an empty list.
            return FindAllGeneric(id, entityType, reportType, EntityTemplReportTemplId, null,
                    sourceStatus, destinationStatus, templateId, taskAllocId, status)
                        ?.FindAll((e) => e.Value is MReport)
                        .Select(x =>
                            {
                                MReport r = (MReport)x?.Value;
                                if (r != null)
                                {
                                    r.Sequence = x.Sequence;
                                    r.CreateDt = x.CreateDt;
                                }

                                return r;
                            }
                        )
                        .ToList();
        }

        /// <summary>
        /// Fixes the entity type to Task and passes no templateId, then keeps only MTaskReport
        /// values. The EntityTemplReportTemplId filter takes effect only when both sourceState and
        /// destinationState are also given.
        /// </summary>
        public List<MTaskReport> FindAll(int? taskId, int? reportType = null,
            int? EntityTemplReportTemplId = null, int? sequence = null,
            int? sourceState = null, int? destinationState = null, int? taskAllocId = null, int? status = null)
        {
            return FindAllGeneric(taskId, TBReportStorageEntry.EntityType.Task, reportType,
                EntityTemplReportTemplId, sequence,
                    sourceState, destinationState, null, taskAllocId, status)
                        ?.FindAll((e) => e.Value is MTaskReport)
                        .Select(x => {
                                        MTaskReport r = (MTaskReport)x?.Value;
                                        if (r != null)
                                        {
                                            r.Sequence = x.Sequence;
                                            r.CreateDt = x.CreateDt;
                                        }

                                        return r;
                                    }
                                )
                        .ToList();
        }

        /**
         * Find All raw  
         */
        public List<TBReportStorageEntry> FindAllGeneric(int? entityId,
            TBReportStorageEntry.EntityType? entityType,
            int? reportType, int? EntityTemplReportTemplId, int? sequence,
            int? sourceState, int? destinationState,
            int? templateId, int? taskAllocId, int? status = null)
        {
            // The hook runs before the SQL is built, so the query filters on the adjusted id. The
            // same adjusted id is also what HandleZeroTaskAlloc receives.
            taskAllocId = this.ComputeTaskAlloc(entityId, entityType, taskAllocId);

            MLDatabase DB = MLApplication.MLInstance.DB;

            var query = findAllSQLBuilder(entityId, entityType, reportType,
                EntityTemplReportTemplId, sequence, sourceState, destinationState, templateId, taskAllocId, status);

            Logger.info($"{this}.FindAllGeneric: '{query}'");

            var result = DB.ExecuteQuery<TBReportStorageEntry>(query);

            // The list is passed by ref, so an override can replace or extend what the query
            // returned. The base implementation leaves it unchanged.
            HandleZeroTaskAlloc(entityId, entityType, reportType, EntityTemplReportTemplId, sequence,
                sourceState, destinationState, templateId, taskAllocId, status, DB, ref result);
            return result;
        }

        /// <summary>
        /// The base class returns the given id unchanged. Store casts the result with (int), so a
        /// null result there throws InvalidOperationException.
        /// </summary>
        protected virtual int? ComputeTaskAlloc(int? entityId, TBReportStorageEntry.EntityType? entityType, int? taskAllocId)
        {
            return taskAllocId;
        }

        protected virtual void HandleZeroTaskAlloc(int? entityId, TBReportStorageEntry.EntityType? entityType,
            int? reportType, int? EntityTemplReportTemplId, int? sequence,
            int? sourceState, int? destinationState,
            int? templateId, int? taskAllocId, int? status, MLDatabase mldb, ref List<TBReportStorageEntry> reports)
        {
            
        }

        /// <summary>
        /// Every clause is appended after "where 1=1", so any mix of filters can be left null. For
        /// example, entityId 5, reportType 3 and nothing else gives "select * from tbreportstorage
        /// where 1=1  and EntityID=5 and reporttype=3 and sequence&gt;=0".
        /// </summary>
        protected static string findAllSQLBuilder(int? entityId,
            TBReportStorageEntry.EntityType? entityType,
            int? reportType, int? EntityTemplReportTemplId, int? sequence,
            int? sourceState, int? destinationState,
            int? templateId, int? taskAllocId, int? status)
        {
            var query = "select * from tbreportstorage where 1=1 ";

            if (entityId != null) query += " and EntityID=" + entityId;
            if (entityType != null) query += " and Entity=" + (int)entityType;
            if (taskAllocId != null) query += " and TaskAllocId=" + taskAllocId;
            if (reportType != null) query += " and reporttype=" + reportType;

            // The EntityTemplReportTemplId filter applies only when both states are also given;
            // otherwise it is ignored. templateId below filters the same column unconditionally,
            // so two different values for them match no row.
            if (EntityTemplReportTemplId != null && sourceState != null && destinationState != null)
                query += " and EntityTemplReportTemplId=" + EntityTemplReportTemplId;

            if (sequence != null) query += " and sequence=" + sequence;
            else // as for some reasons there are -2 sequences in the db, grab only positive, 0 included. 
                query += " and sequence>=0";

            if (sourceState != null) query += " and (sourcestate=" + sourceState + ")";
            if (destinationState != null) query += " and (destinationstate=" + destinationState + " )";
            if (templateId != null) query += " and EntityTemplReportTemplId=" + templateId;
            if (status != null) query += " and status=" + status;
            // Rows are ordered only when a sequence is given; otherwise their order is whatever
            // the database returns.
            if (sequence != null) query += " order by sequence";

            return query;
        }


        /// <summary>
        /// Matches only on entity id and template link: entity type, allocation id, sequence and
        /// states are not checked. The first row's value is cast to MTaskReport, which gives null
        /// when no row exists and throws InvalidCastException if the stored value is another report
        /// type.
        /// </summary>
        private MTaskReport Find(int entityId, int ttrtiD)
        {
            MLDatabase DB = MLApplication.MLInstance.DB;

            var query = "select * from tbreportstorage where 1=1 ";

            query += " and EntityID=" + entityId;
            query += " and EntityTemplReportTemplId=" + ttrtiD;

            var result = DB.ExecuteQuery<TBReportStorageEntry>(query);

            return (MTaskReport)result?.FirstOrDefault()?.Value;
        }

        /// <summary>
        /// Uses the task's current Status as the source state and its own TaskAllocId, so only
        /// reports for a transition out of the present status count.
        /// </summary>
        public static bool IsTaskReportFulfilled(MTask t,
            int? reportType, int? sequence = null, int? destinationState = null, int? templateId = null)
        {
            return IsReportFulfilled(t.Id, TBReportStorageEntry.EntityType.Task, reportType,
                sequence, t.Status, destinationState, templateId, t.TaskAllocId);
        }

        /**
         * return true if a Report of that type exists in DB
         */
        public static bool IsReportFulfilled(int? entityId,
            TBReportStorageEntry.EntityType? entityType, int? reportType, int? sequence,
            int? sourceState, int? destinationState,
            int? templateId, int? taskAllocId)
        {
            MLDatabase DB = MLApplication.MLInstance.DB;

            // Only whether a row exists matters, so the query selects a constant. Unlike
            // findAllSQLBuilder, it applies no ComputeTaskAlloc hook, puts no
            // EntityTemplReportTemplId coupling on the states, and always requires the Fullfilled
            // status.
            var query = "select 1 from tbreportstorage where 1=1 ";

            if (entityId != null) query += " and EntityID=" + entityId;
            if (entityType != null) query += " and Entity=" + (int)entityType;
            if (taskAllocId != null) query += " and TaskAllocId=" + taskAllocId;
            if (reportType != null) query += " and reporttype=" + reportType;
            if (sequence != null) query += " and sequence=" + sequence;
            else // as for some reasons there are -2 sequences in the db, grab only positive, 0 included. 
                query += " and sequence>=0";

            if (sourceState != null) query += " and (sourcestate=" + sourceState + ")";
            if (destinationState != null) query += " and (destinationstate=" + destinationState + " )";
            if (templateId != null) query += " and EntityTemplReportTemplId=" + templateId;

            query += " and status= " + (int)MTaskReport.ReportStatus.Fullfilled;


            using (IMCursor cursor = DB.ExecuteQuery(query))
            {
                // The result of the first Next() call is returned, and the using block disposes
                // the cursor on both paths.
                return cursor.Next();
            }
        }

        /**
         * For Report not liked to a Task 
         */
        virtual public void Store(MReport r, int sequence, int sourceState, int destinationState)
        {
            // A null report is only logged: nothing is written and no Saved event is raised.
            if (r == null)
            {
                Logger.info("********* Storing Report: Null Report. Ignore");
                return;
            }

            MLDatabase DB = MLApplication.MLInstance.DB;
            // The adjusted allocation id is written back onto the report. The stored object and
            // the TaskAllocId key column then agree, and the lookup below uses the adjusted value.
            r.TaskAllocId = (int)this.ComputeTaskAlloc(r.EntityID, (TBReportStorageEntry.EntityType)r.EntityType, r.TaskAllocId);

            Logger.info("********* Storing Report: " + r.Name + " (" + r.Type + " " + r.Status + " -> " +
                            r.Entries?.Count + ")  EntityId:" + r.EntityID + " - TaskAllocID:'" + r.TaskAllocId + "'" +
                            "- From: " + ((TaskStatus)sourceState).AsString() + " To: " +
                            ((TaskStatus)destinationState).AsString() + " Sign: " + (r.Signature != null) +
                            " Sign2: " + (r.Signature2 != null) + "*********");
            // Matches exactly the columns of the table's UNIQUE constraint. An existing row for
            // this key is then reused rather than inserting a duplicate that the constraint would
            // reject.
            List<TBReportStorageEntry>? existing = DB.ExecuteQuery<TBReportStorageEntry>(
                "select * from tbreportstorage where " +
                "entityId=" + r.EntityID + " and Entity=" + r.EntityType + " and reporttype=" + r.Type +
                " and TaskAllocId=" + r.TaskAllocId + " and sequence=" + sequence + " and sourcestate=" + sourceState +
                " and destinationstate=" + destinationState + " and EntityTemplReportTemplId =" +
                r.EntityTemplReportTemplId);
            TBReportStorageEntry entry = null;
            if (existing != null && existing.Count > 0)
            {
                // The reused row keeps its stored CreateDt, so the CreateDt check below leaves the
                // first save time in place.
                entry = existing.First();
                Logger.info("********* Storing Report: Get Previus Saved Entry");
            }
            // Create a new storage entry
            else
            {
                // A new row gets all eight key columns here. CreateDt starts unset and is filled
                // below.
                entry = new TBReportStorageEntry
                {
                    ReportType = r.Type, EntityID = r.EntityID, TaskAllocId = r.TaskAllocId,
                    Entity = r.EntityType, Sequence = sequence, SourceState = sourceState,
                    DestinationState = destinationState, EntityTemplReportTemplId = r.EntityTemplReportTemplId
                };
                Logger.info("********* Storing Report: Create DB Entry");
            }

            // For Location entities the entity id is also copied as text into AdditionalInfo.
            if (r.EntityType == (int)TBReportStorageEntry.EntityType.Location) // This is hack!!!.
                entry.AdditionalInfo = Convert.ToString(r.EntityID);

            // The whole report object goes into the value column. Its Status is also copied into
            // the status column, which IsReportFulfilled and FindAllGeneric filter on.
            entry.Value = r;
            entry.Status = r.Status;
            // Set only once per row. _getSentReportFromStorage later finds sent copies by
            // CreateDt, so keeping the first timestamp stable across repeated saves keeps that
            // lookup consistent. A missing CreationTimeStamp falls back to the current local time.
            if (entry.CreateDt == null)
                entry.CreateDt = r.CreationTimeStamp != null ? r.CreationTimeStamp : DateTime.Now;
            DB.Save(entry);

            // The Saved event carries no template list, only the entity id and allocation id of
            // the row.
            _storageEventNotification.Raise(this,
                new ReportStorageEvent(ReportStorageEventType.Saved, null, entry.EntityID, entry.TaskAllocId));
        }

        public void Store(ReportContext context){
            // Unwraps the context: the report, sequence and both statuses come from it, while the
            // allocation id comes from the report itself.
            Store(context.Report, context.Sequence, context.SourceStatus, context.DestinationStatus);
        }

        public void Changed(List<MReportTemplate> changed, int id, int taskAllocId)
        {
            // Listeners get Removed before any row is deleted and Changed after all of them. Each
            // Remove call in between also raises Aborted, so one call yields Removed, then one
            // Aborted per non-null template, then Changed.
            _storageEventNotification.Raise(this,
                new ReportStorageEvent(ReportStorageEventType.Removed, changed, id, taskAllocId));

            if (changed != null)
            {
                foreach (var rett in changed)
                {
                    // Deletes every stored report of this task and allocation with the template's
                    // type and link, whatever its sequence or states.
                    if (rett != null)
                        Remove(id, TBReportStorageEntry.EntityType.Task, rett.ReportType,
                            null, null, null, rett.EntityTemplReportTemplId, taskAllocId);
                }
            }

            _storageEventNotification.Raise(this,
                new ReportStorageEvent(ReportStorageEventType.Changed, changed, id, taskAllocId));
        }

        /**
         * For Report not liked to a Task
         */
        virtual public void Remove(int entityId, TBReportStorageEntry.EntityType type,
            int? reportType, int? sequence = null,
            int? sourceState = null, int? destinationState = null,
            int? templateId = null, int taskAllocId = -1)
        {
            // Deletes by entity id and type plus any given filters. Aborted is raised even when no
            // row matched.
            MLDatabase DB = MLApplication.MLInstance.DB;

            var result = "delete from tbreportstorage where entityId=" + entityId + " and entity=" + (int)type;
            // -1 means no allocation filter: rows for every allocation id of this entity are
            // deleted, and a warning is logged.
            if (taskAllocId != -1)
                result += " and taskAllocId=" + taskAllocId;
            else
                Logger.warn("Debug: taskAllocId == -1");
            if (reportType != null) result += " and reporttype=" + reportType;
            if (sequence != null) result += " and sequence=" + sequence;
            if (sourceState != null) result += " and sourcestate=" + sourceState;
            if (destinationState != null) result += " and destinationstate=" + destinationState;
            if (templateId != null) result += " and EntityTemplReportTemplId=" + templateId;

            DB.ExecSql(result);
            _storageEventNotification.Raise(this,
                new ReportStorageEvent(ReportStorageEventType.Aborted, null, entityId, taskAllocId));
        }

        public void Remove(ReportContext context)
        {
            // With no report nothing is deleted and no event is raised.
            if (context.Report == null) return;

            // The allocation id comes from the context rather than from the report, unlike the
            // overload that stores.
            Remove(context.Report.EntityID, (TBReportStorageEntry.EntityType)context.Report.EntityType,
                context.Report.Type, context.Sequence, context.SourceStatus,
                context.DestinationStatus, context.Report.EntityTemplReportTemplId, context.TaskAllocId);
        }

        /**
         * NOTE default sequences are not considered here
         */
        virtual public bool AreReportFulfilled(MTask t, TaskStatus destinationStatus)
        {
            // No templates for this transition means nothing is required, so the transition is
            // allowed.
            var taskReports = TaskUtils.GetTaskReports(t, destinationStatus);
            if (taskReports.IsNullOrEmpty())
                return true;

            // An allocation id of 0 is only logged; the check still runs with it.
            if (t.TaskAllocId == 0)
                Logger.warn($"{this}.AreReportFulfilled: Task:'{t.Id}' with taskAllocId = 0  !!!! ");
            return AreMandatoryReportsFulfilled(taskReports, t, destinationStatus);
        }

        virtual public bool AreMandatoryReportsFulfilled(List<MReportTemplate> taskReports, MTask t, TaskStatus destinationStatus)
        {
            // Only templates that GetMandatory accepts are checked. For each one, the task's
            // reports for type, template link and the transition from the current status are
            // fetched. Because both states are given, the template link filter applies.
            foreach (MReportTemplate tr in taskReports.Where((x)=>GetMandatory(x, t)))
            {
                var reports = FindAll(t.Id, tr.ReportType, tr.EntityTemplReportTemplId, null, t.Status,
                        (int)destinationStatus, t.TaskAllocId, null);
                Logger.info($"{this}.AreReportFulfilled exec ReportManager.FindAll: t.Id:{t.Id} - t.TaskAllocId:{t.TaskAllocId} " +
                                $"- tx:{t.Status}-{destinationStatus} - ({tr.ReportType}:'{tr.ReportName}' - {tr.EntityTemplReportTemplId})");
                // When nothing is found under the task's own allocation id, reports stored under
                // allocation id 0 are accepted as well.
                if (reports.IsNullOrEmpty() && t.TaskAllocId != 0)
                {
                    Logger.info($"{this}.AreReportFulfilled: NO REPORT FOUND! trying with t.TaskAllocId=0");
                    reports = FindAll(t.Id, tr.ReportType, tr.EntityTemplReportTemplId, null, t.Status,
                        (int)destinationStatus, 0, null);
                }

                // A template passes only when at least one report exists and every one of them is
                // Fullfilled. With two reports found, one Fullfilled and one not, the method
                // returns false.
                if (!reports.IsNullOrEmpty())
                {
                    var reportNotFilled = reports.FirstOrDefault(mReport => mReport.Status != (int)MTaskReport.ReportStatus.Fullfilled);
                    if(reportNotFilled == null) 
                        continue;
                }

                // Reached when no report was found or one was not Fullfilled. The first failing
                // template ends the check with false.
                Logger.info($"report {tr.ReportName} not fullfilled, num found reports: {reports?.Count ?? 0}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The base class uses the template's flag alone; an override can decide per task.
        /// </summary>
        protected virtual bool GetMandatory(MReportTemplate x, MTask t){
            return x.Mandatory;
        }

        /// <summary>
        /// This function is called through preview, navigate to report, and close
        /// The function deactivate executions and knockouts of event.
        /// </summary>
        /// <param name="context">the report to show</param>
        public void ShowReportView(ReportContext context, EventHandler<EventArgs> onReportDone = null, bool historyReport = false)
        {
            // The returned Task is discarded, so this method returns before any prompt is answered
            // or any view is shown. historyReport is not passed on.
            _ = _showReportView(context, onReportDone);
        }
        /// <summary>
        /// When an override returns true, the previous report is copied in directly without asking
        /// the user.
        /// </summary>
        virtual public bool IsAutoFillReport(ReportContext ctx) => false;
        private Task AskForInitializationFromPrevReportAsync(ReportContext context, MReport prevPartiallyFilledRep)
        {
            // The completion source turns the dialog callback into an awaitable task. It completes
            // with -1 when nothing is copied, or with the source report's Id after prefilling.
            // Exceptions inside the callback fail the task through SetException.
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                MApplication.Instance.ShowYesNoCancelMessage(
                    MApplication.Translate("Confirm", "Confirm"),
                    MApplication.Translate("ReportManager.WouldYouLikeToInitializeFromLastFilledReport", "Would you like to initialize from last previously filled report?"),
                    new MEventHandler(null, new MEventHandler.EventDelegateBack((ev, eventResult) =>
                    {
                        try
                        {
                            if (context == null)
                            {
                                tcs.SetResult(-1);
                                return null;
                            }
                            // A report that already has a form instance id or any entries is left
                            // as it is, so user input is never overwritten.
                            if ((context.Report.FormReport?.FormInstance?.FormId != null) ||
                                (context.Report.Entries != null && context.Report.Entries.Any()))
                            {
                                tcs.SetResult(-1);
                                return null;
                            }
                            if (!(context.Entity is MTask))
                            {
                                tcs.SetResult(-1);
                                return null;
                            }
                            if (prevPartiallyFilledRep == null)
                            {
                                tcs.SetResult(-1);
                                return null;
                            }

                            // Prefilling happens before the task completes, so the awaiting
                            // _showReportView opens the view with the copied data.
                            prefillReport(context, prevPartiallyFilledRep);
                            tcs.SetResult(prevPartiallyFilledRep.Id);
                        }
                        catch (Exception e)
                        {
                            tcs.SetException(e);
                        }

                        return null;
                    }), null),
                    new MEventHandler(null, new MEventHandler.EventDelegateBack((ev, eventResult) =>
                    {
                        // The second handler answers without copying anything.
                        tcs.SetResult(-1);
                        return null;
                    }), null), null);
            });
            

            return tcs.Task;
        }

        private void prefillReport(ReportContext context, MReport prevPartiallyFilledRep)
        {
            // For form reports, a clone of the previous form is attached to this template's form
            // instance. Every field's DataValue is then cleared and every table row is marked
            // NewRow, so the form structure and table rows carry over but the field values do not.
            if (prevPartiallyFilledRep.FormReport != null)
            {
                context.Report.FormReport = prevPartiallyFilledRep.FormReport.Clone();

                context.Report.FormReport.FormInstance = context.ReportTemplate.FormReportTemplate.FormInstance;
                context.Report.FormIns = context.ReportTemplate.FormReportTemplate.FormInstance;

                var screens = context.Report.FormReport?.Screens.OrEmptyIfNull();
                foreach (IFormField f in screens.SelectMany(s => s.Fields))
                    f.DataValue = null;
                foreach (MFormTableRowData rd in screens.SelectMany(s =>
                                                    s.Tables.OrEmptyIfNull().SelectMany(tab => tab.RowsData)))
                    rd.NewRow = true;
            }
            else
            {
                // Reports without a form copy a clone of the previous entries list instead.
                context.Report.Entries = prevPartiallyFilledRep.Entries.Clone();
            }
        }

        private async Task _showReportView(ReportContext context, EventHandler<EventArgs> onReportDone)
        {
            // The fallback name covers only the log text. The log line below dereferences context
            // and its ReportTemplate directly, so both must be non-null.
            string reportName = context?.ReportTemplate?.ReportName ?? "Not defined! (Error)";
            Logger.warn("_showReportView for Report type " + context.ReportTemplate.ReportType + " : '" + reportName +
                            "' , '" + context.ReportTemplate.ReportTitle + "' .");

            // Prefill is tried when the hook demands it, or when the template allows partial
            // filling and the report lacks a form report or has no entries. For example, a report
            // with a null FormReport enters this branch even if it has entries.
            if (IsAutoFillReport(context) ||
                (context != null && context.ReportTemplate.AllowPartialFill && 
                (context.Report.FormReport == null || context.Report.Entries == null || 
                !context.Report.Entries.Any()))) // partial report handling
            {
                // For a non-task entity the method returns here, and no report view is opened.
                MTask? t = context.Entity as MTask;
                if (t == null) // only task management partial filling for now
                    return;
                // A locally stored partial report is tried first; only when there is none is an
                // earlier fulfilled report from the task used.
                MReport? partiallyFilledRep = _getPartialReportLocally(context);
                if (partiallyFilledRep != null)
                {
                    if (IsAutoFillReport(context))
                    {
                        prefillReport(context, partiallyFilledRep);
                    }
                    else
                    {
                        await AskForInitializationFromPrevReportAsync(context, partiallyFilledRep);
                    }
                }
                // Removed the comitted report - if any is available, prefill it:
                else 
                {
                    // Takes the fulfilled reports of every task template with the same
                    // ReportTemplateId and picks the highest Id, with a later CreationTimeStamp
                    // breaking ties. Of reports with Ids 7 and 12, the one with 12 is chosen.
                    var prevRep =
                        t.Reports?
                            .Where(x => x.ReportTemplateId == context.ReportTemplate.ReportTemplateId)
                            .ToList()
                            .Where(x => x.FulfilledReports != null)
                            .SelectMany(x => x.FulfilledReports)
                            .OrderByDescending(x => x.Id)
                            .ThenByDescending(x => x.CreationTimeStamp)
                            .FirstOrDefault();
                    if (prevRep != null)
                    {
                        if (IsAutoFillReport(context))
                        {
                            prefillReport(context, prevRep);
                        }
                        else
                        {
                            await AskForInitializationFromPrevReportAsync(context, prevRep);
                        }
                    }
                }
            }
            
            // The view model is built in OnEventBackground and reaches OnEventPost through
            // r.ResultValue, where the screen is chosen and navigated to.
            MEventHandler eh = new MEventHandler()
            {
                OnEventBackground = (MEvent e, EventResult r) =>
                {
                    return EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateReportViewModel(context));
                },
                OnEventPost = (MEvent e, EventResult r) =>
                {
                    // The factory may return no view model for this template; the user then gets a
                    // message and no view opens.
                    var trvm = (BaseReportViewModel)r.ResultValue;
                    if (trvm == null)
                    {
                        Logger.warn("No report model for report template '" + reportName + "'.");
                        MLApplication.MLInstance.ShowMessage("", reportName +
                                                                 MApplication.Translate("ReportManager_ReportMissing",
                                                                     " taskReport not yet defined."));
                        return;
                    }

                    if (onReportDone!=null)
                        trvm.OnReportDone += onReportDone;
                        
                    // A fulfilled report opens its summary when the view model offers one, or else
                    // its internal summary. Only otherwise is the full report screen created.
                    if (trvm.IsSummaryVisible() && trvm.Context.Report.Status == (int)MTaskReport.ReportStatus.Fullfilled)
                    {
                        trvm.OpenSummaryView();
                    }
                    else if (trvm.IsInternalSummaryVisible() && trvm.Context.Report.Status == (int)MTaskReport.ReportStatus.Fullfilled)
                    {
                        trvm.OpenInternalSummaryView();
                    }
                    else
                    {
                        XScreen reportScreen = MLApplication.MLInstance.XViewFatory.CreateReportView(trvm, context);
                        if (trvm.Context.Report.Status == (int)MTaskReport.ReportStatus.Fullfilled)
                        {
                            // For a fulfilled report shown on the full screen, the page script
                            // makeReadOnly runs once knockout is ready. Leaving the screen clears
                            // the callback.
                            trvm.OnKnockoutReady = () =>
                            {
                                Logger.warn(reportName + "  Is FullFilled : Knockout Ready -> Prepare to make Read Only!");
                                reportScreen.WebViewHandler?.ExecuteScript("makeReadOnly();");
                                reportScreen.OnDeactivated += (snd, ea) =>
                                {
                                    trvm.OnKnockoutReady = null;
                                };
                            };
                        }

                        // A missing screen ends with a message, before CustomizeReportView or
                        // navigation run.
                        if (reportScreen == null)
                        {
                            Logger.warn("No taskReport screen for taskReport '" + reportName + "' " +
                                            context.ReportTemplate.ReportType + ".");
                            MLApplication.MLInstance.ShowMessage("",
                                MApplication.Translate("ReportManager_ReportMissing", "taskReport not yet defined."));
                            return;
                        }

                        CustomizeReportView(reportScreen);

                        XApplication.Instance.NavigateTo(reportScreen);
                    }
                }
            };

            MLApplication.MLInstance.ExecuteEvent(eh);
        }
        /// <summary>
        /// Runs just before navigation; the base class changes nothing.
        /// </summary>
        protected virtual void CustomizeReportView(XScreen reportScreen)
        {
        }

        private MReport? _getPartialReportLocally(ReportContext context)
        {
            // Fetches every stored report of this entity type, report type and allocation, for any
            // entity id. It keeps only MTaskReport values flagged Partial whose template link
            // differs from the current template's.
            var localReports =
                    FindAllGeneric(null, (TBReportStorageEntry.EntityType)context.Report.EntityType,
                        context.ReportTemplate.ReportType, null, null, null, null, null, context.TaskAllocId)
                        .Where(
                            (r) =>
                            r.Value is MTaskReport &&
                            ((MTaskReport)r.Value).Partial == true &&
                            ((MTaskReport)r.Value).EntityTemplReportTemplId != context.ReportTemplate
                                .EntityTemplReportTemplId).ToList()
                ;
            
            MReport? partiallyFilledRep = null;
            // None gives null, and exactly one is returned as is.
            if (localReports.Count <= 1)
            {
                partiallyFilledRep = localReports.FirstOrDefault()?.Value as MReport;
            }
            else
            {
                Logger.warn("More than one partial report!! reportType: " + context.ReportTemplate.ReportType +
                                " >> get the last added");
                // With several candidates, the one with the latest CreateDt wins; with 10:00 and
                // 10:05, the 10:05 one is used. If every CreateDt is null, Max yields null and the
                // first row with a null CreateDt is taken.
                var lastCreateDt = localReports.Max(x => x.CreateDt);
                partiallyFilledRep = localReports.First(x => x.CreateDt == lastCreateDt).Value as MReport;
            }

            return partiallyFilledRep;
        }

        // cannot be reported from outside MOT, we need this.
        public bool IsTripToHomeEnabled(TaskStatus destinationStatus)
        {
            // True only when the user grant allows it and the transition ends in Closed or OnHold.
            return (MLApplication.MLInstance.UserGrants.CanTRIP_TO_HOME_ENABLED(false)
                    && (destinationStatus == TaskStatus.Closed ||
                        destinationStatus == TaskStatus.OnHold));
        }

        /**
         * This seams to be only used by TAskModel. 
         */
        public void ReportFullFilled(int sourceStatus, int dstStatus, MReport r, int sequence)
        {
            // A report not yet fulfilled becomes FullFilled before saving.
            if (r.Status != (int)MTaskReport.ReportStatus.Fullfilled)
                r.Status = (int)MTaskReport.ReportStatus.Fullfilled;
            
            // Store runs after the status is set, so the row's status column reads Fullfilled,
            // which IsReportFulfilled and AreMandatoryReportsFulfilled test.
            Store(r, sequence, sourceStatus, dstStatus);
            var logFull = false;
            // One entry with a dialog name, destination or dialog mapping type is enough to switch
            // to the wider log layout of LogFull.
            foreach (var entry in r.Entries.OrEmptyIfNull())
            {
                if (!entry.DialogName.IsNullOrEmpty() || !entry.Destination.IsNullOrEmpty() || entry.DialogMappingReportType.HasValue)
                {
                    logFull = true;
                    break;
                }
            }

            if (logFull)
                LogFull(r);
            else
                LogReport(r);
        }
        
        /// <summary>
        /// Logs the entries as a fixed-width text table; hidden entries use '-' instead of '|' as
        /// column separators. Any exception is swallowed, so logging never changes the outcome of
        /// ReportFullFilled.
        /// </summary>
        private void LogReport(MReport r)
        {
            // This should not mean to affect app behaviour in any way, 
            try
            {
                string emptyLine = "*-------------------------*--------*----------------------*----------------------------------" + "\r\n";
                // The blank columns match the 25, 8 and 22 widths of the table. Continuation lines
                // of a multi-line value therefore start under the Value column.
                string newlineReplacement = $"\r\n|{"",25}|{"",8}|{"",22}|   ";

                var msg = $"\r\n********* Report Full Filled: {r.Name,30} *********" + "\r\n";
                msg += (emptyLine);
                msg += ($"|{"Category",-25}|{"Seq/Sub",-8}|{"Field Name",-22}|   Value" + "\r\n");
                msg += (emptyLine);
                foreach (var e in r.Entries)
                {
                    var fieldvalue = e.Fieldvalue;
                    fieldvalue = fieldvalue?.Replace("\r\n", newlineReplacement);
                    var separator = e.Hidden ? '-' : '|';
                    // The Seq/Sub cell is two right-aligned four-character parts; Sequence 2 with
                    // no Subsequence prints " <2>" followed by four spaces.
                    msg += ($"{separator}{e.Category ?? "",-25}{separator}{(e.Sequence == null ? "" : $"<{e.Sequence}>"),4}{(e.Subsequence == null ? "" : $"<{e.Subsequence}>"),4}{separator}{e.Fieldname,-22}{separator}   {fieldvalue}" + "\r\n");
                    // Once the buffer passes 4192 characters it is logged and restarted with a
                    // separator line, so a large report is written as several log entries.
                    if (msg.Length > 4192)
                    {
                        Logger.info(msg);
                        msg = emptyLine;
                    }
                }

                msg += (emptyLine);
                Logger.infoHuge(msg);


                // A form report is logged separately, as its own ToString text, after the entry
                // table.
                if (r.FormReport != null)
                {
                    Logger.infoHuge(r.FormReport.ToString());
                }
            }
            catch
            {
                // ignored
            }

        }

        /// <summary>
        /// Same chunked table as LogReport, with Destination, mapping type and Dialog Name columns
        /// in front, and without the hidden-entry separators. The last chunk goes to Logger.info,
        /// not infoHuge.
        /// </summary>
        private void LogFull(MReport r)
        {
            // This should not mean to affect app behaviour in any way, 
            try
            {
                string emptyLine = "*------------*---*--------------------------------*-------------------------*--------*----------------------*----------------------------------" + "\r\n";
                string newlineReplacement = $"\r\n|{"",12}|{"",3}|{"",32}|{"",25}|{"",8}|{"",22}|   ";

                var msg = $"\r\n********* Report Full Filled: {r.Name,30} *********" + "\r\n";
                msg += (emptyLine);
                msg += ($"|{"Dest.",-12}|{"Typ",3}|{"Dialog Name",-32}|{"Category",-25}|{"Seq/Sub",-8}|{"Field Name",-22}|   Value" + "\r\n");
                msg += (emptyLine);
                foreach (var e in r.Entries)
                {
                    var fieldvalue = e.Fieldvalue;
                    fieldvalue = fieldvalue?.Replace("\r\n", newlineReplacement);
                    // A nullable without a value prints as an empty string through ToString, so
                    // the Typ cell is blank for entries without a mapping type.
                    msg += ($"|{e.Destination??"",-12}|{e.DialogMappingReportType.ToString()??"",3}|{e.DialogName??"",-32}|{e.Category??"",-25}|{(e.Sequence == null ? "" : $"<{e.Sequence}>"),4}{(e.Subsequence == null ? "" : $"<{e.Subsequence}>"),4}|{e.Fieldname,-22}|   {fieldvalue}" + "\r\n");
                    if (msg.Length > 4192)
                    {
                        Logger.info(msg);
                        msg = emptyLine;
                    }
                }

                msg += (emptyLine);
                Logger.info(msg);
                
            }
            catch
            {
                // ignored
            }
        }

        public void ReportFullFilled(ReportContext context)
        {
            ReportFullFilled(context.SourceStatus, context.DestinationStatus, context.Report, context.Sequence);
        }

        /// <summary>
        /// A template matches when its source and its destination each equal the given status or
        /// Any, and its type is in the filter when one is given. For example, a template from Any
        /// to Closed matches every transition into Closed. Null templates are skipped, and a task
        /// without reports yields an empty list.
        /// </summary>
        public static List<MReportTemplate> GetReportsForStatusTransition(MTask t, TaskStatus source,
            TaskStatus destination, HashSet<int> filter = null)
        {
            List<MReportTemplate> reports = new List<MReportTemplate>();
            if (t.Reports == null)
                return reports;

            reports.AddRange(t.Reports.Where(
                tr => tr != null && ((filter == null || filter.Contains(tr.ReportType))
                                     && (tr.SourceStatus == TaskStatus.Any.ToInt() || tr.SourceStatus == (int)source) &&
                                     (tr.DestinationStatus == TaskStatus.Any.ToInt() || tr.DestinationStatus == (int)destination))));
            return reports;
        }
        

        /// <summary>
        /// Only templates whose source and destination both equal the task's current status match;
        /// Any is not accepted here.
        /// </summary>
        public static List<MReportTemplate> GetReportsFromToCurrentStatus(MTask t, HashSet<int> filter = null)
        {
            List<MReportTemplate> reports = new List<MReportTemplate>();
            if (t.Reports == null)
                return reports;

            reports.AddRange(t.Reports.Where(
                tr => tr != null && ((filter == null || filter.Contains(tr.ReportType))
                                     && (tr.SourceStatus == t.Status) &&
                                     (tr.DestinationStatus == t.Status))));
            return reports;
        }

        /**
         * Change the status of the report using SQL directly. We save the entry back preserving the CreateDt
         */
        public void ResetReportStatus(int reportType, int? sourceState = null, int? destinationState = null)
        {
            // A state column of -1 also matches the given state.
            MLDatabase DB = MLApplication.MLInstance.DB;

            var query = new StringBuilder();

            query.Append("select * from tbreportstorage");
            query.Append(" where reporttype=").Append(reportType);
            if (sourceState != null) query.Append(" and (sourcestate=-1 or sourcestate=").Append(sourceState.Value).Append(")");
            if (destinationState != null) query.Append(" and (destinationstate=-1 or destinationstate=").Append(destinationState.Value).Append(")");

            var result = DB.ExecuteQuery<TBReportStorageEntry>(query.ToString());
            // Each matching report is set to NotFullfiled and passed through Store. Store finds
            // the same row by its key, keeps its CreateDt and raises Saved once per report.
            foreach (var r in result)
            {
                if (r.Value is MReport report)
                {
                    report.Status = (int)MTaskReport.ReportStatus.NotFullfiled;
                    Store(report, r.Sequence, r.SourceState, r.DestinationState);
                }
                else
                {
                    Logger.info($"Attempt to ResetReportStatus to a null report {reportType} from {sourceState} to {destinationState} Skipped!");
                }
            }
        }

        /**
         * DevRequest 7412 - We save the reports with a fake taskAllocId. Since the SOAP message will call the remote server to get a unique
         * taskAllocId, we need to be able to navigate the reports by updating them with the new taskAllocId for navigation.
         */
        public void ReplaceFakeTaskAllocId(int taskId, long newTaskAllocId, int oldTaskAllocId)
        {
            // Reads the task's rows under the old allocation id (sequence >= 0 only) and moves
            // each one to the new id.
            var result = FindAllGeneric(taskId, TBReportStorageEntry.EntityType.Task, null, null, null, null, null, null,
                oldTaskAllocId, null);
            foreach (var r in result)
            {
                _updateTaskAlloc(newTaskAllocId, r);
            }
        }

        /// <summary>
        /// The long id is cast to int, which wraps in the default unchecked context for values
        /// above int.MaxValue.
        /// </summary>
        protected static void _updateTaskAlloc(long newTaskAllocId, TBReportStorageEntry r)
        {
            r.TaskAllocId = (int)newTaskAllocId;
            // Only rows whose Value is an MReport are written back with Update, with the row
            // column and the report object carrying the same id.
            if (r.Value is MReport report)
            {
                report.TaskAllocId = (int)newTaskAllocId;
                MLApplication.MLInstance.DB.Update(r);
            }
        }

        virtual public List<TaskCommonReport> GetCommonReports(MTask father, int destinationStatus, string triggerEvent)
        {
            // Templates from all children are grouped under GetCommonReportKey. Two children that
            // each have a common template of the same name, type and form instance end up as one
            // TaskCommonReport with two TaskInfos.
            Dictionary<string, TaskCommonReport> commonReports = new Dictionary<string, TaskCommonReport>();

            // Collect common reports from child tasks
            foreach (var child in father.Children)
            {
                // Children whose state machine has no such transition for this trigger are logged
                // and left out.
                bool containsTrans =
                    MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(
                        child.Status, destinationStatus, triggerEvent);
                if (!containsTrans)
                {
                    Logger.warn($"{this}.GetCommonReports: missing Transition for child task Id='{child.Id}' from <{child.Status}> to <{destinationStatus}>!! TriggerEv:{triggerEvent}");
                    continue;
                }

                var reportTemplates = GetReportsForStatusTransition(child, (TaskStatus)child.Status, (TaskStatus)destinationStatus);
                foreach (var reportTemplate in reportTemplates)
                {
                    // A template joins the common list when the package configuration marks its
                    // type as common or the template itself allows it.
                    if (PackageCommonReportConfiguration.IsCommonReport(reportTemplate.ReportType) || 
                        reportTemplate.AllowCommonReport) // also add this report if it's explicitly configured to allow common reports
                    {
                        TaskCommonReport report = null;
                        var reportKey = GetCommonReportKey(reportTemplate);
                        if (!commonReports.TryGetValue(reportKey, out report))
                        {
                            report = new TaskCommonReport();
                            commonReports.Add(reportKey, report);
                            // Cloning the template, being then able to change the entity if it is missing:
                            report.TaskReportTemplate = reportTemplate.Clone();
                            // The first template of a group is cloned, and the clone's
                            // EntityTemplReportTemplId is set to -1. Its title and ShowSequence
                            // become the group's name and order.
                            report.TaskReportTemplate.EntityTemplReportTemplId = -1;
                            report.ReportName = reportTemplate.ReportTitle;
                            report.Sequence = reportTemplate.ShowSequence;
                            report.TaskInfos = new List<TaskInfo>();
                        }

                        // Append child tasks to the report
                        if ((report.TaskInfos.FirstOrDefault(x => x.TaskId == child.Id)) == null)
                        {
                            // Each child appears at most once per group and keeps its own template
                            // and template link, which the shared clone no longer carries.
                            report.TaskInfos.Add(new TaskInfo()
                            {
                                Task = child,
                                TaskId = child.Id,
                                TaskTypeName = child.TaskType.GroupName,
                                EntityTemplReportTemplId = reportTemplate.EntityTemplReportTemplId,
                                WorkStartDt = (child.TimeInfo.EnterField),
                                TaskReportTemplate = reportTemplate
                            });
                        }
                    }
                }
            }
            // Groups are returned sorted by the ShowSequence taken from their first template.
            return new List<TaskCommonReport>(
                commonReports.Values?.OrderBy((TaskCommonReport v) => v.Sequence));
        }
        
        public static string GetCommonReportKey(MReportTemplate rt) 
            => $"{rt.ReportName}-{rt.ReportType}-{rt.FormInstance?.GetHashCode()}";
        

        public List<TBReportStorageEntry> GetReportsOfType(int reportType)
        {
            MLDatabase DB = MLApplication.MLInstance.DB;

            // No sequence or entity filter: every row of the type is returned, including negative
            // sequences.
            var query = "select * from tbreportstorage where ";
            query += " reporttype=" + reportType;
            return DB.ExecuteQuery<TBReportStorageEntry>(query);
        }
        
        /***
         * Called when sending the in transaction reports. This is done to allow fast directoriy and ACK receiving.
         * Reports are re stored in a separated table and we need to re-distribute them (reporting.MoveInTransactionSentReport). 
         */
        public static void MoveInTransactionSentReport(MTask task, ChangeTaskStatusRequest request)
        {
            foreach (var t in TaskUtils.CurrentAndChildren(task))
            {
                // Reads rows for the task and each child for the transition from that task's
                // current status to the requested status. The template filter is not applied here,
                // because the link is compared in memory below.
                foreach (var re in MLApplication.MLInstance.ReportManager.FindAllGeneric(t.Id,
                    TBReportStorageEntry.EntityType.Task, null, null, null, t.Status, request.NewStatus, null, t.TaskAllocId, null).OrEmptyIfNull())
                {
                    // A row moves only when the request carries a report with the same entity id,
                    // template link and type.
                    if (request.Reports.Exists((r) =>
                               r.EntityID == re.EntityID && r.EntityTemplReportTemplId == re.EntityTemplReportTemplId
                                                         && r.Type == re.ReportType))
                    {
                        Logger.info("ReportManager.MoveInTransactionSentReport: " + _logRE(re));
                        // The copy is saved before the original is deleted, so a failure between
                        // the two leaves the report in both tables rather than in neither.
                        MLApplication.MLInstance.DB.Save(new TbSentReportStorageEntry(re));
                        MLApplication.MLInstance.DB.Delete(typeof(TBReportStorageEntry), re.Id);
                    }
                }
            }
        }

        // ROLLBACK the save of reports AND move back the sent reports where they was before. 
        // Call this method only upon on sync request!!
        internal static void RestoreInTransactionSentReport(ChangeTaskStatusRequest request)
        {
            // Called upon Task sync request failure.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // For each report in the request, the sent copy is found by CreateDt and deleted from
            // the sent table. It is written back to tbreportstorage only if that table has no row
            // for the same task, type, template link, transition and allocation.
            foreach (var rep in request.Reports)
            {
                // Reports in _tbSentreportStorage would be IDENTICAL to reports in _tbreportstorage!
                TBReportStorageEntry? storedReport = _getSentReportFromStorage(mldb, rep);
                if (storedReport == null)
                {
                    Logger.warn("ReportManager.RestoreInTransactionSentReport: storedReport is null..");
                    // This report is skipped; reports later in the request are still handled.
                    continue;
                }

                // Report that should be present in _tbreportstorage, regularly stored from the FillUp VM.
                var reportInDst =
                    MLApplication.MLInstance.ReportManager.FindAllGeneric(request.TaskId,
                        TBReportStorageEntry.EntityType.Task, storedReport.ReportType,
                        storedReport.EntityTemplReportTemplId, null, request.CurrentStatus, request.NewStatus, null,
                        request.TaskAllocId, null).FirstOrDefault();
                Logger.info("ReportManager.RestoreInTransactionSentReport: " + _logRE(storedReport));
                MLApplication.MLInstance.DB.Delete(typeof(TbSentReportStorageEntry), storedReport.Id);
                
                // If this report was not redistributed yet, restore it on _tbreportstorage with a new id.
                if (reportInDst == null)
                {
                    // Resetting Id to 0 makes the save insert a new row.
                    storedReport.Id = 0;
                    MLApplication.MLInstance.DB.Save(storedReport);
                }
            }
        }

        // We keep the sent reports, but remove them from tbreportstorage (we do not distribute them at all!)
        // Call this method only upon on sync request success.
        internal static void RemoveInTransactionSentReport(ChangeTaskStatusRequest request)
        {
            // Called upon Task sync request success.
            MLDatabase mldb = MLApplication.MLInstance.DB;
            // Only the sent copies are deleted; tbreportstorage is not touched.
            foreach (var rep in request.Reports)
            {
                // A report with no matching sent entry is skipped.
                TBReportStorageEntry? storedReport = _getSentReportFromStorage(mldb, rep);
                if (storedReport == null)
                {
                    Logger.warn("ReportManager.RemoveInTransactionSentReport: storedReport is null..");
                    continue;
                }
                Logger.info("ReportManager.RemoveInTransactionSentReport:" + _logRE(storedReport));
                MLApplication.MLInstance.DB.Delete(typeof(TbSentReportStorageEntry), storedReport.Id);
            }
        }

        /// <summary>
        /// Builds a single log line from a row's type, allocation id, source state, CreateDt and
        /// row id.
        /// </summary>
        private static string _logRE(TBReportStorageEntry re)
        {
            return "Type: " +
                   re.ReportType + " - TaskAllocId: " + re.TaskAllocId + " - CurrentState:" +
                   re.SourceState + " " +
                   "- Timestamp: " + re.CreateDt?.ToJavaMillis()
                   + " - SQLiteId: " + re.Id;
        }

        private static TBReportStorageEntry? _getSentReportFromStorage(MLDatabase mldb, MTaskReport sentRep)
        {
            // Matches on CreateDt alone, converted with ToJavaMillis. Two sent reports with the
            // same timestamp cannot be told apart, and the first row returned is used.
            // sentRep.CreateDt must have a value, or .Value throws InvalidOperationException.
            var query = $"select * from {"tbsentreportstorage"} " +
                        $"where {nameof(TBReportStorageEntry.CreateDt)} is not null " +
                        $"  and {nameof(TBReportStorageEntry.CreateDt)} = {sentRep.CreateDt.Value.ToJavaMillis()} ";
            var res = mldb.ExecuteQuery<TBReportStorageEntry>(query);
            if (res != null && res.Any())
                return res[0];
            else
                return null;
        }
    }
}
