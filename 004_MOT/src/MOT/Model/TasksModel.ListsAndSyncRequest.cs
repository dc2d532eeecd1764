/*
 * Rebuilds the in-memory scheduled, closed, work-basket and project task views from the shared
 * TaskListHash store. It selects entries by storage type, compares old and new id sets, and raises
 * storage events for the changed ids on a thread-pool task. It also drives task-list
 * synchronization. CreateSyncRequest starts two remote rule queries, whose callbacks rewrite local
 * tables, then sends per-entry hashes and the list types the user's grants allow. Accept applies
 * the result with delayed collection notifications switched off. TaskListHash is the lock every
 * reader and rebuild takes, and both sync entry points return null while
 * LastChangeTaskStatusActionStart is set.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Query;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MOT.Model
{
    public partial class TasksModel : Synchronization.ISynchronizationHandler, Synchronization.IQuerySyncHandler
    {
        /// <summary>
        /// Entries of both the task-tree and task-list storage types end up in the one
        /// ScheduledTasks collection, ordered by calendar start time.
        /// </summary>
        protected virtual void RefilterScheduledTasks(int[] ids = null)
        {
            // The lock keeps the read of the store, the replacement of the collection and the id
            // diff together as one consistent step.
            lock (TaskListHash)
            {
                // Take the old ids:
                var oldIds = new HashSet<int>(ScheduledTasks.OrEmptyIfNull().Select(x => x.Id));

                // The ?. only guards ScheduleInfo, so tasks without it get a null sort key.
                var d = TaskListHash.Where(tdb => tdb.Type == TaskStorageType.ST_NHOURS_TASKTREE || TaskStorageType.ST_NHOURS_TASKLIST == tdb.Type).Select(tdb => tdb.Value).OrderBy(t => t.ScheduleInfo?.ResourceCalendar.Period.StartTime).ToList();

                ScheduledTasks.ReplaceRange(d);

                if (null == ids)
                {
                    ids = d.Select(t => t.Id).ToArray();
                }

                // Taking the new ids:
                var newIds = new HashSet<int>(ScheduledTasks.OrEmptyIfNull().Select(x => x.Id));

                // The diff is symmetric: ids that left the list plus ids that joined it. Example:
                // old {1,2,3} and new {2,3,4} give [1,4]. Tasks that stay but change content are
                // not in it.
                var diffIds = oldIds.Except(newIds).ToList();
                diffIds.AddRange(newIds.Except(oldIds));

                // An unchanged id set raises no event.
                if (diffIds.Any())
                {
                    OnScheduledTasksChanged(diffIds.ToArray());
                }
            }
        }

        /// <summary>
        /// Does nothing at all unless the user holds the closed-task-list grant, so ClosedTasks
        /// then keeps its last contents.
        /// </summary>
        protected virtual void RefilterClosedTasks(int[] ids = null)
        {
            if (MLApplication.MLInstance.UserGrants.CanMANAGE_CLOSE_TASK_LIST_ENABLED())
            {
                lock (TaskListHash)
                {
                    var oldIds = new HashSet<int>(ClosedTasks.OrEmptyIfNull().Select(x => x.Id));

                    // A closed parent is listed only when it has no children or every child has
                    // Closed status. Example: children with statuses Closed and Open exclude the
                    // parent. The result is ordered by TimeInfo.LeaveField.
                    var d = TaskListHash.Where(tdb => tdb.Type == TaskStorageType.ST_CLOSED_TASKS).Select(tdb => tdb.Value).Where(t => t.Children.OrEmptyIfNull().Count() == 0 || t.Children.OrEmptyIfNull().All(ch => ch.Status == MOT.ViewModel.TaskStatus.Closed.ToInt())).OrderBy(t => t.TimeInfo?.LeaveField).ToList();

                    ClosedTasks.ReplaceRange(d);

                    if (null == ids)
                    {
                        ids = d.Select(t => t.Id).ToArray();
                    }

                    var newIds = new HashSet<int>(ClosedTasks.OrEmptyIfNull().Select(x => x.Id));

                    var diffIds = oldIds.Except(newIds).ToList();
                    diffIds.AddRange(newIds.Except(oldIds));

                    if (diffIds.Any())
                    {
                        OnClosedTasksChanged(diffIds.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other refilters, this keeps no collection and computes no diff: it signals
        /// every project-task id currently in the store on each call.
        /// </summary>
        protected void RefilterProjectTasks()
        {
            bool isActive = MLApplication.MLInstance.UserGrants.CanPROJECT_TASK_LIST();

            lock (TaskListHash)
            {
                // The ids are sorted by LeaveField before being sent, so listeners receive them in
                // that order.
                var idsToSignalUpdate = TaskListHash.Where(tdb => tdb.Type == TaskStorageType.ST_PROJECT_TASKLIST).Select(tdb => tdb.Value).OrderBy(t => t.TimeInfo?.LeaveField).Select(t => t.Id).ToArray();
                OnProjectTasksChanged(idsToSignalUpdate);
            }
        }

        /// <summary>
        /// Re-filter the worklist based on the hash list (which contains the "new/changed" possibly filtered tasks)
        /// </summary>
        /// <param name="ids">set by the extended class GetUpdateInfo, backlist check to AssignClassification</param>
        protected virtual void RefilterWorkBasketTasks(int[] ids = null)
        {
            // Skipped entirely without the work-basket grant, like the closed-task refilter.
            if (MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED())
            {
                lock (TaskListHash)
                {
                    // Take the old ids:
                    var oldIds = new HashSet<int>(WorkBasketTasks.OrEmptyIfNull().Select(x => x.Id));

                    // Work-basket entries keep store order; no sort is applied here, unlike the
                    // scheduled and closed lists.
                    var d = TaskListHash.Where(tdb => tdb.Type == TaskStorageType.ST_WORKBASKET_TASK).Select(tdb => tdb.Value).ToList();

                    WorkBasketTasks.ReplaceRange(d);

                    // Taking the new ids:
                    var newIds = new HashSet<int>(WorkBasketTasks.OrEmptyIfNull().Select(x => x.Id));

                    if (null == ids)
                    {
                        ids = d.Select(t => t.Id).ToArray();
                    }

                    // Compute the diff ids 
                    var diffIds = oldIds.Except(newIds).ToList();
                    diffIds.AddRange(newIds.Except(oldIds));

                    if (diffIds.Any())
                    {
                        OnWorkBasketChanged(diffIds.ToArray());
                    }
                }
            }
        }

        public bool IsActiveTask(int id)
        {
            // Compares only ids, so a different MTask instance with the same id still counts as
            // active.
            return ActiveTask != null && ActiveTask.Id == id;
        }

        public bool IsScheduledTask(int id)
        {
            // A null collection counts as not containing the id instead of throwing.
            return ScheduledTasks != null && ScheduledTasks.Any(t => t.Id == id);
        }

        public virtual bool IsWorkBasketTask(int id)
        {
            return WorkBasketTasks != null && WorkBasketTasks.Any(t => t.Id == id);
        }

        public bool IsClosedTask(int id)
        {
            return ClosedTasks != null && ClosedTasks.Any(t => t.Id == id);
        }

        public bool IsProcessedOfflineTask(int id)
        {
            // Membership is checked against whatever GetProcessedOfflineTasks returns at call
            // time.
            return GetProcessedOfflineTasks().Any(x => x.Id == id);
        }

        public bool AnyClosedTask()
        {
            lock (TaskListHash)
            {
                // Asks the raw store, not ClosedTasks, so it reflects entries even when the closed
                // list was not rebuilt for lack of the grant.
                return TaskListHash.Any(tdb => tdb.Type == TaskStorageType.ST_CLOSED_TASKS);
            }
        }

        /// <summary>
        /// As async void, the caller gets no task to await. When called from a refilter, the event
        /// is raised on a pool thread, outside the caller's TaskListHash lock.
        /// </summary>
        protected virtual async void OnScheduledTasksChanged(int[] ids)
        {
            await Task.Run(() =>
            {
                // Changes from both scheduled storage types are reported under the task-tree type.
                _storageEventNotification.Raise(this, new TaskStorageEvent(TaskStorageType.ST_NHOURS_TASKTREE, ids), true);
            });
        }

        protected virtual async void OnClosedTasksChanged(int[] ids)
        {
            // Repeats the grant check so that callers from elsewhere raise nothing when closed
            // lists are off.
            if (!MLApplication.MLInstance.UserGrants.CanMANAGE_CLOSE_TASK_LIST_ENABLED())
            {
                // return if we are NOT active (this is to be saving energy on CPU/MEM/IO events)
                return;
            }

            await Task.Run(() =>
            {
                _storageEventNotification.Raise(this, new TaskStorageEvent(TaskStorageType.ST_CLOSED_TASKS, ids));
            });
        }

        protected virtual async void OnActiveTaskChanged()
        {
            // Send message in order to make the detail view reload the given task
            await Task.Run(() =>
            {
                var activeTask = ActiveTask;
                // With no active task, -1 is sent so listeners still receive an InstanceChanged
                // event.
                var activeTaskId = activeTask?.Id ?? -1;

                _storageEventNotification.Raise(this, new TaskStorageEvent(TaskStorageEventType.InstanceChanged, new[] { activeTaskId }, TaskStorageType.ST_NONE));
            });

        }

        /// <summary>
        /// taskIds are the ids just changed. The event always carries the active id (or -1), plus
        /// the changed children of the active parent.
        /// </summary>
        protected async void OnActiveTaskChanged(int[] taskIds)
        {
            // Send message in order to make the detail view reload the given task
            await Task.Run(() =>
            {
                MTask oldActiveTask;
                // ActiveTask is read under the store lock so it is not swapped mid-update by a
                // sync.
                lock (TaskListHash)
                {
                    oldActiveTask = ActiveTask;
                }

                var activeTaskId = oldActiveTask?.Id ?? -1;
                var newTaskIds = new List<int> { activeTaskId };

                // only send messages for children if we opened the parent task
                if (oldActiveTask != null && taskIds != null && taskIds.Any() && taskIds.Contains(oldActiveTask.Id) && oldActiveTask.IsFather)
                {
                    foreach (var child in oldActiveTask.Children)
                    {
                        if (taskIds.Contains(child.Id))
                        {
                            newTaskIds.Add(child.Id);
                        }
                    }
                }

                _storageEventNotification.Raise(this, new TaskStorageEvent(TaskStorageEventType.InstanceChanged, newTaskIds.ToArray(), TaskStorageType.ST_NONE));
            });
        }

        protected virtual async void OnWorkBasketChanged(int[] ids)
        {
            // Same grant gate as the refilter, so no work-basket event is raised without the
            // grant.
            if (!MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED())
            {
                // return if we are NOT active (this is to be saving energy on CPU/MEM/IO events)
                return;
            }

            await Task.Run(() =>
            {
                _storageEventNotification.Raise(this, new TaskStorageEvent(TaskStorageType.ST_WORKBASKET_TASK, ids));
            });
        }

        protected virtual async void OnProjectTasksChanged(int[] ids)
        {
            MLApplication.MLInstance.UserGrants.CanPROJECT_TASK_LIST();

            await Task.Run(() =>
            {
                // Raised without the grant gate that the closed and work-basket notifiers apply.
                _storageEventNotification.Raise(this, new TaskStorageEvent(TaskStorageType.ST_PROJECT_TASKLIST, ids));
            });
        }

        public virtual string GetKey()
        {
            return SYNC_KEY;
        }

        public int Frequency()
        {
            // check every X units if TASK_LIST given by server side
            return 1;
        }

        /// <summary>
        /// Overload this to request something else
        /// </summary>
        /// <returns></returns>
        public virtual MSyncRequest CreateSyncRequest()
        {
            // A task status change is in progress, so no request is produced.
            if (LastChangeTaskStatusActionStart != null)
                return null;

            // The remote queries only start here; their results arrive later through the static
            // callbacks and do not block this request.
            ExecuteRemoteQueries();

            var hash = GetHashForSync();
            // Hashes are taken first so the request describes the store as it stands before any
            // reply.
            var ret = BuildRequest(hash);
            ret.EnablePartialTask = true;

            // start converting over to query sync requests:

            ret.RequestSet = new List<int?>();
            // The request set tells the server which list types to return, based on current
            // grants.
            prepareRequestSet(ret.RequestSet);

            // Counts the sync requests actually built; early null returns are not counted.
            internalSyncCounter++;
            return ret;
        }

        public virtual void ExecuteRemoteQueries()
        {
            // fire the network code to start the query execution (results will be handled in the callbacks)
            Sql.task.sync.QrTaskStatusPropagation.Execute(MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(TaskStatusPropagationDate_KEY), OnQrTaskStatusPropagationResult, null);
            // Each query passes the date stored under its own key, and that date is refreshed only
            // after its callback succeeds.
            Sql.task.sync.QrTaskFatherTrans.Execute(MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(TaskFatherTransDate_KEY), OnQrTaskFatherTransResult, null);
        }

        /// <summary>
        /// Replaces the whole propagation table with the server rows in one transaction. A null or
        /// empty result leaves the table and its sync date untouched.
        /// </summary>
        public static void OnQrTaskStatusPropagationResult(QueryResult qresult)
        {
            if (null == qresult)
                return;

            var qresultList = Sql.BaseClass.ParseResultList<Sql.task.sync.QrTaskStatusPropagation>(qresult);

            if (null == qresultList || qresultList.Count <= 0)
                return;

            var mdb = MLApplication.MLInstance.DB;
            try
            {
                mdb.StartTransaction();

                // All rows are deleted before insert, so the table mirrors exactly the latest
                // result.
                mdb.ExecSql("delete from TBTaskStatusPropagation");

                var storageList = new List<TBTaskStatusPropagation>();
                foreach (var a in qresultList)
                {
                    storageList.Add(new TBTaskStatusPropagation
                    {
                        ActionType = a.ActionType,
                        ChildStatus = a.ChildStatus,
                        FatherStatus = a.FatherStatus,
                        Sequence = a.Sequence
                    });
                }
                mdb.CreateBulk(storageList);
                mdb.CommitTransaction();

                // The date advances only after a successful commit, so a failed write is retried
                // on the next request with the old date.
                MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(TaskStatusPropagationDate_KEY, DateTime.Now);
            }
            catch (Exception ex)
            {
                // Failures are rolled back and logged but not rethrown, so the network callback
                // ends normally.
                mdb.RollbackTransaction();
                Logger.error(ex);
            }
        }

        /// <summary>
        /// Unlike the propagation callback, this one merges rows, joins an already open
        /// transaction, and rethrows on failure.
        /// </summary>
        public static void OnQrTaskFatherTransResult(QueryResult qresult)
        {
            if (null == qresult)
                return;

            var qresultList = Sql.BaseClass.ParseResultList<Sql.task.sync.QrTaskFatherTrans>(qresult);

            if (null == qresultList || !qresultList.Any())
                return;

            // Deferred query: the delete loop and CreateBulk each enumerate it and build their own
            // TBTaskFatherTrans objects from qresultList.
            var dbEntries = qresultList.Select(x => new TBTaskFatherTrans
            {
                ActionType = x.ActionType,
                FromStatus = x.FromStatus,
                ToStatus = x.ToStatus,
                TaskEventClass = x.TaskEventClass
            });

            var mdb = MLApplication.MLInstance.DB;
            // The transaction is committed or rolled back here only when this method opened it; an
            // outer transaction stays under its owner's control.
            var transactionExists = mdb.InTransaction();
            try
            {
                if (!transactionExists)
                {
                    mdb.StartTransaction();
                }

                // Overwrite the existing entry
                foreach (var entry in dbEntries)
                {
                    // Only rows matching ActionType, FromStatus and ToStatus are removed. Rows
                    // with other keys survive, and TaskEventClass is not part of the match.
                    mdb.ExecSql($"delete from TBTaskFatherTrans where ActionType={entry.ActionType} and FromStatus={entry.FromStatus} and ToStatus={entry.ToStatus}");
                }

                mdb.CreateBulk(dbEntries);

                if (!transactionExists)
                {
                    mdb.CommitTransaction();
                }

                MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(TaskFatherTransDate_KEY, DateTime.Now);
            }
            catch (Exception ex)
            {
                if (!transactionExists)
                {
                    mdb.RollbackTransaction();
                }
                Logger.error(ex);
                throw;
            }
        }

        #region METHODS

        public List<MTaskSyncRequestObject> GetHashForSync()
        {
            lock (TaskListHash)
            {
                // Entries without a loaded task send hash -1, and Partial is false for them.
                // Partial is true only when the loaded task is flagged partial.
                return TaskListHash.Select(tse => new MTaskSyncRequestObject
                {
                    Id = tse.Id,
                    Hash = tse.Value != null ? tse.Hash : -1,
                    TaskListSyncType = tse.Type,
                    Partial = tse.Value?.PartialTask == true
                }).ToList();
            }
        }

        protected virtual MTaskListSyncRequest BuildRequest(List<MTaskSyncRequestObject> list)
        {
            // Each task object is passed on as its base MSyncRequestObject type; a null list gives
            // a null SyncList.
            return new MTaskListSyncRequest
            {
                Key = GetKey(),
                SyncList = list == null ? null : list.Cast<MSyncRequestObject>().ToList()
            };
        }

        /// <summary>
        /// Example: with only the work-basket and closed-list grants, the set is [10,20,40].
        /// </summary>
        protected virtual void prepareRequestSet(List<int?> requestSet)
        {
            // 10 = ST_NONE, always requested
            requestSet.Add(10);

            // 20 = ST_WORKBASKET_TASK
            if (MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED())
            {
                requestSet.Add(20);
            }

            if (MLApplication.MLInstance.UserGrants.CanNHOURSTASKLIST_ENABLED())
            {
                // Added only when CanNHOURSTASKLIST_ENABLED holds.
                requestSet.Add(30);
            }

            // 40 = ST_CLOSED_TASKS
            if (MLApplication.MLInstance.UserGrants.CanMANAGE_CLOSE_TASK_LIST_ENABLED())
            {
                requestSet.Add(40);
            }

            // 50 = ST_PROJECT_TASKLIST
            if (MLApplication.MLInstance.UserGrants.CanPROJECT_TASK_LIST())
            {
                requestSet.Add(50);
            }
        }

        /// <summary>
        /// Always returns null, so no follow-up request is chained from a result.
        /// </summary>
        public virtual MSyncRequest Accept(MSyncResult value)
        {
            // list received
            if (value.SyncList == null)
                return null;

            // A result arriving while a status change is in progress is dropped, just as request
            // creation is skipped then.
            if (LastChangeTaskStatusActionStart != null)
                return null;

            try
            {
                // Turning delay off during Synchronize makes collection changes notify
                // immediately. The finally block switches delay back on even if Synchronize or
                // LoadForms throws.
                WorkBasketTasks.CollectionChangedDelayed = false;
                ScheduledTasks.CollectionChangedDelayed = false;
                ClosedTasks.CollectionChangedDelayed = false;
                // The ids returned by Synchronize are what the list-synchronized event carries.
                int[] taskIds = Synchronize(value);

                // load forms
                if (null != TaskSync)
                {
                    // Forms are loaded only when a TaskSync helper is set.
                    TaskSync.LoadForms(value, true);
                }

                OnTaskListSynchronized(new MEvent(taskIds));
            }
            finally
            {
                WorkBasketTasks.CollectionChangedDelayed = true;
                ScheduledTasks.CollectionChangedDelayed = true;
                ClosedTasks.CollectionChangedDelayed = true;
            }

            return null;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Copies over old values to the new object (so that inprogress values are availabe before the server has responded)
        /// 
        /// IN USE: ProcessOfflineModel, StatusUpdate
        /// </summary>
        /// <param name="oldT"></param>
        /// <param name="newT"></param>
        private void CopyPosStatus(MTask oldT, MTask newT)
        {
            // Keeps a position that is IN_PROGRESS locally from falling back to WAIT or INITIAL
            // when a fresh server copy replaces the task.
            if (oldT == null || newT == null)
                return;

            // Different task statuses mean the server copy wins outright, and nothing is copied.
            if (oldT.Status != newT.Status)
                return;

            if (oldT.Positions != null && newT.Positions != null)
            {
                foreach (var oldP in oldT.Positions)
                {
                    // Positions are matched by id, and old positions without a match in the new
                    // task are skipped.
                    var np = newT.Positions.FirstOrDefault(x => x.Id == oldP.Id);
                    if (np != null)
                    {
                        if (oldP.State == TaskPositionStatus.IN_PROGRESS)
                        {
                            // Example: an old position with IN_PROGRESS and a new one with WAIT
                            // becomes IN_PROGRESS, unless the new position is ReadOnly. A new
                            // DONE-like state is never overwritten.
                            if (np.State == TaskPositionStatus.WAIT || np.State == TaskPositionStatus.INITIAL)
                            {
                                // do not overwrite if there is a read only state
                                if (!np.ReadOnly)
                                    np.State = oldP.State;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
