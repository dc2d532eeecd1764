/*
 * Keeps each task's time bookkeeping and position state on the device and starts task-list syncs.
 * Work start/stop and suspend/resume both write the same MTaskTimeInfo counters: suspended minutes
 * are subtracted from whichever phase is running, and the full interval is added back when that
 * phase stops, so pause time drops out. SuspendTask and ResumeTask take the ActiveTask, walk its
 * child tree and then save the whole tree with a single UpdateTask call. Location changes first
 * collect the closed, editable positions into close requests, then store the new location and tell
 * the service only while the trip or work is running. Sync hands SyncBack off the UI thread, and
 * TaskListHash is the shared store that is locked when the work basket or the query-sync hash list
 * is touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Task.Request;
using MOT.Query;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.ViewModel;
using Newtonsoft.Json;
using System.Collections;
using MOT.Query;
using EvviRel.AppBase.UIXView.Panels;
using Log = EvviRel.AppBase.Log;

namespace MOT.Model
{
    public partial class TasksModel : IQuerySyncHandler, ISynchronizationHandler
    {
        /// <summary>
        /// A true work flag opens a work interval, false closes it and adds its minutes to the
        /// totals, and null changes nothing. Example: WorkStarted 10:00, stop at 11:00, WorkTime
        /// -20 after a 20 minute suspend, so durationmin is 60, workdurationmin is 40, and that is
        /// rounded by roundingType.
        /// </summary>
        protected virtual void ComputeTimeInfo(MTask task, bool? work, MTaskTimeInfo.TimeRoundingType roundingType, MTaskTimeInfo ti, DateTime time)
        {
            if (work == null)
            {
                return;
            }

            if ((bool)work)
            {
                // start work
                if (ti.WorkStarted != null)
                {
                    // Starting again without a stop would overwrite WorkStarted and drop the open
                    // interval, so a second start is rejected.
                    throw new IllegalStateException(MApplication.Translate("RecordTaskWork_TaskAlreadyInWork", "Can not start work twice Task Id: {0}", task.Id));
                }

                // check if time conditions are met
                if (ti.EnterField != null && ((DateTime)time).Before((DateTime)ti.EnterField))
                {
                    Log.Logger.error("enter field: {0} / time:{1}", ti.EnterField, time);
                    // Each ordering check compares only with a timestamp that is already set; a
                    // null EnterField, FirstPreparationStart or FirstTripStart skips its check.
                    throw new IllegalStateException(MApplication.Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + MApplication.Translate("RecordTaskWork_StartWorkBeforeEnterField", "start work is before enter field"));
                }

                if (ti.FirstPreparationStart != null && ((DateTime)time).Before((DateTime)ti.FirstPreparationStart))
                {
                    Log.Logger.error("first preparation start: {0} / time:{1}", ti.FirstPreparationStart, time);
                    throw new IllegalStateException(MApplication.Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + MApplication.Translate("RecordTaskWork_StartWorkBeforePreparationStart", "start work is before preparation start"));
                }

                if (ti.FirstTripStart != null && ((DateTime)time).Before((DateTime)ti.FirstTripStart))
                {
                    Log.Logger.error("first trip start: {0} / time:{1}", ti.FirstTripStart, time);
                    throw new IllegalStateException(MApplication.Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + MApplication.Translate("RecordTaskWork_StartWorkBeforeTripStart", "start work is before trip start"));
                }

                // WorkStarted marks the open interval, while FirstWorkStart is written once only,
                // so later restarts keep the earliest start.
                ti.WorkStarted = time;
                Log.Logger.info("Set WorkStarted to " + time);
                if (ti.FirstWorkStart == null)
                {
                    ti.FirstWorkStart = time;
                    Log.Logger.info("Set FirstWorkStart to " + time);
                }
            }
            else
            {
                if (ti.WorkStarted == null)
                {
                    // A stop needs an open interval; without one there is no start time to measure
                    // from.
                    throw new IllegalStateException(MApplication.Translate("RecordTaskWork_TaskNotInWork", "Can not stop work that was not started Task Id: {0}", task.Id));
                }

                // LastWorkEnd is written before the duration checks, so it keeps the stop time
                // even when one of the checks below throws.
                ti.LastWorkEnd = time;
                double durationmin = (time - (DateTime)ti.WorkStarted).TotalMinutes;
                if (durationmin < 0)
                {
                    Log.Logger.error("work started: {0} / time:{1}", ti.WorkStarted, time);
                    throw new IllegalStateException(MApplication.Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + MApplication.Translate("RecordTaskWork_NegativeWorkDuration", "negative work duration. Task id: {0}", task.Id));
                }

                // WorkTime can already be negative here because recordTaskWorkSuspend subtracts
                // pause minutes while the interval is open; only the sum must not fall below zero.
                double workdurationmin = durationmin + ti.WorkTime;
                if (workdurationmin < 0)
                {
                    Log.Logger.error("workdurationmin: {0} / durationmin:{1} / worktime{2}", workdurationmin, durationmin, ti.WorkTime);
                    throw new IllegalStateException(MApplication.Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + MApplication.Translate("RecordTaskWork_IllegalWorkTime", "illegal work time Task Id: {0}: {1} = {2}+{3} < 0", task.Id, workdurationmin, durationmin, ti.WorkTime));
                }

                ti.WorkTime = ti.Round(workdurationmin, roundingType);
                Log.Logger.info("Set WorkTime to " + ti.WorkTime);

                // The RemoteWork flag picks which sub-total gets this interval; the unrounded
                // durationmin is added to it and rounded separately from WorkTime.
                if (ti.RemoteWork)
                {
                    ti.RemoteWorkTime = ti.Round(durationmin + ti.RemoteWorkTime, roundingType);
                    Log.Logger.info("Set RemoteWorkTime to " + time);
                }
                else
                {
                    ti.OnsiteWorkTime = ti.Round(durationmin + ti.OnsiteWorkTime, roundingType);
                    Log.Logger.info("Set OnsiteWorkTime to " + time);
                }
                // Clearing WorkStarted closes the interval, so the next start is accepted.
                ti.WorkStarted = null;
            }
        }

        

        /// <summary>
        /// Creates a storage entry for the task under the TaskListHash lock only if its Id is not
        /// stored yet, then adds it to WorkBasketTasks and raises the change event only if the list
        /// lacks that Id. Repeat calls with the same task therefore do nothing.
        /// </summary>
        public void AddWorkBasketTask(MTask t)
        {
            lock (TaskListHash)
            {
                var entry = TaskListHash.FirstOrDefault(x => x.Id == t.Id);
                if (entry == null)
                {
                    // A new entry starts with Hash 0, which GetHashForQrySync later reports to the
                    // query sync for this Id.
                    entry = new TBTaskStorageEntry() { Value = t, Id = t.Id, Hash = 0L, Type = TBTaskStorageEntry.TT_WORK_BASKET_TASK };
                    UpdateTask(entry);
                }
            }

            // This list check runs after the lock on TaskListHash has been released.
            if (
                WorkBasketTasks.All(x => x.Id != t.Id))
            {
                WorkBasketTasks.Add(t);
                OnWorkBasketChanged(new []{ t.Id });
            }
        }

        /// <summary>
        /// A true suspend flag opens a suspend; false closes it and subtracts the suspended minutes
        /// from every running counter. Example: suspended at 12:00 and resumed at 12:30 while the
        /// trip runs, so TravelTime 50 becomes 20, rounded to nearest.
        /// </summary>
        public void recordTaskWorkSuspend(MTask task, DateTime time, bool suspend)
        {
            if (suspend)
            {
                // suspend work
                if (task.TimeInfo.SuspendStarted != null)
                {
                    throw new IllegalStateException("Can not suspend twice Task Id: " + task.Id);
                }

                task.TimeInfo.SuspendStarted = time;
            }
            else
            {
                if (task.TimeInfo.SuspendStarted == null)
                {
                    throw new IllegalStateException("Can not resume work that was not suspended Task Id:" + task.Id);
                }

                double durationmin = (time - (DateTime)task.TimeInfo.SuspendStarted).TotalMinutes;
                if (durationmin < 0)
                {
                    throw new IllegalStateException("negative suspend duration. MOT time incorrect? Task Id:" + task.Id);
                }
                // The non-trip counters below are cast to int, so durations beyond int range are
                // rejected first.
                if (durationmin > int.MaxValue)
                {
                    throw new IllegalStateException("int overflow Task Id: " + task.Id);
                }

                // When a trip is running, only the travel counters change. Otherwise preparation,
                // work and post-work are each reduced if their own start is set, so several can be
                // reduced by the same pause.
                if (task.TimeInfo.TripStarted != null)
                {
                   task.TimeInfo.TravelTime = task.TimeInfo.Round(task.TimeInfo.TravelTime - durationmin, MTaskTimeInfo.TimeRoundingType.Nearest);

                    if (task.TimeInfo.HomeTrip)
                    {
                        task.TimeInfo.HomeTravelTime = task.TimeInfo.Round(task.TimeInfo.HomeTravelTime - durationmin, MTaskTimeInfo.TimeRoundingType.Nearest);
                    }
                }
                else
                {
                    if (task.TimeInfo.PreparationStarted != null)
                    {
                        // The int cast truncates toward zero. Example: PreparationTime 30 minus
                        // 12.5 gives 17.5, which is stored as 17.
                        task.TimeInfo.PreparationTime = (int)(task.TimeInfo.PreparationTime - durationmin);
                    }

                    if (task.TimeInfo.WorkStarted != null)
                    {
                        // The open work interval later adds its full length in ComputeTimeInfo, so
                        // subtracting the pause now leaves only the worked minutes in the total.
                        task.TimeInfo.WorkTime = (int)(task.TimeInfo.WorkTime - durationmin);
                        if (task.TimeInfo.RemoteWork)
                        {
                            task.TimeInfo.RemoteWorkTime = (int)(task.TimeInfo.RemoteWorkTime - durationmin);
                        }
                        else
                        {
                            task.TimeInfo.OnsiteWorkTime = (int)(task.TimeInfo.OnsiteWorkTime - durationmin);
                        }
                    }

                    if (task.TimeInfo.PostWorkStarted != null)
                    {
                        task.TimeInfo.PostWorkTime = (int)(task.TimeInfo.PostWorkTime - durationmin);
                    }
                }

                // Clearing SuspendStarted allows the next suspend; a resume without one throws
                // above.
                task.TimeInfo.SuspendStarted = null;
            }
        }

        /// <summary>
        /// Does nothing when there is no active task. The whole tree is suspended in memory first
        /// and then saved once; any exception during the walk skips the save.
        /// </summary>
        public virtual void SuspendTask(string notice, DateTime timestamp)
        {
            var task = ActiveTask;
            if (task == null)
            {
                return;
            }

            OnSuspendTask(task, timestamp);
            UpdateTask(task, null, false);
        }

        /// <summary>
        /// Statuses from Assigned to Completed open a suspend, Closed is skipped, and any other
        /// status throws. Children are visited whatever the parent's status, and an already
        /// suspended child throws from recordTaskWorkSuspend.
        /// </summary>
        private void OnSuspendTask(MTask task, DateTime timestamp)
        {
            if (task == null)
            {
                return;
            }

            switch (task.Status)
            {
                case (int)TaskStatus.Assigned:
                case (int)TaskStatus.Acknowledged:
                case (int)TaskStatus.Accepted:
                case (int)TaskStatus.TripStarted:
                case (int)TaskStatus.InWork:
                case (int)TaskStatus.Restored:
                case (int)TaskStatus.Completed:
                    this.recordTaskWorkSuspend(task, timestamp, true);
                    break;

                case (int)TaskStatus.Closed:
                    break;

                default:
                    throw new IllegalStateException("suspendTask, state exception");
            }

            // A task with null or empty Children ends the recursion here.
            if (task.Children == null || !task.Children.Any())
            {
                return;
            }

            // Every child is visited; resume filters children by status, suspend does not.
            foreach (var child in task.Children)
            {
                this.OnSuspendTask(child, timestamp);
            }
        }

        /// <summary>
        /// Works on the active task only and saves the tree once after the recursive resume; an
        /// exception stops the save.
        /// </summary>
        public virtual void ResumeTask(DateTime timestamp)
        {
            var task = ActiveTask;
            if (task == null)
            {
                return;
            }

            OnResumeTask(task, timestamp);
            UpdateTask(task, null, false);
        }

        /// <summary>
        /// Mirror of OnSuspendTask, except that children and Assigned tasks without an open suspend
        /// return at once.
        /// </summary>
        private void OnResumeTask(MTask task, DateTime timestamp)
        {
            if (task == null)
            {
                return;
            }

            if (task.IsChild && task.TimeInfo.SuspendStarted == null)
            {
                return;
            }

            // Assigned without an open suspend returns here; only a suspended one reaches the switch.
            if (task.Status == TaskStatus.Assigned.ToInt() && task.TimeInfo.SuspendStarted == null)
            {
                return;
            }

            // A top-level task in one of these statuses that has no open suspend throws from
            // recordTaskWorkSuspend, because only children and Assigned tasks are let through
            // above.
            switch (task.Status)
            {
                case (int)TaskStatus.Assigned:
                case (int)TaskStatus.Acknowledged:
                case (int)TaskStatus.Accepted:
                case (int)TaskStatus.TripStarted:
                case (int)TaskStatus.InWork:
                case (int)TaskStatus.Restored:
                case (int)TaskStatus.Completed:
                    this.recordTaskWorkSuspend(task, timestamp, false);
                    break;

                case (int)TaskStatus.Closed:
                    break;

                // Statuses not listed throw before ResumeTask reaches UpdateTask, so nothing is
                // saved.
                default:
                    throw new IllegalStateException("resumeTask, state exception");
            }

            if (task.Children == null || !task.Children.Any())
            {
                return;
            }

            foreach (var child in task.Children)
            {
                // The numeric statuses 240 and 200 are excluded from resuming. Child tasks without
                // an open suspend return at the IsChild check above.
                if (child.Status != TaskStatus.Parked.ToInt() && child.Status != TaskStatus.Closed.ToInt())
                {
                    this.OnResumeTask(child, timestamp);
                }
            }
        }

        /// <summary>
        /// Returns the locally stored task when it is complete, and otherwise fetches it either
        /// through the query sync or through the service. It persists the result only when
        /// storeInDB is set and the fetch returned something. forceFullSync fetches even a complete
        /// local task again.
        /// </summary>
        public MTask RetrieveCompleteTask(long taskId, string hid, bool storeInDB = false, bool loadDecision = false, bool forceFullSync = false)
        {
            // A local task is used only if it exists, is not partial and no full sync is forced.
            MTask query_task = this.FindTaskById(taskId);
            if (!forceFullSync && query_task != null && !query_task.PartialTask)
            {
                return query_task;
            }

            MTask complete_task = null;
            // With query sync on, the task comes from TaskSync together with meta report
            // configuration and report entries, and the decision node only if asked. Otherwise it
            // comes from the service.
            if (MLApplication.MLInstance.MOTModel.SynchronizationManager.SyncQuery)
            {
                var param = new TaskSyncParameters() { LoadMetaReportConfig = true, LoadReportEntries = true };
                MApplication.Instance.SetProgressMessage("Downloading complete order from server", true);
                // The hid argument is used first, and the local task's Hid is the fallback; if
                // both are null, null is passed on.
                complete_task = this.TaskSync.GetTask(taskId, hid ?? query_task?.Hid, param, loadDecision);
                MApplication.Instance.SetProgressMessage(null, true);
            }
            else
            {
                // On the service path the decision node is fetched with a separate call, using
                // taskId cast to int.
                complete_task = MonoService.Instance.GetTask(taskId);
                if (loadDecision)
                {
                    MDecisionNode decisionNode = MonoService.Instance.GetTaskDecisionNode((int)taskId, hid);
                    complete_task.DecisionNode = decisionNode;
                }
            }

            // A null result is never saved, and the local copy stays as it was.
            if (storeInDB)
            {
                if (complete_task != null)
                {
                    this.UpdateTask(complete_task, null, false);
                    // OnActiveTaskChanged is raised only when the saved task is the active one.
                    if (this.ActiveTask != null && this.ActiveTask.Id == taskId)
                    {
                        this.OnActiveTaskChanged();
                    }
                }
            }

            return complete_task;
        }

        /// <summary>
        /// Builds one close request per position that is CLOSED and not read-only; for a father
        /// task these come from its children's positions, while forms are looked up on the father.
        /// The list is only returned, and nothing is sent from here.
        /// </summary>
        public virtual List<CloseTaskPositionRequest> SendClosedPositionsOfActualLocation(MTask t)
        {
            List<CloseTaskPositionRequest> positions = new List<CloseTaskPositionRequest>();

            if (t.IsFather)
            {
                foreach (MTask child in t.Children)
                {
                    if (child.Positions != null)
                    {
                        foreach (MTaskPosition pos in child.Positions)
                        {
                            MForm form = pos?.FormInfo == null ? null : t.GetFormById(pos.FormInfo);
                            // An unvalidated form throws only if it was changed; an unchanged one
                            // is dropped, and the position is sent with a null form.
                            if (!pos.ReadOnly && pos.State == MTaskPositionStateConstants.CLOSED)
                            {
                                if (form != null && !form.Validated)
                                {
                                    if (form.IsChanged())
                                    {
                                        MApplication.Instance.ShowMessage(
                                                MApplication.Translate("Error", "Error"),
                                                MApplication.Translate("FormValidationFault", "Form {0} not valid for position {1} of task {2}", form.FormName, pos.PosNr, child.Id),
                                                MessageType.Error);
                                        // The throw ends the whole collection, and ReadOnly flags
                                        // already set on earlier positions in this call stay set.
                                        throw new Exception($"Form {form.FormName} not valid for position {pos.PosNr}");
                                    }
                                    form = null;
                                }
                                // A clone of the form is filtered for submit, so the stored form
                                // keeps all its fields.
                                positions.Add(new CloseTaskPositionRequest() { PositionId = pos.Id, Form = form == null ? null : Cloner.Clone<MForm>(form).FilterForSubmit() });
                                // With SendClosePositionsOnChangeLocation set, a collected
                                // position becomes read-only and is not collected again; with it
                                // unset, it stays editable.
                                pos.ReadOnly = SendClosePositionsOnChangeLocation;
                            }
                        }
                    }
                }
            }
            else
            {
                if (t.Positions != null)
                {
                    foreach (MTaskPosition pos in t.Positions)
                    {
                        // Same rules as the father branch, with forms looked up on the task
                        // itself.
                        if (!pos.ReadOnly && pos.State == MTaskPositionStateConstants.CLOSED)
                        {

                            MForm form = pos?.FormInfo == null ? null : t.GetFormById(pos.FormInfo);
                            if (form != null && !form.Validated)
                            {
                                if (form.IsChanged())
                                {
                                    MApplication.Instance.ShowMessage(
                                           MApplication.Translate("Error", "Error"),
                                           MApplication.Translate("FormValidationFault", "Form {0} not valid for position {1}", form.FormName, pos.PosNr),
                                           MessageType.Error);
                                    throw new Exception($"Form {form.FormName} not valid for position {pos.PosNr}");
                                }
                                form = null;
                            }
                            positions.Add(new CloseTaskPositionRequest() { PositionId = pos.Id, Form = form == null ? null : Cloner.Clone<MForm>(form).FilterForSubmit() });
                            pos.ReadOnly = SendClosePositionsOnChangeLocation;
                        }
                    }
                }
            }

            return positions;
        }

        
        /// <summary>
        /// An empty or null location is a no-op. Every editable position at the current location is
        /// set to CLOSED, then marked through SendClosedPositionsOfActualLocation, and the task is
        /// saved.
        /// </summary>
        public void CompleteActualLocation(MTask t)
        {
            if (string.IsNullOrEmpty(t.ActualPositionLocation))
            {
                return;
            }

            var ps = t.PositionsAtLocation(t.ActualPositionLocation);
            foreach (var p in ps)
            {
                if (!p.ReadOnly && p.State != MTaskPositionStateConstants.CLOSED)
                {
                    p.State = MTaskPositionStateConstants.CLOSED;
                }
            }

            SendClosedPositionsOfActualLocation(t);
            UpdateTask(t, null, false);
        }
        /// <summary>
        /// Requests are collected before the location is switched, so they describe positions
        /// closed under the old location.
        /// </summary>
        public void ChangeTaskLocation(MTask t, string location)
        {
            if (t.ActualPositionLocation == location)
            {
                return;
            };

            List<CloseTaskPositionRequest> requests = SendClosedPositionsOfActualLocation(t);

            t.ActualPositionLocation = location;
            t.OnPropertyChanged("VisiblePositions");
            // Children of a father task get the same location, so they stay in step with the
            // father.
            if (t.IsFather)
            {
                foreach (MTask child in t.Children)
                {
                    child.ActualPositionLocation = location;
                    t.OnPropertyChanged("VisiblePositions");
                }
            }
            UpdateTask(t, null, false);

            // With the flag off, the service gets only the new location and no position closings.
            if (!SendClosePositionsOnChangeLocation)
            {
                requests.Clear();
            }

            // Only tasks whose trip is started or that are in work report the change to the
            // service; in other statuses the change is stored locally only.
            if (t.Status == TaskStatus.TripStarted.ToInt() || t.Status == TaskStatus.InWork.ToInt())
            {
                Log.Logger.info("Change location to " + location);
                foreach (CloseTaskPositionRequest r in requests)
                {
                    Log.Logger.info($"Close position Id={r.PositionId} Form={(r.Form == null ? "null" : r.Form.FormInstance)}");
                }
                VoidResultHandler resultHandler = new VoidResultHandler();
                // default(DateTime) is passed as the timestamp.
                MLApplication.MLInstance.MonoService.ChangeLocationRequest(resultHandler, t.Id, location, requests, default(DateTime));
            }

        }


        /// <summary>
        /// Returns at once while LastChangeTaskStatusActionStart is set. The pars argument must be
        /// null or a TaskSyncType, or the cast throws. On the UI thread, SyncBack is handed to
        /// Platform.ExecuteEvent instead of running directly.
        /// </summary>
        public void Sync(bool forced, object pars = null)
        {
            var syncType = (TaskSyncType?)pars;
            if (this.LastChangeTaskStatusActionStart != null)
            {
                return;
            }
            if (MApplication.Instance.Platform.IsUIThread())
            {
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, delegate (MEvent ev, EventResult result)
                {
                    this.SyncBack(syncType);
                    return EventResult.OK();
                }), null);
                return;
            }
            this.SyncBack(syncType);
        }

        /// <summary>
        /// The three lists have CollectionChangedDelayed turned off during SyncBackInternal. The
        /// finally block turns it back on even when the sync throws, and listeners are told only
        /// when the result is not empty.
        /// </summary>
        protected void SyncBack(TaskSyncType? syncType)
        {

            try
            {
                WorkBasketTasks.CollectionChangedDelayed = false;
                ScheduledTasks.CollectionChangedDelayed = false;
                ClosedTasks.CollectionChangedDelayed = false;

                var r = this.SyncBackInternal(syncType);
                if (!r.IsNullOrEmpty())
                {
                    this.OnTaskListSynchronized(new MEvent(r));
                }
            }
            finally
            {
                NotifyTaskListsChanged();
            }
        }



        /// <summary>
        /// Overrides must still set the three flags back to true, since SyncBack depends on this
        /// call to restore them.
        /// </summary>
        protected virtual void NotifyTaskListsChanged()
        {
            WorkBasketTasks.CollectionChangedDelayed = true;
            ScheduledTasks.CollectionChangedDelayed = true;
            ClosedTasks.CollectionChangedDelayed = true;
        }

        /// <summary>
        /// Empty hook that subclasses override to move local data from the old task to the new one.
        /// </summary>
        protected virtual void CopyLocalInfoToNewTask(MTask newt, MTask oldt)
        {
        }


        /// <summary>
        /// Puts local position progress onto the newly synced task. Positions are matched by Id
        /// across the father's children or the task's own list, and read-only new positions are
        /// left alone. Example: old CLOSED and new open gives new CLOSED. A duplicate position Id
        /// in the new task makes Dictionary.Add throw.
        /// </summary>
        private void CopyLocalSoPositionsStatus(MTask newt, MTask oldt)
        {
            List<MTaskPosition> oldpositions = new List<MTaskPosition>();
            Dictionary<int, MTaskPosition> newpositions = new Dictionary<int, MTaskPosition>();

            if (newt == null)
            {
                return;
            }

            if (oldt == null)
            {
                return;
            }

            if (oldt.IsFather)
            {
                if (oldt.Children != null)
                {
                    foreach (MTask child in oldt.Children)
                    {
                        if (child.Positions != null)
                        {
                            oldpositions.AddRange(child.Positions);
                        }
                    }
                }
            }
            else
            {
                if (oldt.Positions != null)
                {
                    oldpositions.AddRange(oldt.Positions);
                }
            }

            if (newt.IsFather)
            {
                if (newt.Children != null)
                {
                    foreach (MTask child in newt.Children)
                    {
                        if (child.Positions != null)
                        {
                            foreach (MTaskPosition tp in child.Positions)
                            {
                                newpositions.Add(tp.Id, tp);
                            }
                        }
                    }
                }
            }
            else
            {
                if (newt.Positions != null)
                {
                    foreach (MTaskPosition tp in newt.Positions)
                    {
                        newpositions.Add(tp.Id, tp);
                    }
                }
            }

            foreach (MTaskPosition oldpos in oldpositions)
            {
                MTaskPosition newpos = null;
                if (newpositions.TryGetValue(oldpos.Id, out newpos))
                {
                    if (!newpos.ReadOnly)
                    {
                        if (oldpos.State == MTaskPositionStateConstants.CLOSED && newpos.State != MTaskPositionStateConstants.CLOSED)
                        {
                            newpos.State = oldpos.State;
                        }
                        // A local not-closed reason wins when the new position has none, and it
                        // brings the old State with it, even when that State is not CLOSED.
                        if (!string.IsNullOrEmpty(oldpos.NotClosedReasonCode) && string.IsNullOrEmpty(newpos.NotClosedReasonCode))
                        {
                            newpos.NotClosedReasonCode = oldpos.NotClosedReasonCode;
                            newpos.NotClosedReasonText = oldpos.NotClosedReasonText;
                            newpos.State = oldpos.State;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Takes a snapshot of every stored entry under the TaskListHash lock. Children of a father
        /// are added as well; they get the parent's list type and their own Crc as hash.
        /// </summary>
        public List<MTaskSyncRequestObject> GetHashForQrySync()
        {
            lock (this.TaskListHash)
            {
                List<MTaskSyncRequestObject> r = new List<MTaskSyncRequestObject>();

                foreach (TBTaskStorageEntry ti in this.TaskListHash)
                {
                    MTaskSyncRequestObject linfo = new MTaskSyncRequestObject() { Id = ti.Id, Hash = ti.Hash, TaskListSyncType = ti.Type, Partial = ti.Value.PartialTask };
                    r.Add(linfo);

                    if (ti.Value.IsFather)
                    {
                        if (ti.Value.Children != null)
                        {
                            foreach (MTask child in ti.Value.Children)
                            {
                                linfo = new MTaskSyncRequestObject() { Id = child.Id, Hash = child.Crc, TaskListSyncType = ti.Type, Partial = child.PartialTask };
                                r.Add(linfo);
                            }
                        }
                    }
                }
                return r;
            }
        }


        public List<MTask> GetTaskList(QueryRequest masterRequest, TaskSync.SyncMode syncMode, TaskSyncParameters parameters = null)
        {
            // Null parameters are replaced by a default TaskSyncParameters.
            MSyncResult result = this.TaskSync.GetTasks(masterRequest, null, syncMode, parameters ?? new TaskSyncParameters(), null);
            // A null result or SyncList gives an empty list. Entries that are not
            // MTaskListSyncObject or do not hold an MTask become null items.
            return result?.SyncList == null ? new List<MTask>() : result.SyncList
                        .Select(it => (it as MTaskListSyncObject)?.Value as MTask)?.ToList();
        }

        private List<MSyncObject> SyncActiveTask(TaskSyncType? syncType, IEnumerable<MTaskSyncRequestObject> list)
        {
            // A null syncType means all types, so only a set value without the ActiveTask bit
            // skips the sync.
            if (syncType != null && (syncType & TaskSyncType.ActiveTask) != TaskSyncType.ActiveTask)
            {
                return new List<MSyncObject>();
            }

            // Only entries typed ACTIVE_TASK are sent, and a null result gives an empty list.
            MSyncResult mSyncResult = this.TaskSync.SyncActiveTask(list.Where(x => x.TaskListSyncType == MTaskSyncRequestObject.ACTIVE_TASK).ToList());

            return mSyncResult?.SyncList.OrEmptyIfNull().ToList() ?? new List<MSyncObject>();
        }
    }
}
