/*
 * Merges task data fetched from the server into the local task list and keeps package (father and
 * child) tasks consistent. SyncBackInternal gathers the active-task result and three other-task
 * queries, reconciles them, applies each entry to TaskListHash under a lock, writes the changed
 * entries in one database transaction and then raises notifications. The
 * LastChangeTaskStatusActionStart and LastChangeTaskStatusActionEnd markers are checked before,
 * during and after the merge, so that a local status change is not overwritten by older server
 * data. The package methods remove a child from its father, pick a father status from the
 * TBTASKSTATUSPROPAGATION rules and drive the father there through the task state machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Synchronization;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage.OM;
using MOT.Storage;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using MOT.DB;
using EvviRel.AppBase.Log;
using MOT.ViewModel;
using EvviRel.AppBase.Notifications;
using System.Net.NetworkInformation;
using MOT.Bl.TaskFSM;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using Log = EvviRel.AppBase.Log;

namespace MOT.Model
{
    public partial class TasksModel : ISynchronizationHandler, IQuerySyncHandler
    {
        #region SynchronizationHandler
        /// <summary>
        /// sync the tasks that are not the ActiveTask
        /// </summary>
        /// <param name="syncType">Sync mode</param>
        /// <param name="list">the task client hash</param>
        /// <returns>List sync object to save to local storage</returns>
        private List<MSyncObject>? SyncOtherTasks(TaskSyncType? syncType, List<MTaskSyncRequestObject>? list)
        {
            // syncType is treated as a flag set: a non-null value without the OtherTasks bit skips
            // the query, while null means every kind of sync.
            if (syncType != null && ((TaskSyncType)syncType & TaskSyncType.OtherTasks) != TaskSyncType.OtherTasks)
                return null;

            // determiene tasks that jumped from partial sync mode to full sync mode
            var completeTaskSyncType = TaskSync.CalculateTaskListSyncType(TaskSync.SyncMode.partialMode);
            // These are the tasks whose sync type moved from the partial set to the full set. The
            // partial query leaves them out (it sends the hashes of the others, so that an unchanged
            // task is not sent again), and the jumped query fetches their full data.
            var jumpedTaskIds = TaskSync.JumpedFromPartialToFullTaskIds(list, completeTaskSyncType);

            // The three queries return disjoint sets: the partial query excludes the jumped ids,
            // the jumped query asks only for them, and the full query uses the separate full-mode
            // sync set.
            var partialList = SyncOtherPartial(list, jumpedTaskIds, completeTaskSyncType);
            var jumpedList = SyncOtherJumped(list, jumpedTaskIds, completeTaskSyncType);
            var fullList = SyncOtherFull(list, TaskSync.CalculateTaskListSyncType(TaskSync.SyncMode.fullMode));

            // The results are concatenated in partial, jumped, full order into one list, which the
            // caller then filters and appends to the active-task result.
            return partialList!.Concat(jumpedList!).Concat(fullList!).ToList();
        }

        /// <summary>
        /// Full-mode query with the task-id policy off, so it is limited only by the full-mode sync
        /// set and the client hashes in list.
        /// </summary>
        private IEnumerable<MSyncObject>? SyncOtherFull(List<MTaskSyncRequestObject>? list, Set<int> syncSet)
        {
            var qryParams = new SyncSetQryParams(syncSet,
                                                 taskIdsPolicyEnabled: false,
                                                 taskIDs: null);

            var payload = TaskSync.SyncOther(TaskSync.SyncMode.fullMode, qryParams, list);
            return payload?.SyncList.OrEmptyIfNull();
        }

        /// <summary>
        /// Fetches full data, but only for the jumped ids and within the partial-mode sync set
        /// passed in by the caller.
        /// </summary>
        private IEnumerable<MSyncObject>? SyncOtherJumped(List<MTaskSyncRequestObject>? list, List<int> jumpedTaskIds, Set<int> syncSet)
        {
            // With no jumped tasks, no server query is made and an empty sequence is returned.
            if (jumpedTaskIds.IsNullOrEmpty()) return Array.Empty<MSyncObject>();

            var qryParams = new SyncSetQryParams(syncSet,
                                                 taskIdsPolicyEnabled: true,
                                                 taskIDs: jumpedTaskIds.ToArray());

            var payload = TaskSync.SyncOther(TaskSync.SyncMode.fullMode, qryParams, list);
            return payload?.SyncList.OrEmptyIfNull();
        }

        /// <summary>
        /// Partial-mode query whose id list works as an exclusion list, so a jumped task is not
        /// returned both here and by the jumped query.
        /// </summary>
        private IEnumerable<MSyncObject>? SyncOtherPartial(List<MTaskSyncRequestObject>? list, List<int> jumpedTaskIds, Set<int> syncSet)
        {
            var qryParams = new SyncSetQryParams(syncSet,
                                                 taskIdsPolicyEnabled: true,
                                                 excludeMode: true,
                                                 taskIDs: jumpedTaskIds.ToArray());

            var payload = TaskSync.SyncOther(TaskSync.SyncMode.partialMode, qryParams, list);
            return payload?.SyncList.OrEmptyIfNull();
        }

        /// <summary>
        /// Returns null when the sync was abandoned because of a local status change, an empty
        /// array when the server returned nothing to apply, and otherwise the ids of every entry
        /// that was processed.
        /// </summary>
        protected virtual int[]? SyncBackInternal(TaskSyncType? syncType)
        {
            // Timestamp taken before any server call; a status change that ends after this moment
            // means the fetched data may be older than the local state.
            var preSyncStart = DateTime.Now;

            // A status change still in progress aborts the sync before any query is sent.
            if (LastChangeTaskStatusActionStart != null)
                return null;

            // The same client hash list is sent with the active-task and the other-task queries.
            var hashTasks = GetHashForQrySync();
            var activeTask = SyncActiveTask(syncType, hashTasks);
            var otherSyncList = SyncOtherTasks(syncType, hashTasks);

            // Collects the ids of the live top-level tasks in the active result together with the
            // ids of their children. Example: package 10 with children 11 and 12 gives {10, 11,
            // 12}.
            var notDeletedInSyncResult = (from x in activeTask.OrEmptyIfNull()
                                          where !x.Deleted
                                          let t = x.Value as MTask
                                          where t != null && !t.IsChild
                                          select new[] { t.Id}.Union(t.Children?.Select(child => child.Id) ?? Enumerable.Empty<int>())).SelectMany(ids => ids).ToHashSet();

            //remove tasks that are in the task sync result from the other task because they may be outdated
            if (otherSyncList != null)
            {
                // Deletions coming from the other-task queries are dropped as well, so only the
                // active-task result can delete a task here.
                otherSyncList.RemoveAll(x => x.Deleted || notDeletedInSyncResult.Contains(x.Id));
                // Drops the live child entries of the active packages gathered above: their
                // package's entry carries them. Deletions stay in the list.
                activeTask.RemoveAll(x => !x.Deleted && notDeletedInSyncResult.Contains(x.Id) && (x.Value as MTask)?.IsChild == true);
                activeTask.AddRange(otherSyncList);
            }
            
            // Reached also when both queries returned nothing; no lock is taken and nothing is
            // written.
            if (activeTask == null || activeTask.IsNullOrEmpty())
                return Array.Empty<int>();

            // Second guard after the network calls: an action ending after preSyncStart ran while
            // the data was being fetched, so the result is discarded.
            if (LastChangeTaskStatusActionStart != null ||
                LastChangeTaskStatusActionEnd != null && LastChangeTaskStatusActionEnd.Value.After(preSyncStart))
            {
                return null;
            }

            // The lock covers the in-memory merge, the database writes and the notifications, so
            // TaskListHash is not changed by another locked caller in the meantime.
            lock (TaskListHash)
            {
                // Shallow copy of the entry list, used to put TaskListHash back on rollback; the
                // entries themselves are shared, so changes made to them are not undone.
                List<TBTaskStorageEntry>? backup = new(TaskListHash);
                var oldActiveTask = ActiveTask;

                List<int> idInSyncResult = new();
                // Keyed by the top-level entry id; Item1 is the state before the first change in
                // this run (null for a new task) and Item2 the latest state. Example: a package
                // changed by its own entry and then by a child entry keeps the first before-state
                // and ends with the last entry.
                Dictionary<int, Tuple<TBTaskStorageEntry?, TBTaskStorageEntry>> occurred = new();
                try
                {
                    // Property-change notifications are held back for the merge and resumed in the
                    // finally block even if a step throws.
                    BindNotificationManager.Instance.SuspendPropertyNotificationsForThread();
                    foreach (var newso in activeTask)
                    {
                        // new so/task
                        var tbt = newso as MTaskListSyncObject;

                        // A deletion removes the task, its form data and its stored materials, and
                        // is not added to occurred, so it is not written by UpdateTask or reported
                        // through OnTaskSynchronized.
                        if (newso.Deleted)
                        {
                            // Remove task
                            RemoveTaskById(newso.Id);
                            MLApplication.MLInstance.FormManager.RemoveAllFormData(newso.Id);
                            // remove task materials
                            TaskMaterialsStorage.Instance.DeleteTaskMaterials(newso.Id);
                        }
                        else
                        {
                            // For a top-level task the entry is found by its own id; for a child
                            // it is replaced below by the entry of the package that lists that
                            // child.
                            var tbts = TaskListHash.FirstOrDefault(x => x.Id == newso.Id);

                            var mTask = (MTask)newso.Value!;
                            if (mTask.IsChild)
                                tbts = TaskListHash.FirstOrDefault(x => x.Value.Children?.Any(child => child.Id.Equals(mTask.Id)) == true);

                            if (tbts != null)
                            {
                                // Copy of the entry before it is changed, kept as the before-state
                                // in occurred and used to read the old children list.
                                TBTaskStorageEntry tbtsOld = new(tbts);

                                // Local values are copied onto the incoming task before it
                                // replaces the stored one, so they survive the server update.
                                CopyLocalSoPositionsStatus(mTask, tbts.Value);
                                CopyLocalInfoToNewTask(mTask, tbts.Value!);

                                if (mTask.IsChild)
                                {
                                    // The child is swapped inside the package's children: the old
                                    // instance is detached from its father, removed and the new
                                    // one added; the package entry's hash and value stay as they
                                    // were.
                                    if (tbts.Value is { } value)
                                    {
                                        value.Children ??= new ObservableRangeCollection<MTask>();
                                        foreach (var child in value.Children.Where(child => child.Id == mTask.Id))
                                        {
                                            child.Father = null;
                                        }

                                        value.Children.RemoveAll(child => child.Id == mTask.Id);
                                        value.Children.Add(mTask);

                                    }
                                }
                                else
                                {
                                    tbts.Hash = newso.Hash;

                                    // The stored task object is replaced by the incoming one, so
                                    // the previous instance is only reachable through tbtsOld.
                                    tbts.Value = mTask;

                                    // Children held locally but missing from the server's package
                                    // are appended to the new children list, so they are not lost
                                    // by this merge.
                                    if (mTask.IsFather)
                                    {
                                        mTask.Children ??= new ObservableRangeCollection<MTask>();

                                        var newChildrenIds = mTask.Children.Select(child => child.Id).ToHashSet();

                                        var oldChildren = tbtsOld.Value!.Children ?? new ObservableRangeCollection<MTask>();
                                        var fakeChildren = oldChildren.Where(child => !newChildrenIds.Contains(child.Id));

                                        mTask.Children.AddRange(fakeChildren);
                                    }
                                }

                                // For a child, tbts is the package entry and its id differs from
                                // the sync object's id, so only a top-level entry takes the new
                                // list sync type; a zero or negative type leaves the old type.
                                if (tbts.Id == tbt!.Id && tbt.TaskListSyncType > 0)
                                {
                                    // update first and parent only
                                    tbts.Type = tbt.TaskListSyncType;
                                }

                                // A package already changed earlier in this run keeps its first
                                // before-state and only its latest state is replaced.
                                if (occurred.ContainsKey(tbts.Id))
                                {
                                    var first = occurred[tbts.Id].Item1;
                                    occurred[tbts.Id] = new Tuple<TBTaskStorageEntry?, TBTaskStorageEntry>(first, tbts);
                                }
                                else
                                {
                                    occurred.Add(tbts.Id, new Tuple<TBTaskStorageEntry?, TBTaskStorageEntry>(tbtsOld, tbts));
                                }
                            }
                            else
                            {
                                // A child whose package is not in the local list cannot be placed,
                                // so it is logged and skipped.
                                if (mTask.IsChild)
                                {
                                    Log.Logger.error("Unexpected new child task " + mTask.Id);
                                    continue;
                                }

                                var tisn = new TBTaskStorageEntry
                                {
                                    Value = mTask,
                                    Id = mTask.Id,
                                    Hash = newso.Hash,
                                    Type = tbt!.TaskListSyncType
                                };

                                // A new entry has no before-state, so any earlier record for the
                                // same id is overwritten with a null first state.
                                if (occurred.ContainsKey(tisn.Id))
                                {
                                    occurred[tisn.Id] = new Tuple<TBTaskStorageEntry?, TBTaskStorageEntry>(null, tisn);
                                }
                                else
                                {
                                    occurred.Add(tisn.Id, new Tuple<TBTaskStorageEntry?, TBTaskStorageEntry>(null, tisn));
                                }

                                // avoid double parent
                                TaskListHash.RemoveAll(x => x.Id == tisn.Id);
                                TaskListHash.Add(tisn);

                                // check if child
                                var father = TaskListHash.FirstOrDefault(x => x.Value.Children?.Any(x => x.Id == mTask.Id) == true);
                                // A task that arrives as a top-level task but is still listed as a
                                // child of a local package is taken out of that package, and the
                                // package is recorded as changed.
                                if (father != null)
                                {
                                    father.Value.Children.RemoveAll(x => x.Id == mTask.Id);
                                    // changed refresh; a package already changed in this sync
                                    // keeps its first before-state
                                    occurred[father.Id] = new Tuple<TBTaskStorageEntry?, TBTaskStorageEntry>(occurred.TryGetValue(father.Id, out var fatherFirst) ? fatherFirst.Item1 : father, father);
                                }
                            }

                            idInSyncResult.Add(newso.Id);
                        }
                    }
                }
                finally
                {
                    BindNotificationManager.Instance.ResumePropertyNotificationsForThread();
                }


                {                    
                    // Each recorded entry is written in one transaction, opened here only when the
                    // caller is not already inside one.
                    var db = MLApplication.MLInstance.DB;

                    //Transaction logica 
                    var inTransaction = db.InTransaction();
                    try
                    {
                        if (!inTransaction)
                        {
                            db.StartTransaction();
                        }

                        // Before each write the children are sorted with the sync comparer and
                        // their Father references are set to the stored task, which also
                        // reattaches children that were detached above.
                        foreach (var item in occurred.ToList())
                        {
                            var(_, tisn) = item.Value;
                            var task = tisn.Value;

                            if (!task.Children.IsNullOrEmpty())
                            {
                                task.Children.Sort(TaskSync.CreateTaskChildrenComparer());
                                foreach (var child in task.Children!)
                                {
                                    child.Father = task;
                                }
                            }
                            
                            // UpdateTask is called once per entry in occurred, with its final
                            // state.
                            UpdateTask(tisn);
                        }

                        // Final check, made after the updates are written but before the commit. A
                        // status change that landed while the merge was running rolls back a
                        // transaction this method opened itself, and the task list snapshot is
                        // put back, as on a failure below.
                        if (LastChangeTaskStatusActionStart != null || LastChangeTaskStatusActionEnd != null && LastChangeTaskStatusActionEnd.Value.After(preSyncStart))
                        {
                            if (!inTransaction)
                            {
                                db.RollbackTransaction();
                                TaskListHash = backup;
                            }
                            return null;
                        }

                        // With an outer transaction, commit and rollback are left to its owner.
                        if (!inTransaction)
                        {
                            db.CommitTransaction();
                        }

                        // Clearing the backup marks the merge as kept; nothing reads it after this
                        // point.
                        backup = null;
                    }
                    catch (Exception e)
                    {
                        // Any failure while writing undoes this method's own transaction and
                        // restores the entry list; the error is rethrown wrapped in
                        // SynchronizedStorageException.
                        if (!inTransaction)
                        {
                            db.RollbackTransaction();
                        }

                        TaskListHash = backup;
                        throw new SynchronizedStorageException(e.Message, e);
                    }

                    var newActiveTask = ActiveTask;
                    // A notification is raised when there was no active task and the new one has a
                    // status below Accepted, or when the active task id changed; a change of
                    // content on the same active task raises none.
                    if ((oldActiveTask == null && newActiveTask != null && newActiveTask.Status < TaskStatusExtensions.ToInt(TaskStatus.Accepted)) ||
                        (oldActiveTask != null && newActiveTask != null && oldActiveTask.Id != newActiveTask.Id))
                    {
                        Log.Logger.info("New Task Notification (SyncBackInternal) -->" +
                                        "  oldTask (" + (oldActiveTask == null ? "null" : oldActiveTask.Id.ToString()) + ")" +
                                        " newTask (" + newActiveTask?.Id +
                                        " status " + newActiveTask.TaskStatusStr + " (" + newActiveTask.Status + ")");
                        MApplication.Instance.Platform.AddNotification(new Notification("NEW_TASK_NOTIFICATION_HND", newActiveTask.Id)
                        {
                            Title = MApplication.Translate("NewTaskNotification", "New task for you"),
                            Content = MApplication.Translate("NewTaskNotificationContent", "A new or updated task has arrived"),
                            IconResourceKey = "NEW_TASK_NOTIFICATION"
                        });
                        CheckForCustomTaskAlarm(newActiveTask);
                    }

                    // Observers get each changed entry once, with its before-state (null for a new
                    // task) and its final state, after the commit.
                    foreach (var item in occurred.ToList())
                    {
                        var(tisnFirst, tisnLast) = item.Value;
                        OnTaskSynchronized(tisnFirst, tisnLast);
                    }
                }

                // The ids come from the merged list, so deletions and skipped child entries are
                // included.
                return activeTask.Select(x => x.Id).ToArray();
            }
        }
        #endregion

        /// <summary>
        ///     It is called from the application when the user removes a task from an static package or a dynamic package.
        ///     The method updates the local storage to reflect the new situation.
        ///     Preconditions:
        ///     The event is a user event.
        ///     The event produced a transition from type STATIC_PACKAGE to type SIMPLE due to the transition rule.
        /// </summary>
        /// <param name="context">The state machine including event and actions calculated for the user event on the task</param>
        /// <param name="actionTypePropagation"></param>
        /// <param name="propagateStatus"></param>
        /// <exception cref="TaskModelException"></exception>
        public void RemoveTaskFromPackage(TaskFsmContext context, int actionTypePropagation, bool propagateStatus)
        {
            // The child must be a package member with a Father reference, otherwise
            // TaskModelException is thrown before anything is changed.
            Log.Logger.info("Remove task from static or dynamic package");
            MTask task = context.Task;
            if (task.IsChild == false)
            {
                throw new TaskModelException("Task " + task.Id + " is not a child");
            }

            if (task.Father == null)
            {
                throw new TaskModelException("Father is null!. Task " + task.Id + " is not a child");
            }

            // Propagation runs before the child is removed, so the rule lookup still includes the
            // leaving child's status.
            if (propagateStatus)
                PropagateStatusToFather(context, task.Father, actionTypePropagation);

            MTask father = task.Father;

            // Remove task from father
            father.Children.RemoveAll(x => x.Id == task.Id);

            Log.Logger.info("Task#" + task.Id + " removed from package");

            // A package left without children is removed entirely; otherwise the father is saved
            // with its reduced children list.
            if (!father.Children.Any())
            {
                RemoveTaskById(father.Id);
            }
            else
            {
                UpdateTask(father);
            }
        }

        /// <summary>
        /// Takes the first TBTASKSTATUSPROPAGATION row, by sequence, whose child status matches any
        /// current child's status, and moves the father to that row's father status through the
        /// state machine.
        /// </summary>
        private MTask? PropagateStatusToFather(TaskFsmContext context, MTask taskFather, int actionType)
        {
            var db = MLApplication.MLInstance.DB;

            // The statuses are read from the father's current children, which at this point still
            // include the child being removed.
            var childStatus = taskFather.Children.Select(x => x.Status);

            var sql = ($@"select distinct * 
                                      from TBTASKSTATUSPROPAGATION 
                                      where   
                                      actiontype={actionType} and
                                      childstatus in ({string.Join(",", childStatus)}) 
                                      order by sequence ");

            var taskStatusPropagations = db.ExecuteQuery<TBTaskStatusPropagation>(sql);

            // When no rule matches, the father is left unchanged and only an error is logged.
            if (!taskStatusPropagations.Any())
            {
                Log.Logger.error("TaskStatusPropagation not found for Task#" + taskFather.Id +
                                 ", actionType=" + actionType);
                return taskFather;
            }

            // Only the first row by sequence decides the target; later rows are ignored.
            int nextStatusFather = taskStatusPropagations[0].FatherStatus;

            bool fatherAborted = false;
            // Each pass looks up the transition from the father's current status to the target and
            // dispatches its event; the loop ends when the father reaches the target or the event
            // reports Aborted.
            while (!fatherAborted && taskFather.Status != nextStatusFather)
            {
                // A missing transition for the current status, target and action type throws
                // TaskModelException, which stops any remaining steps.
                sql = $"select * from TBTaskFatherTrans where fromstatus={taskFather.Status} and tostatus={nextStatusFather} and actiontype={actionType}";
                var tbtft = db.ExecuteQuerySingle<TBTaskFatherTrans>(sql);
                if (tbtft == null)
                {
                    throw new TaskModelException(" TBTaskFatherTrans not found. fromStatus=" +
                                                 taskFather.Status + ",toStatus=" + nextStatusFather +
                                                 ",actionType=" + actionType);
                }

                // The event type is created by name from TaskEventClass and marked as
                // user-confirmed before it is dispatched on the father with the child's context.
                TaskFsmEvent? userEvent = (TaskFsmEvent?)Activator.CreateInstance(Type.GetType(tbtft.TaskEventClass)!);
                userEvent!.UserConfirmed = true;

                ForwardingInfo.Forward(context, true);

                TaskFSM.DispatchEvent(userEvent, taskFather, context);

                // An aborted event ends the loop even if the father has not reached the target
                // status.
                fatherAborted = userEvent.Aborted;
            }

            return taskFather;
        }

        /// <summary>
        /// Tells whether moving this child to nextStatus agrees with the father's rule: the sibling
        /// statuses plus nextStatus are matched and the first rule by sequence must give nextStatus
        /// as father status. Example: siblings 3 and 5 with nextStatus 5 match rows with child
        /// status 3 or 5.
        /// </summary>
        public static bool IsStatusPropagableToFather(int nextStatus, MTask father, MTask child, int actionType)
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            // The child itself is left out, so its future status comes only from nextStatus.
            var childStatus = father.Children.Where(x => x.Id != child.Id).Select(x => x.Status);

            var sql = $@"select * 
                                      from TBTASKSTATUSPROPAGATION 
                                      where actiontype={actionType} and
                                      (childstatus in ({string.Join(",", childStatus)}) or childstatus={nextStatus})
                                      order by sequence ";
            var taskStatusPropagations = db.ExecuteQuery<TBTaskStatusPropagation>(sql);
            // Without a matching rule the change is allowed.
            if (!taskStatusPropagations.Any())
            {
                Log.Logger.info("no rule");
                return true;
            }

            TBTaskStatusPropagation taskStatusPropagation = taskStatusPropagations[0];

            // The rule's child status is only logged; the decision uses its father status alone.
            bool propagable = taskStatusPropagation.FatherStatus == nextStatus;

            Log.Logger.info("TaskStatusPropagation#" +
                            taskStatusPropagation.FatherStatus + "->" + taskStatusPropagation.ChildStatus + ": " + propagable);
            return propagable;
        }

        /// <summary>
        /// Overload that uses every child's current status plus nextStatus and also accepts a rule
        /// that leaves the father at status, the current status.
        /// </summary>
        public static bool IsStatusPropagableToFather(int status, int nextStatus, MTask father, int actionType)
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            var childStatus = father.Children.Select(x => x.Status);

            // A father without children allows the change without a database query.
            if (!father.Children.Any())
            {
                Log.Logger.info("no child, no rule");
                return true;
            }

            var sql = $@"select * 
                                      from TBTASKSTATUSPROPAGATION 
                                      where actiontype={actionType} and
                                      (childstatus in ({string.Join(",", childStatus)}) or childstatus={nextStatus})
                                      order by sequence ";
            List<TBTaskStatusPropagation> taskStatusPropagations = db.ExecuteQuery<TBTaskStatusPropagation>(sql);

            if (!taskStatusPropagations.Any())
            {
                Log.Logger.info("no rule");
                return true;
            }

            TBTaskStatusPropagation taskStatusPropagation = taskStatusPropagations[0];

            var fatherStatus = taskStatusPropagation.FatherStatus;
            // Example: status 2, nextStatus 4, first rule father status 2 gives true; father
            // status 3 gives false.
            bool propagable = fatherStatus == nextStatus || fatherStatus == status;

            Log.Logger.info("TaskStatusPropagation#" +
                            taskStatusPropagation.FatherStatus + "->" + taskStatusPropagation.ChildStatus + ": " + propagable);
            return propagable;
        }

        /// <summary>
        /// Sets the allocation id on each local entry whose top-level task has taskId or lists a
        /// child with taskId, and saves that entry's top-level task.
        /// </summary>
        internal void ReplaceFakeTaskAllocId(long taskAllocId, int taskId)
        {
            foreach (var task in TaskListHash.Where(x => x.Value.Id == taskId || x.Value.Children?.Any(x => x.Id == taskId) == true))
            {
                // The long id is narrowed to int, so a value beyond the int range does not keep
                // its value; for a child match the value goes on the package task, not on the
                // child.
                task.Value.TaskAllocId = (int)taskAllocId;
                UpdateTask(task.Value);
            }
        }
    }
}
