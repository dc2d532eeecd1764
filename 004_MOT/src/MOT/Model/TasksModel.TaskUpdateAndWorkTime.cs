/*
 * Keeps the cached task list and the in-memory task collections in step with changed tasks, and
 * records the field, trip, preparation and post-work timestamps that make up a task's time
 * accounting. UpdateTask and UpdateTaskHash work under a lock on TaskListHash, move from a child
 * task to its father entry, then refresh whichever of the work basket, scheduled or closed lists
 * holds the task and raise that list's change event. RecordTaskWorkTrip turns a trip status change
 * into one or two calls of RecordTaskWorkInternal. RecordTaskWorkInternal converts the time to
 * server time, checks that the timestamps keep their order and throws IllegalStateException on any
 * inconsistency. A task must enter the field before anything else is recorded and takes no updates
 * after leaving it; when a package child leaves, its times are scaled by its share of the package
 * duration.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using MOT.Synchronization;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Notifications;
using MOT.Utils;
using EvviRel.AppBase.Utilities;
using static EvviRel.AppBase.MApplication;

namespace MOT.Model
{
    public partial class TasksModel : ISynchronizationHandler, IQuerySyncHandler
    {
        /// <summary>
        /// Stores a changed task in its TaskListHash entry and pushes it into the first visible
        /// list that holds the same id. Pass onlyCurrent to update only the cached entry and skip
        /// the active-task and list notifications.
        /// </summary>
        public void UpdateTask(MTask t, long? newHash = null, bool onlyCurrent = false)
        {
            var db = MLApplication.MLInstance.DB;

            // All reads and writes of TaskListHash in this class take this same lock, so an
            // entry's Hash and Value change together.
            lock (TaskListHash)
            {
                // Updating real task, then update hash
                if (t.IsChild)
                {
                    // Package children have no entry of their own; the father is stored instead.
                    // The caller's hash belongs to the child, so it is dropped rather than written
                    // onto the father.
                    t = t.Father;
                    newHash = null;
                }


                if (t == null)
                {
                    EvviRel.AppBase.Log.Logger.error("**** Father task not found");
                    return;
                }

                // Tasks without a cached entry are ignored: nothing is stored and no event is
                // raised.
                var taskEntry = TaskListHash.FirstOrDefault(x => x.Id == t.Id);
                if (taskEntry == null)
                {
                    return;
                }

                // Without a new hash the entry keeps its old hash and only its Value is replaced.
                if (newHash.HasValue)
                {
                    taskEntry.Hash = newHash.Value;
                }

                taskEntry.Value = t;
                // Hands the refreshed entry to the UpdateTask overload that takes the entry.
                UpdateTask(taskEntry);

                // onlyCurrent stops here, after the cache is updated but before any change event.
                if (onlyCurrent)
                    return;

                //Update active task if it's the same
                if (ActiveTask != null && ActiveTask.Id == t.Id)
                {
                    OnActiveTaskChanged();
                }


                // The lists are searched in order: work basket, scheduled, then closed. Only the
                // first list holding the id is updated and notified, because each branch returns.
                MTask matchedTask = null;
                //WorkBasketTask with id, replace it
                if ((matchedTask = this.WorkBasketTasks.FirstOrDefault(x => x.Id == t.Id)) != null)
                {
                    var index = this.WorkBasketTasks.IndexOf(matchedTask);
                    this.WorkBasketTasks.ReplaceAt(index, t);
                    OnWorkBasketChanged(new int[] { t.Id });
                    return;
                }


                //ScheduledTask with id replace it
                if ((matchedTask = this.ScheduledTasks.FirstOrDefault(x => x.Id == t.Id)) != null)
                {
                    var index = this.ScheduledTasks.IndexOf(matchedTask);
                    this.ScheduledTasks.ReplaceAt(index, t);
                    OnScheduledTasksChanged(new int[] { t.Id });
                    return;
                }

                //ClosedTask with id replace it
                if ((matchedTask = this.ClosedTasks.FirstOrDefault(x => x.Id == t.Id)) != null)
                {
                    var index = this.ClosedTasks.IndexOf(matchedTask);
                    this.ClosedTasks.ReplaceAt(index, t);
                    OnClosedTasksChanged(new int[] { t.Id });
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the stored hash of one cached task. Unknown ids are ignored.
        /// </summary>
        public void UpdateTaskHash(int taskId, long hash)
        {
            lock (TaskListHash)
            {
                var taskEntry = TaskListHash.FirstOrDefault(x => x.Id == taskId);
                if (taskEntry == null)
                {
                    return;
                }

                taskEntry.Hash = hash;
                // A non-positive hash on a package father is also copied into every child's Crc,
                // so the whole package is marked alike.
                if (hash <= 0 && taskEntry.Value.IsFather && !taskEntry.Value.Children.IsNullOrEmpty())
                {
                    foreach (var child in taskEntry.Value.Children)
                    {
                        child.Crc = hash;
                    }

                }

                // Only a positive hash leads to the entry being passed to the UpdateTask overload;
                // zero or negative values are only stored.
                if (hash > 0)
                {
                    UpdateTask(taskEntry);
                }

            }
        }
        /// <summary>
        /// Clears all notifications, then marks every cached task with hash -1 and passes each
        /// entry to UpdateTask.
        /// </summary>
        public void InvalidateAllTaskHash()
        {
            LoNotificationManager.Instance.RemoveNotifications();

            // This empty check runs before the lock is taken; an empty or null list skips the
            // loop, but notifications are still removed.
            if (this.TaskListHash != null && this.TaskListHash.Count > 0)
            {
                lock (this.TaskListHash)
                {
                    // The loop walks a copy, so it never enumerates TaskListHash itself while
                    // UpdateTask is called for each entry.
                    var dummy = new List<TBTaskStorageEntry>();
                    dummy.AddRange(this.TaskListHash);
                    foreach (var curTask in dummy)
                    {
                        var taskEntry = TaskListHash.FirstOrDefault(x => x.Id == curTask.Id);
                        if (taskEntry == null)
                        {
                            // If an id from the copy is no longer in TaskListHash, the whole
                            // method returns, and the entries after it keep their old hash.
                            return;
                        }

                        // -1 is non-positive, the same kind of marker UpdateTaskHash treats
                        // specially for package fathers.
                        taskEntry.Hash = -1;
                        UpdateTask(taskEntry);
                    }

                }
            }
        }

        /// <summary>
        /// Recomputes RestDuration for a package: the summed Duration of the children that have a
        /// TimeInfo and have not left the field. Simple tasks, tasks outside a package, and
        /// packages whose father or father TimeInfo is missing are left unchanged.
        /// </summary>
        public void UpdateRestDuration(MTask task) {
            if(task.IsSimpleTask) {
                return;
            }

            if(!task.IsChild && !task.IsFather) {
                return;
            }

            // Works from the father, whichever member of the package was passed in.
            var father = task.IsChild ? task.Father : task;
            if(father == null) {
                return;
            }

            var fatherTimeInfo = father.TimeInfo;
            if(fatherTimeInfo == null) {
                return;
            }
            // The children are taken from the task itself when it is the father, otherwise from
            // its father.
            var packageTasks = (task.IsFather ? task.Children : task.Father.Children).ToList();

            var notStarted = new List<MTaskTimeInfo>();
            int restDuration = 0;
            // Children without a TimeInfo add nothing to the sum and get no RestDuration. A null
            // Duration counts as 0.
            foreach(var t in packageTasks) {
                if(t.TimeInfo == null) {
                    continue;
                }

                // Children that have left the field are finished and drop out. Example: durations
                // 30, 45 and 20, where the 20 child has left: rest is 75.
                if(t.TimeInfo.LeaveField != null) {
                    continue;
                }
                notStarted.Add(t.TimeInfo);
                restDuration += t.Duration == null? 0 : t.Duration.Value;
            }
            // Every child still counted, and the father, get the same total, 75 in the example.
            foreach(var timeInFo in notStarted) {
                timeInFo.RestDuration = restDuration;
            }
            fatherTimeInfo.RestDuration = restDuration;
        }
        /// <summary>
        /// Records a trip change. To or Back starts a trip at the given time. Any other status ends
        /// the current trip. Activities that were running are stopped at the moment the trip
        /// started and started again when it ends.
        /// </summary>
        public void RecordTaskWorkTrip(MTask task, DateTime time, ResourceTripStatusEnum tripStatus, int? editedHomeTravelTime = null) {
            var timeinfo = task.TimeInfo;

            // Only To and Back count as starting a trip; every other status is treated as ending
            // one.
            bool trip = (tripStatus == ResourceTripStatusEnum.To || tripStatus == ResourceTripStatusEnum.Back) ? true : false;

            bool? isPreparationStarted = null, isWorkStarted = null, isPostWorkStarted = null;

            // When a trip ends, the activities running now become true flags. The rest stay null,
            // which RecordTaskWorkInternal reads as "no change".
            if(!trip) {
                if(timeinfo.PreparationStarted != null) {
                    isPreparationStarted = true;
                }
                if(timeinfo.WorkStarted != null) {
                    isWorkStarted = true;
                }
                if(timeinfo.PostWorkStarted != null) {
                    isPostWorkStarted = true;
                }

                if(timeinfo.TripStarted == null) {
                    // should never happen
                    Logger.error($"{this}.RecordTaskWorkTrip: TripStarted null!? Should never happen.. Handled npe!");
                    // The current time, converted to server time like every stored timestamp, is
                    // used here as a fallback.
                    timeinfo.TripStarted = ClientServerDateTimeAdjustment.LocalToServer(DateTime.Now);
                }

                //if we are doing trip, then we are leaving any activity we might be doing
                RecordTaskWorkInternal(task, timeinfo.TripStarted.Value.ServerToLocal(), null, !isPreparationStarted, null, !isWorkStarted, null, !isPostWorkStarted, false, editedHomeTravelTime: editedHomeTravelTime);
            }

            // For a trip end, the earlier call stopped running activities at the trip start:
            // negating a true flag gives false, and negating null stays null. This call restarts
            // them at the given time and stops the trip with trip false. Example: preparation
            // since 10:00, trip from 10:20 to 10:50 gives 20 preparation minutes, 30 trip minutes,
            // and preparation running again from 10:50. When a trip starts, all activity flags are
            // null, so only the trip is started.
            RecordTaskWorkInternal(task, time, null, isPreparationStarted, trip, isWorkStarted, null, isPostWorkStarted, false, editedHomeTravelTime: editedHomeTravelTime);

        }
        /// <summary>
        /// Applies one set of phase changes to a task's TimeInfo. For each flag, true starts the
        /// phase, false stops it, and null leaves it alone. When stopping, the elapsed minutes are
        /// added to the stored time and rounded with roundingType. Work is handed to
        /// ComputeTimeInfo before post work, trip, preparation and leaving the field are handled,
        /// in that order.
        /// </summary>
        public void RecordTaskWorkInternal(MTask task, DateTime localTime, bool? field, bool? preparation, bool? trip, bool? work, bool? remoteWork, bool? postWork, bool doingPackage, MTaskTimeInfo.TimeRoundingType roundingType = MTaskTimeInfo.TimeRoundingType.Nearest, int? editedHomeTravelTime = null)

        {
            // Every stored timestamp is in server time, so the local time is converted before any
            // comparison.
            DateTime time = ClientServerDateTimeAdjustment.LocalToServer(localTime);
            // postWork and remoteWork do not count here: a call that carries only those returns
            // without changing anything.
            if (!field.HasValue && !preparation.HasValue && !trip.HasValue && !work.HasValue)
            {
                return;
            }

            // Rest duration is refreshed before LeaveField may be set below, so this task is still
            // counted in it when its package times are scaled.
            this.UpdateRestDuration(task);

            if (task.TimeInfo == null)
            {
                task.TimeInfo = new MTaskTimeInfo();
            }

            // The first recorded event must be entering the field. Any other first call throws,
            // and entering twice throws as well.
            if (task.TimeInfo.EnterField == null)
            {
                if (field == true)
                {
                    if (task.TimeInfo.EnterField != null)
                    {
                        throw new IllegalStateException(Translate("RecordTaskWork_TaskAlreadyInField", "Task is already in the field. Task Id: {0}", task.Id));

                    }
                    task.TimeInfo.EnterField = time;
                    Logger.info("Set EnterField to " + time);
                    
                    // Calculate package PkgDuration
                    if (task.IsChild)
                    {
                        // PkgDuration is the summed Duration of all package children, with null
                        // counted as 0. It is stored when the task enters the field and used later
                        // when its times are scaled on leaving.
                        var pkgDuration = 0;
                        foreach (MTask childTask in task.Father.Children)
                        {
                            pkgDuration += childTask.Duration ?? 0;
                        }
                        task.TimeInfo.PkgDuration = pkgDuration;
                    }
                    else if (task.IsFather)
                    {
                        var pkgDuration = 0;
                        foreach (MTask childTask in task.Children)
                        {
                            pkgDuration += childTask.Duration ?? 0;
                        }
                        task.TimeInfo.PkgDuration = pkgDuration;
                    }
                }
                else
                {
                    // A task that has not entered the field cannot record any other phase.
                    throw new IllegalStateException(Translate("RecordTaskWork_TaskShouldBeInField", "Forgot to notify us that task is in field Task Id: {0}", task.Id));
                }
            }
            else if (field == true)
            {
                throw new IllegalStateException(Translate("RecordTaskWork_TaskAlreadyInField", "Task is already in the field. Task Id: {0}", task.Id));
            }

            // Once LeaveField is set, the task's times are final and every later call throws.
            if (task.TimeInfo.LeaveField != null)
            {
                throw new IllegalStateException(Translate("RecordTaskWork_TaskAlreadyLeftField", "Task has already left the field. No more updates allowed. Task Id: {0}", task.Id));
            }


            // The work flag is handled by ComputeTimeInfo before the other phases. remoteWork is
            // not passed there and is only stored at the end.
            this.ComputeTimeInfo(task, work, roundingType, task.TimeInfo, time);

            if (postWork.HasValue)
            {
                if (postWork.Value)
                {
                    //doing postwork
                    if (task.TimeInfo.PostWorkStarted != null)
                    {
                        throw new IllegalStateException(Translate("RecordTaskWork_PostWorkAlreadyStarted", "Can not start post work twice Task Id: {0}", task.Id));
                    }

                    // Post work may not start before the task entered the field.
                    if (task.TimeInfo.EnterField == null || time < task.TimeInfo.EnterField.Value)
                    {
                        Logger.error("enterfield: {0} / time:{1}", task.TimeInfo.EnterField, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.")+ " " + Translate("RecordTaskWork_PostworkBeforeEnterField", "start post work is before enter field"));
                    }

                    task.TimeInfo.PostWorkStarted = time;
                    Logger.info("Set PostWorkStarted to " + time);
                }
                else
                {
                    //stop post work
                    if (task.TimeInfo.PostWorkStarted == null)
                    {
                        throw new IllegalStateException(Translate("RecordTaskWork_PostWorkBeforeStartWork", "Can not stop post work that was not started Task Id: {0}", task.Id));
                    }
                    // Elapsed minutes since post work started. A negative value means the device
                    // clock went back, so the call throws.
                    double postWorkDuration = (time - task.TimeInfo.PostWorkStarted.Value).TotalMinutes;

                    if (postWorkDuration < 0)
                    {
                        Logger.error("postWorkStarted: {0} / time:{1}", task.TimeInfo.PostWorkStarted, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_NegativePostWork", "negative post work duration. Task id: {0}", task.Id));
                    }

                    // with rounding adding it up now so that rounding for one time doesn't affect to previous posntworktimes
                    double postWorkUpdatedTime = postWorkDuration + task.TimeInfo.PostWorkTime;

                    if (postWorkUpdatedTime < 0)
                    {
                        Logger.error("Postwork time: {0} / work:{1}", task.TimeInfo.PostWorkTime, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_IllegalPostWorkTime", "illegal post work time Task Id: {0}: {1} = {2} - {3} < 0", task.Id, postWorkUpdatedTime, postWorkDuration, task.TimeInfo.PostWorkTime));
                    }

                    // The new span is added to the earlier post-work minutes before rounding, and
                    // the running start is then cleared.
                    task.TimeInfo.PostWorkTime = task.TimeInfo.Round(postWorkUpdatedTime, roundingType);
                    Logger.info("Set PostWorkTime to " + task.TimeInfo.PostWorkTime);
                    task.TimeInfo.PostWorkStarted = null;
                }


            }

            #region doing trip

            // Trip start and stop. EnterField is always set by this point, because the checks
            // above throw otherwise.
            if (trip.HasValue)
            {
                if (trip.Value)
                {
                    if (task.TimeInfo.TripStarted != null)
                    {
                        throw new IllegalStateException(Translate("RecordTaskWork_StartTripAlreadyStarted", "Can not start trip twice Task Id: {0}", task.Id));
                    }

                    // A trip may start neither before entering the field nor before the first
                    // preparation start.
                    if (time < task.TimeInfo.EnterField.Value)
                    {
                        Logger.error("enterfield: {0} / time:{1}", task.TimeInfo.EnterField, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_StartTripBeforeEnterField", "start trip is before enter field"));
                    }

                    if (task.TimeInfo.FirstPreparationStart.HasValue && (time < task.TimeInfo.FirstPreparationStart.Value))
                    {
                        Logger.error("first preparationstart: {0} / time:{1}", task.TimeInfo.FirstPreparationStart, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_StartTripBeforePreparationStart", "start trip is before preparation start"));
                    }

                    task.TimeInfo.TripStarted = time;
                    Logger.info("Set TripStarted to " + time);

                    if (task.TimeInfo.FirstTripStart == null)
                    {
                        task.TimeInfo.FirstTripStart = time;
                        Logger.info("Set FirstTripStarted to " + time);
                    }

                    // Whether this is a home trip comes from the resource model's current trip
                    // status, not from the status passed to RecordTaskWorkTrip.
                    task.TimeInfo.HomeTrip = (MLApplication.MLInstance.ResourceModel.TripStatus == (int)ResourceTripStatusEnum.Back);

                }
                else
                {
                    if (task.TimeInfo.TripStarted == null)
                    {
                        throw new IllegalStateException(Translate("RecordTaskWork_NoStopTripWithoutStartTrip","Can not stop trip that was not started Task Id: {0}", task.Id));
                    }

                    // Trip minutes must be non-negative and must fit in an int before they are
                    // added to the stored travel time.
                    double tripDuration = (time - task.TimeInfo.TripStarted.Value).TotalMinutes;

                    if (tripDuration < 0)
                    {
                        Logger.error("trip started: {0} / time:{1}", task.TimeInfo.TripStarted, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_StopTripBeforeStartTrip", "negative trip duration. MOT time incorrect? Task Id: {0}", task.Id));
                    }

                    if (tripDuration > int.MaxValue)
                    {
                        Logger.error("trip started: {0} / time:{1}", task.TimeInfo.TripStarted, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.")+ " " + Translate("RecordTaskWork_TripDurationOverflow","int overflow Task Id: {0}", task.Id));
                    }

                    // Rounding is applied to the new total, and every trip adds to TravelTime.
                    // Home trips also add their own span, rounded on its own, to HomeTravelTime.
                    task.TimeInfo.TravelTime = task.TimeInfo.Round(task.TimeInfo.TravelTime + tripDuration, roundingType);
                    Logger.info("Set TravelTime to " + task.TimeInfo.TravelTime);

                    if (task.TimeInfo.HomeTrip)
                    {
                        task.TimeInfo.HomeTravelTime += task.TimeInfo.Round(tripDuration, roundingType);

                        // An edited home travel time given by the caller is stored next to the
                        // measured value. It does not replace it.
                        if (editedHomeTravelTime != null) {
                            task.TimeInfo.EditedHomeTravelTime = editedHomeTravelTime.Value;
                        }

                        task.TimeInfo.HomeTrip = false;
                    }

                    task.TimeInfo.TripStarted = null;
                }
            }

            #endregion
            #region doing preparation

            // Preparation start and stop follow the same pattern as post work.
            if (preparation.HasValue)
            {
                if (preparation.Value)
                {
                    //started preparation
                    if (task.TimeInfo.PreparationStarted != null)
                    {
                        throw new IllegalStateException("Can not start preparation twice Task Id: " + task.Id);
                    }

                    // A preparation start before EnterField is rejected as a clock problem.
                    if (task.TimeInfo.EnterField != null && (time < task.TimeInfo.EnterField.Value))
                    {
                        Logger.error("enterfield: {0} / time:{1}", task.TimeInfo.EnterField, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.")+ " " + Translate("RecordTaskWork_StartPreparationBeforeEnterField", "start preparation is before enter field"));
                    }

                    task.TimeInfo.PreparationStarted = time;
                    Logger.info("Set PreparationStarted to " + time);

                    // The first preparation must come before the first trip and the first work
                    // start. Later restarts are not checked against them.
                    if (task.TimeInfo.FirstPreparationStart == null)
                    {
                        if (task.TimeInfo.FirstTripStart != null)
                        {
                            throw new IllegalStateException(Translate("RecordTaskWork_FirstPreparationAfterTripStart","start preparation when trip was already started"));
                        }
                        if (task.TimeInfo.FirstWorkStart != null)
                        {
                            throw new IllegalStateException(Translate("RecordTaskWork_StartPreparationAfterStartWork","start preparation when work was already started"));
                        }

                        task.TimeInfo.FirstPreparationStart = time;
                        Logger.info("Set FirstPreparationStarted to " + time);
                    }
                }
                else
                {
                    //stopped preparation
                    if (task.TimeInfo.PreparationStarted == null)
                    {
                        throw new IllegalStateException(Translate("RecordTaskWork_StopPreparationWithoutStarting", "Can not stop preparation that was not started Task Id: {0}", task.Id));
                    }

                    // Stop: elapsed minutes are checked for a negative value, added to the stored
                    // PreparationTime, then checked against int.MaxValue before rounding.
                    double preparationDuration = (time - task.TimeInfo.PreparationStarted.Value).TotalMinutes;

                    if (preparationDuration < 0)
                    {
                        Logger.error("preparation started: {0} / time:{1}", task.TimeInfo.PreparationStarted, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_NegativePreparationDuration", "negative preparation duration. MOT time incorrect? Task Id: {0}", task.Id));
                    }

                    preparationDuration += task.TimeInfo.PreparationTime;

                    if (preparationDuration > int.MaxValue)
                    {
                        Logger.error("preparation time: {0} / time:{1}", task.TimeInfo.PreparationStarted, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.")+ " " + Translate("RecordTaskWork_PreparationOverflow","int overflow Task Id: {0}", task.Id));
                    }

                    task.TimeInfo.PreparationTime = task.TimeInfo.Round(preparationDuration, roundingType);
                    Logger.info("Set PreparationTime to " + task.TimeInfo.PreparationTime);

                    task.TimeInfo.PreparationStarted = null;
                }
            }

            #endregion

            #region doing field

            // Only leaving the field (false) is handled here. Entering was handled at the top of
            // the method.
            if (field.HasValue)
            {
                if (!field.Value)
                {
                    // LeaveField may not come before the field entry or before the first work,
                    // preparation or trip start.
                    if (time < task.TimeInfo.EnterField.Value)
                    {
                        Logger.error("enterfield: {0} / time:{1}", task.TimeInfo.EnterField, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_LeaveFieldBeforeEnterField", "leave field is before enter field"));
                    }
                    if (task.TimeInfo.FirstWorkStart != null && (time < task.TimeInfo.FirstWorkStart.Value))
                    {
                        Logger.error("first workstart: {0} / time:{1}", task.TimeInfo.FirstWorkStart, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_LeaveFieldBeforeWorkStart","leave field is before work start"));
                    }
                    if (task.TimeInfo.FirstPreparationStart != null && (time < task.TimeInfo.FirstPreparationStart.Value))
                    {
                        Logger.error("first preparationStart: {0} / time:{1}", task.TimeInfo.FirstPreparationStart, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_LeaveFieldBeforePreparationStart","leave field is before preparation start"));
                    }

                    if (task.TimeInfo.FirstTripStart != null && (time < task.TimeInfo.FirstTripStart.Value))
                    {
                        Logger.error("first TripStart: {0} / time:{1}", task.TimeInfo.FirstTripStart, time);
                        throw new IllegalStateException(Translate("RecordTaskWork_FixMotTime", "Inconsistent time stamp, check the clock on your device.") + " " + Translate("RecordTaskWork_LeaveFieldBeforeTripStart","leave field is before trip start"));
                    }

                    //leaving field
                    task.TimeInfo.LeaveField = time;
                    Logger.info("Set LeaveField to " + time);
                    
                    // When a package child leaves and doingPackage is false, every sibling that is
                    // in the field, has not left, and has work running gets its work times reset
                    // to 0 and its work start moved to this moment. Siblings whose work is not
                    // running are left alone.
                    if(task.IsChild) {
                        // for a child, we set all other WorkStarted to now
                        foreach(MTask childTask in task.Father.Children) {
                            if(!childTask.Equals(task)) {
                                var childTimeInfo = childTask.TimeInfo;
                                if(!doingPackage) {
                                    if(childTimeInfo != null && childTimeInfo.EnterField != null) {
                                        if(childTimeInfo.LeaveField == null) {
                                            // record start of work time, so that this job doesn't "accrue" work time until re-arriving
                                            if(childTimeInfo.WorkStarted != null) {
                                                // it was already started, start it now
                                                childTimeInfo.WorkTime = 0;
                                                childTimeInfo.OnsiteWorkTime = 0;
                                                childTimeInfo.RemoteWorkTime = 0;
                                                childTimeInfo.WorkStarted = time;
                                                childTimeInfo.FirstWorkStart = time;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Scaling factor for this child's share. It is Duration divided by
                        // PkgDuration when both are present, Duration itself when PkgDuration is
                        // missing, and 0 when Duration is missing. Example: Duration 30 and
                        // PkgDuration 90 give 1/3.
                        var pkgDuration = task.Duration.HasValue ? (
                                task.TimeInfo.PkgDuration.HasValue ? (task.Duration.Value / (double)task.TimeInfo.PkgDuration.Value) : task.Duration.Value)
                            : 0;

                        // Adjust times based on child (task) duration vs package duration
                        task.TimeInfo.TravelTime = (int)Math.Round(pkgDuration * task.TimeInfo.TravelTime);
                        // Travel and preparation minutes are scaled by that factor and rounded to
                        // whole minutes: travel 45 becomes 15 and preparation 12 becomes 4.
                        task.TimeInfo.PreparationTime = (int)Math.Round(pkgDuration * task.TimeInfo.PreparationTime);
                        
                        // With doingPackage, work times are scaled by Duration divided by
                        // RestDuration, as computed by UpdateRestDuration at the start of this
                        // call. Example: 20/50 = 0.4 turns WorkTime 100 into 40.
                        if(doingPackage) {
                            var restPkgDuration = task.Duration.Value / (double)task.TimeInfo.RestDuration.Value;
                            task.TimeInfo.WorkTime = (int)Math.Round(restPkgDuration * task.TimeInfo.WorkTime);
                            task.TimeInfo.OnsiteWorkTime = (int)Math.Round(restPkgDuration * task.TimeInfo.OnsiteWorkTime);
                            task.TimeInfo.RemoteWorkTime = (int)Math.Round(restPkgDuration * task.TimeInfo.RemoteWorkTime);
                        }
                    }
                }
            }

            #endregion
            // The remote-work flag is stored as given, after all timing changes, and only when it
            // has a value.
            if (remoteWork.HasValue)
            {
                task.TimeInfo.RemoteWork = remoteWork.Value;
            }
        }
    }

}
