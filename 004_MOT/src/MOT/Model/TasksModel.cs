/*
 * Keeps an in-memory list of task storage entries loaded from the tbtaskstorage table, where each
 * entry carries a type code (active, work basket, scheduled, closed, project, full-sync-locked,
 * processed offline) that decides which list its task belongs to. Public operations look up
 * entries under a lock on that list, change the type or the task status, persist the entry through
 * UpdateTask, and then raise change notifications or refilter the observable WorkBasketTasks,
 * ScheduledTasks and ClosedTasks collections. Initialize must run before the other members,
 * because TaskListHash stays null until Load fills it and most methods lock on it. Whether the app
 * is offline changes several paths, for example removal then retypes entries as processed offline
 * instead of deleting them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using MOT.DB;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.Sql.calendar;
using MOT.ViewModel;

namespace MOT.Model
{
    public partial class TasksModel : ISynchronizationHandler, IQuerySyncHandler
    {
        public const string SYNC_KEY = "TASKLIST";
        /// <summary>
        /// Name of the database sequence that supplies the numbers for negative ids given to tasks
        /// cloned in HandleProcessedOfflineTask.
        /// </summary>
        public const string FAKE_TASKALLOCID = "FAKE_TASKALLOCID";
        /// <summary>
        /// Key under which the synchronization date is reset when the TBTaskStatusPropagation table
        /// is newly created.
        /// </summary>
        public const string TaskStatusPropagationDate_KEY = "TBTaskStatusPropagation";
        /// <summary>
        /// Key under which the synchronization date is reset when the TBTaskFatherTrans table is
        /// newly created.
        /// </summary>
        public const string TaskFatherTransDate_KEY = "TBTASKFATHERTRANS";

        private int internalSyncCounter;

        //When somone changes the task status via actionbuttons such as assigned, accepted, completed, etc
        //the app doesnt allow anymore modifications like closing/resuming/deleting a task until the action is finished
        //used to ignore activity after start and prevent a user to press another action-button
        public DateTime? LastChangeTaskStatusActionStart { get; set; }
        public DateTime? LastChangeTaskStatusActionEnd { get; set; }
        
        /// <summary>
        /// Subscriptions are forwarded to the _storageEventNotification field;
        /// ChangeTypeFromParkedToActive raises it with the previous storage type and the task id
        /// after a task becomes active.
        /// </summary>
        public event EventHandler<TaskStorageEvent> StorageEventNotification
        {
            add { _storageEventNotification.Add(value); }
            remove { _storageEventNotification.Remove(value); }
        }

        public string GetDisplayLabel()
        { 
            return MApplication.Translate("Synchronization.Info.Tasks", "Tasks");
        }
        public TaskSync TaskSync { get; set; }
        public TaskFsm TaskFSM { get; private set; }
        public ObservableRangeCollection<MTask> WorkBasketTasks { get; private set; }
        public ObservableRangeCollection<MTask> ScheduledTasks { get; private set; }
        public ObservableRangeCollection<MTask> ClosedTasks { get; private set; }
        public ICalendarItem SelectedCalendarItem { get; set; }

        /// <summary>
        /// Each read has a side effect: it clears SelectedCalendarItem, then builds a new
        /// collection from a fresh service call, so callers should read it once and keep the
        /// result.
        /// </summary>
        public ObservableRangeCollection<MTask> PendingReportTasks
        {
            get { 
                this.SelectedCalendarItem = null; 
                return new ObservableRangeCollection<MTask>(MLApplication.MLInstance.MonoService.RetrievePendingReportTasks()); }
        }

        /// <summary>
        /// to get the data from database the first time
        /// </summary>
        protected List<TBTaskStorageEntry> TaskListHash { get; private set; }

        /// <summary>
        /// Searches a copy of the cache for the first entry typed TT_ACTIVE. It returns null both
        /// before Load has run and when no task is active.
        /// </summary>
        public MTask ActiveTask
        {
            get
            {
                if (TaskListHash == null)
                    return null;
                var htask = new List<TBTaskStorageEntry>(TaskListHash).FirstOrDefault(tdb => tdb.Type == TBTaskStorageEntry.TT_ACTIVE);
                if (htask == null)
                    return null;
                return htask.Value;
            }
        }

        /// <summary>
        /// Backing store for StorageEventNotification; readonly, so the same instance serves the
        /// object's whole lifetime.
        /// </summary>
        protected readonly SmartWeakEvent<TaskStorageEvent> _storageEventNotification = new SmartWeakEvent<TaskStorageEvent>();
        public bool SendClosePositionsOnChangeLocation { get; set; } = true;

        /// <summary>
        /// Only creates empty collections and subscribes to database events; no task data is read
        /// until Initialize runs.
        /// </summary>
        public TasksModel()
        {
            TaskFSM = CreateTaskFSM();
            WorkBasketTasks = new ObservableRangeCollection<MTask>();
            ScheduledTasks = new ObservableRangeCollection<MTask>();
            ClosedTasks = new ObservableRangeCollection<MTask>();

            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDatabaseEvent;
        }

        /// <summary>
        /// Only DBCleared is handled, and only the three observable collections are emptied;
        /// TaskListHash keeps its entries.
        /// </summary>
        protected virtual void OnDatabaseEvent(object sender, DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DBCleared)
            {
                WorkBasketTasks.Clear();
                ScheduledTasks.Clear();
                ClosedTasks.Clear();
            }
        }

        protected TaskFsm CreateTaskFSM()
        {
            return new TaskFsm();
        }

        /// <summary>
        /// A task counts as read-only exactly when it has no schedule info.
        /// </summary>
        public bool IsReadOnly(MTask task)
        {
            return task.ScheduleInfo == null;
        }

        /// <summary>
        /// True only when an entry with the task's id is typed TT_FULL_SYNC_LOCKED and its task is
        /// not marked partial; a partial task is never reported as locked.
        /// </summary>
        public bool FullSyncLocked(MTask task)
        {
            lock (TaskListHash)
            {
                return TaskListHash.FirstOrDefault(x => x.Type == TBTaskStorageEntry.TT_FULL_SYNC_LOCKED && x.Id == task.Id && !x.Value.PartialTask) != null;
            }
        }

        /// <summary>
        /// The order matters: the tables must exist before Load reads them, and the refilters read
        /// the loaded cache, so they follow Load. The active-task notification comes last, once the
        /// lists are filled.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeDBTable();
            Load();
            RefilterWorkBasketTasks();
            RefilterScheduledTasks();
            RefilterClosedTasks();
            OnActiveTaskChanged();
        }

        /// <summary>
        /// Children are stored inside their father's task value, so after reading, each child's
        /// Father and FatherId are linked back to the father. On any exception every row is deleted
        /// and the cache starts empty, relying on a later sync to refill it.
        /// </summary>
        protected void Load()
        {
            var db = MLApplication.MLInstance.DB;
            try
            {
                TaskListHash = db.ExecuteQuery<TBTaskStorageEntry>("select * from tbtaskstorage");

                foreach (var tdb in TaskListHash)
                {
                    if (tdb.Value.IsFather && tdb.Value.Children != null)
                    {
                        foreach (var child in tdb.Value.Children)
                        {

                            child.Father = tdb.Value;
                            child.FatherId = tdb.Value.Id;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EvviRel.AppBase.Log.Logger.error("There was a problem loading the task data. We delete all entries and synchronize later: " + e.Message);
                db.DeleteAll<TBTaskStorageEntry>();
                TaskListHash = new List<TBTaskStorageEntry>();
            }
        }

        protected void InitializeDBTable()
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            string taskStorageCreationSql = @"create table tbtaskstorage
                          ( id integer primary key autoincrement,
                            type integer not null,
                            hash integer not null,
                            value blob not null)";

            // The table is created through CreateTable with version 13 for its schema; rows keep
            // an id, a type code, a hash and the serialized task value.
            db.CreateTable("tbtaskstorage", taskStorageCreationSql, 13);
           
            db.CreateSequence(FAKE_TASKALLOCID);

            // CreateTable returns true when it creates the table, and only then is the stored
            // synchronization date for that key reset.
            if(db.CreateTable(typeof(TBTaskStatusPropagation), 1))
            {
                SynchronizationManager.ResetSynchronizationDate(TaskStatusPropagationDate_KEY);
            }

            if(db.CreateTable(typeof(TBTaskFatherTrans), 1))
            {
                SynchronizationManager.ResetSynchronizationDate(TaskFatherTransDate_KEY);
            }
        }

        /// <summary>
        /// Without intoWorkBasked the entry is only retyped TT_PROCESSED_OFFLINE_TASK and saved.
        /// With it, the task is cloned under a new negative id, linked reports are moved to that
        /// id, and the original loses its times and is saved with its type unchanged; the clone is
        /// then the entry that gets retyped and saved. Unknown ids do nothing.
        /// </summary>
        public virtual void HandleProcessedOfflineTask(int id, bool intoWorkBasked = false)
        {
            var taskStorage = TaskListHash.FirstOrDefault(x => x.Id == id);
            if (taskStorage != null)
            {

                if (intoWorkBasked)
                {
                    var taskStorageAppend = new TBTaskStorageEntry();
                    // The negative id keeps the clone apart from server ids, which are taken to be
                    // positive. It is taken from the fake alloc id sequence, so each clone gets its
                    // own.
                    taskStorageAppend.Id = -MLApplication.MLInstance.DB.NextValOfSequence(FAKE_TASKALLOCID);
                    // Example: if the sequence yields 5, the clone gets entry id -5 and
                    // TaskAllocId -5, while the original keeps its own ids.
                    taskStorageAppend.Value = Cloner.Clone(taskStorage.Value);
                    taskStorageAppend.Value.TaskAllocId = taskStorageAppend.Id;
                    /*replace linked reports with new id*/
                    MLApplication.MLInstance.ReportManager.ReplaceFakeTaskAllocId(taskStorage.Value.Id, taskStorageAppend.Value.TaskAllocId, taskStorage.Value.TaskAllocId);
                    /*remove times from original*/
                    taskStorage.Value.TimeInfo = new MTaskTimeInfo();
                    /*prepare original for sync*/
                    UpdateTask(taskStorage);

                    taskStorage = taskStorageAppend;
                }

                taskStorage.Type = TBTaskStorageEntry.TT_PROCESSED_OFFLINE_TASK;
                UpdateTask(taskStorage);
            }
        }

        /// <summary>
        /// Online, the entry is dropped from the cache and its row deleted; offline, it stays and
        /// is retyped as processed offline. The id is also searched among fathers' children, and
        /// the first match is removed and its father saved. Afterwards each observable list that
        /// held the id is cleaned and notified.
        /// </summary>
        public virtual void RemoveTaskById(int id)
        {
            MLDatabase db = MLApplication.MLInstance.DB;
            var hasChanged = false;
            MTask task;

            lock (TaskListHash)
            {
                // The active task is captured before removal, so hasChangedActive can still tell
                // whether the removed task was the active one.
                task = ActiveTask;
                var taskStorage = TaskListHash.FirstOrDefault(x => x.Id == id);
                if (taskStorage != null)
                {
                    if (MLApplication.MLInstance.OfflineManager.IsOffline())
                    {
                        HandleProcessedOfflineTask(id);
                    }
                    else
                    {
                        TaskListHash.Remove(taskStorage);
                        db.ExecSql(String.Format("delete from tbtaskstorage where id={0}", id));
                    }
                }

                foreach (var tbTask in TaskListHash)
                {
                    if (tbTask.Value.IsFather && tbTask.Value.Children !=null)
                    {
                        foreach (var child in tbTask.Value.Children)
                        {
                            if (child.Id == id)
                            {
                                // The loop breaks right after this removal, so the modified
                                // Children list is not enumerated any further.
                                tbTask.Value.Children.Remove(child);
                                UpdateTask(tbTask);
                                hasChanged = true;
                                break;
                            }
                        }
                    }
                    // Stops after the first father that held the child; a child id is only removed
                    // from one father.
                    if (hasChanged)
                        break;
                }
            }
            // Attachment temp files are only removed online, matching the branch above where the
            // entry is really deleted.
            if(!MLApplication.MLInstance.OfflineManager.IsOffline())
            {
                MApplication.Instance.Platform.FileSystemService.RemoveTaskAttachmentTempFiles(id, 10007);
            }

            var hasChangedActive = task != null && task.Id == id;

            // RemoveAll results double as flags, so each list raises its own notification only
            // when it held the id.
            var hasChangedWorkBasket = WorkBasketTasks.RemoveAll(x => x.Id == id);
            var hasChangedScheduled = ScheduledTasks.RemoveAll(x => x.Id == id);
            var hasChangedClosed = ClosedTasks.RemoveAll(x => x.Id == id);

            if (hasChangedScheduled)
                OnScheduledTasksChanged(new[] { id });
            if (hasChangedWorkBasket)
                OnWorkBasketChanged(new[] { id });
            if (hasChangedClosed)
                OnClosedTasksChanged(new[] { id });
            if (hasChangedActive || hasChanged)
                OnActiveTaskChanged(new[] { id });

            // When nothing matched anywhere, a work basket notification is still raised so
            // listeners are informed of the id.
            if(!hasChangedActive && !hasChangedWorkBasket && !hasChangedScheduled && !hasChangedClosed && !hasChanged)
            {
                OnWorkBasketChanged(new[] { id });
            }
        }

        /// <summary>
        /// Accept a task and put it on the workbasket
        /// </summary>
        public virtual void PutNewTaskInWorkBasket(MTask t, long hash)
        {
            lock (TaskListHash)
            {
                // A duplicate id throws TaskModelException and leaves the cache unchanged. The new
                // entry's id is the task id. The task is added to WorkBasketTasks and announced
                // before InWorkBasket is set and the entry is saved.
                var htask = TaskListHash.FirstOrDefault(tdb => tdb.Id == t.Id);
                if (htask != null)
                    throw new TaskModelException("Task already present!");
                else
                {
                    htask = new TBTaskStorageEntry();
                    htask.Value = t;
                    htask.Type = TBTaskStorageEntry.TT_WORK_BASKET_TASK;
                    htask.Hash = hash;
                    htask.Id = t.Id;
                    WorkBasketTasks.Add(htask.Value);
                    OnWorkBasketChanged(new[] { t.Id });
                    t.InWorkBasket = true;
                    UpdateTask(htask);
                }
            }
        }

        /// <summary>
        /// Set task I. to hold,
        /// II. and move it to the workbasket or
        /// III. to the pool of project tasks
        /// </summary>
        /// <param name="id">The id of the task</param>
        /// <param name="toWorkBasket">if true, set the task to on hold and put it in the normal workbasket. If false, put it into the pool of
        /// project tasks.</param>
        public virtual void MoveToOnHoldTaskById(int id, bool toWorkBasket)
        {
            // search in storage
            lock (TaskListHash)
            {
                // Matches either a top-level entry with the id or a father whose Children contain
                // it; OrEmptyIfNull lets entries without children be searched.
                var taskStorageEntry =
                    TaskListHash.FirstOrDefault(
                        tdb => tdb.Id == id || tdb.Value.Children.OrEmptyIfNull().FirstOrDefault(c => c.Id == id) != null);
                if (taskStorageEntry == null)
                    return; // task not found in storage

                // For a child match, the task changed below is the child object inside the
                // father's entry, not the entry's own value.
                var task = taskStorageEntry.Value.Id == id
                    ? taskStorageEntry.Value
                    : taskStorageEntry.Value.Children.OrEmptyIfNull().FirstOrDefault(c => c.Id == id);

                task.PartialTask = true;
                task.PreviousStatus = taskStorageEntry.Value.Status;
                task.Status = TaskStatus.OnHold.ToInt();

                // Enter and leave times are cleared only online; offline they are kept.
                if (!MLApplication.MLInstance.OfflineManager.IsOffline())
                {
                    task.TimeInfo.EnterField = null;
                    task.TimeInfo.LeaveField = null;
                }

                // backup active task for OnActiveTaskChanged later, if we change it
                var oldActiveTask = ActiveTask;

                #region ONHOLD MOVE TO WORKBASKET

                if (toWorkBasket)
                {
                    // A child gets its own stub entry in the cache, typed as a work basket task
                    // under the child's id, while it stays in its father's Children and the father
                    // entry keeps its type.
                    if (task.IsChild)
                    {
                        var stub = new TBTaskStorageEntry() { Value = task, Id = task.Id };
                        TaskListHash.Add(stub);
                        stub.Type = TBTaskStorageEntry.TT_WORK_BASKET_TASK;

                        WorkBasketTasks.Add(stub.Value);

                        // changed view model
                        OnWorkBasketChanged(new[] { task.Id });
                    }
                    else
                    {
                        // A top-level task is retyped in place and its children are taken out of
                        // WorkBasketTasks, so only the father is shown there.
                        taskStorageEntry.Type = TBTaskStorageEntry.TT_WORK_BASKET_TASK;
                        taskStorageEntry.Value.InWorkBasket = true;
                        WorkBasketTasks.Add(taskStorageEntry.Value);
                        if (task.IsFather && !task.Children.IsNullOrEmpty())
                        {
                            List<MTask> kidsForDeletion = new List<MTask>();
                            foreach (var kid in task.Children)
                            {
                                kidsForDeletion.Add(kid);
                               
                            }

                            WorkBasketTasks.RemoveRange(kidsForDeletion);
                        }

                        // changed view model
                        OnWorkBasketChanged(new[] { id });
                    }
                }

                #endregion

                #region ONHOLD MOVE INTO PROJECT POOL

                else if (MLApplication.MLInstance.ProjectTaskAllocManager != null && MLApplication.MLInstance.ProjectTaskAllocManager.HoldProjectTask(id))
                {
                    // Reached only when a project task alloc manager exists and HoldProjectTask
                    // accepts the id; otherwise the entry keeps its type while the task's status
                    // still becomes OnHold and is saved below.
                    taskStorageEntry.Type = TBTaskStorageEntry.TT_P_PROJECT_TASK;

                    // changed view model
                    OnProjectTasksChanged(new[] { id });
                }

                #endregion

                // Saves the entry that was found, which for a child is its father's entry, so the
                // child's new status is persisted with it.
                UpdateTask(taskStorageEntry);

                // The active-task notification is raised only when the task put on hold was the
                // active one.
                if (oldActiveTask != null && oldActiveTask.Id == id)
                {
                    OnActiveTaskChanged();
                }
               
            }
        }

        /// <summary>
        /// Marks the current task in scheduled mode IF NHOURSTASKLIST_ENABLED ELSE REMOVES THE TASK
        /// </summary>
        public virtual void MoveActiveTaskToScheduled()
        {
            // C# locks are reentrant, so RemoveTaskById can take the same lock again from inside
            // this block.
            lock (TaskListHash)
            {
                // search in storage
                var taskStorageEntry =
                    TaskListHash.FirstOrDefault(tdb => tdb.Type == TBTaskStorageEntry.TT_ACTIVE);
                if (taskStorageEntry == null)
                    return; // task not found in storage

                // Without the NHOURSTASKLIST grant the active task is removed through
                // RemoveTaskById, which offline retypes it as processed offline instead of
                // deleting it.
                if (!MLApplication.MLInstance.UserGrants.CanNHOURSTASKLIST_ENABLED(false))
                {
                    RemoveTaskById(taskStorageEntry.Id);
                    return;
                }
               
                // With the grant the entry becomes a scheduled task, is saved, and both the
                // scheduled list and the active task listeners are updated.
                taskStorageEntry.Type = TBTaskStorageEntry.TT_SCHEDULED_TASK;
                UpdateTask(taskStorageEntry);
                OnScheduledTasksChanged(new[] { taskStorageEntry.Id });
                RefilterScheduledTasks(new[] { taskStorageEntry.Id });
                OnActiveTaskChanged();
            }
        }

        /// <summary>
        /// Moves The Task to parked status
        /// </summary>
        public virtual void MoveToParkedTaskById(int id)
        {
            // search in storage
            var task = FindInCache(ct => ct.Id == id);
            if (task == null)
                return; // task not found in storage

            // if we are parking the active task, replace with custom move to scheduled task
            var oldActiveTask = ActiveTask;
            // Only the active task, and only with the NHOURSTASKLIST grant, is moved to scheduled
            // first; every other found task keeps its storage type and just gets the Parked
            // status.
            if (oldActiveTask != null && oldActiveTask.Id == id && MLApplication.MLInstance.UserGrants.CanNHOURSTASKLIST_ENABLED(false))
            {
                MoveActiveTaskToScheduled(); // this will call UpdateTask too
            }
            // The task object came from the cache, so the status change also applies to the entry
            // just retyped.
            task.PreviousStatus = task.Status;
            task.Status = TaskStatus.Parked.ToInt();
            UpdateTask(task, null, false);

            //either ActiveTaskChanged or RefilterScheduled will do it

            RefilterScheduledTasks(new[] { id });
            OnActiveTaskChanged();
        }

        /// <summary>
        /// Marks the task as closed; an active task is removed instead when the closed task list is not enabled
        /// </summary>
        public virtual void MoveToClosedTaskById(int id)
        {
            var task = FindInCache(ct => ct.Id == id);
            if (task == null)
                return; // task not found in storage

            var oldActiveTask = ActiveTask;
            // Only the active task changes storage type here: without the close-task-list grant it
            // is removed and the method returns, otherwise its entry is retyped as closed. Any
            // other task keeps its type and only gets the Closed status below.
            if (oldActiveTask != null && oldActiveTask.Id == id) {
                if (!MLApplication.MLInstance.UserGrants.CanMANAGE_CLOSE_TASK_LIST_ENABLED(false))
                {
                    RemoveTaskById(oldActiveTask.Id);
                    return;              
                }
                   
                var db = MLApplication.MLInstance.DB;

                lock(TaskListHash)
                {
                    var taskStorageEntry =
                             TaskListHash.FirstOrDefault(tdb => tdb.Type == TBTaskStorageEntry.TT_ACTIVE);

                    taskStorageEntry.Type = TBTaskStorageEntry.TT_P_CLOSED_TASK;
                    UpdateTask(taskStorageEntry);
                }
                //NOTE: The next refilter to mark as closed must take place anyway as it is the method to refilter the closed task list
            }

            task.PreviousStatus = task.Status;
            task.Status = TaskStatus.Closed.ToInt();
            UpdateTask(task, null, false);

            RefilterClosedTasks(new[] { id });
            OnActiveTaskChanged();

        }


        public void UnparkTask(int taskId, TaskStatus newTaskStatus)
        {
            MTask taskInOriginalList = FindInCache(ct => ct.Id == taskId);
            if (taskInOriginalList == null)
                return;

            //check is there is an active task
            var oldActiveTask = ActiveTask;

            // When the task to unpark is already active, a synchronization is forced and nothing
            // else changes.
            if (oldActiveTask != null)
            {
                if (oldActiveTask.Id == taskId)
                {
                    //fallback - if this  method s called for the active task itself, then do nothing
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                    return;
                }

                // The current active task is moved out first, because ChangeTypeFromParkedToActive
                // throws while an active entry remains; the old task is then set to Assigned.
                @MoveActiveTaskToScheduled();

                oldActiveTask.PreviousStatus = oldActiveTask.Status;
                oldActiveTask.Status = TaskStatus.Assigned.ToInt();
                UpdateTask(oldActiveTask, null, false);

            }

            // Throws SynchronizedStorageException unless the target entry is scheduled or
            // full-sync-locked.
            ChangeTypeFromParkedToActive(taskId);

            // PreviousStatus keeps the status before unparking, so the transition can be read
            // back.
            taskInOriginalList.PreviousStatus = taskInOriginalList.Status;
            taskInOriginalList.Status = newTaskStatus.ToInt();
            UpdateTask(taskInOriginalList, null, false);

            //Note: unparking always moves into active so it should be safe to just propagate the Scheduled filter change but anyway i dont touch the closed or workbasket filters
            OnScheduledTasksChanged(new[] { taskId });
            OnActiveTaskChanged();
        }

        /// <summary>
        /// To update storage when a tasks unparked.
        /// </summary>
        /// <param name="taskId"></param>
        protected void ChangeTypeFromParkedToActive(int taskId)
        {
            // Requires that no entry is active and that the target is typed scheduled or
            // full-sync-locked; either failure throws SynchronizedStorageException before anything
            // is changed.
            lock (TaskListHash)
            {
                TBTaskStorageEntry newActive =
                   TaskListHash.FirstOrDefault(tdb => tdb.Type == TBTaskStorageEntry.TT_ACTIVE);

                var db = MLApplication.MLInstance.DB;

                if (newActive != null)
                {
                    throw new SynchronizedStorageException("Active task is not null!");
                }

                // search in storage
                var taskStorageEntry =
                    TaskListHash.FirstOrDefault(tdb => tdb.Id == taskId && new[] { TBTaskStorageEntry.TT_SCHEDULED_TASK, TBTaskStorageEntry.TT_FULL_SYNC_LOCKED }.Contains(tdb.Type));
                if (taskStorageEntry == null)
                    throw new SynchronizedStorageException("Task " + taskId + " is not a scheduled task!");

                var oldType = taskStorageEntry.Type;

                taskStorageEntry.Type = TBTaskStorageEntry.TT_ACTIVE;
                UpdateTask(taskStorageEntry);

                // The event carries the type the entry had before it became active, so subscribers
                // can tell which list lost the task.
                _storageEventNotification.Raise(this,
                                                new TaskStorageEvent(new TaskStorageType(oldType), new[] { taskId }),
                                                true);
            }
        }
        
        /// <summary>
        /// Only an entry typed as a project task can be started; any other id throws. The entry
        /// becomes active with status Acknowledged and PreparationStarted cleared, is saved and
        /// announced, and then a user-confirmed event is sent to the task state machine while the
        /// lock is still held.
        /// </summary>
        public void StartProjectTask(int taskId)
        {
            lock (TaskListHash)
            {
                var taskStorageEntry = TaskListHash.FirstOrDefault(tdb => tdb.Id == taskId && tdb.Type == TBTaskStorageEntry.TT_P_PROJECT_TASK);
                if (taskStorageEntry == null)
                    throw new SynchronizedStorageException("Task " + taskId + " is not a project task!");

                taskStorageEntry.Type = TBTaskStorageEntry.TT_ACTIVE;
                taskStorageEntry.Value.Status = TaskStatus.Acknowledged.ToInt();
                taskStorageEntry.Value.TimeInfo.PreparationStarted = null;
                UpdateTask(taskStorageEntry);
                OnActiveTaskChanged();
                OnProjectTasksChanged(new[] { taskId });

                /*the parameter "GEOLOCATION_NOT_RELEVANT" decides whether the current task can be auto accepted or needs a user confirmation, further
                 * the state may be the user has to move to a position , hence accepted or prepared with geolocation is set ,*/
                if (taskStorageEntry.Value.TaskType.IsParameterTrue("GEOLOCATION_NOT_RELEVANT"))
                {
                    TaskFSM.DispatchTaskEvent(new ProjectStartWorkEvent() { UserConfirmed = true },
                        taskStorageEntry.Value);
                }
                else
                {
                    TaskFSM.DispatchTaskEvent(new AcceptEvent() { UserConfirmed = true },
                      taskStorageEntry.Value);
                }
            }
        }

        /// <summary>
        /// Marks the task as checked and reports it to the server
        /// </summary>
        public virtual void ClearTaskNewOnSync(int id)
        {
            // Acts only once per task: once TaskCheckedOnMot is set, later calls do nothing. The
            // server report runs through the platform event with OnBack, and the flag is saved
            // locally either way.
            var task = FindTaskById(id);
            if (task != null && !task.TaskCheckedOnMot)
            {
                task.TaskCheckedOnMot = true;
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnBack, null), id);
                UpdateTask(task, null, false);
            }
        }

        /// <summary>
        /// The task id arrives as the event's Additional value and is cast to int. Offline, the
        /// event is canceled and nothing is sent.
        /// </summary>
        protected virtual EventResult OnBack(MEvent ev, EventResult param)
        {
            if (MLApplication.MLInstance.OfflineManager.IsOffline())
            {
                //there is now way to sync the visited state when we are offline
                return EventResult.Canceled();
            }
            else
            {
                var taskId = (int) ev.Additional;
                MLApplication.MLInstance.MonoService.SetTaskCheckedOnMOT(new VoidResultHandler(), taskId);
                return EventResult.OK();
            }
        }

        /// <summary>
        /// Books an appointment. Assumes there is an active connection. Raises the BookedDateChanged-event.
        /// </summary>
        /// <param name="Task">The task for which an appointment is booked</param>
        /// <param name="slot">The appointment slot to book</param>
        public void BookAppointment(MTask Task, MAppointmentSlot slot)
        {
            // The work basket grant is passed to the service as its isPureKey argument.
            var isPureKey = MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED(false);

            //workaround for movehandler like in "set on hold", the workbasket is refreshed after SetAppointment but the appointment isn't booked yet..after reload it is.
            var newTaskHash = MLApplication.MLInstance.MonoService.SetAppointment(slot, Task.Id, isPureKey);

            // The server call comes first, so if it throws, the task and the lists stay unchanged;
            // the hash it returns is stored through UpdateTask.
            Task.PlanDt = slot.StartDt;
            Task.DeadlineDt = slot.EndDt;
            Task.AppointmentBooked = true;
            UpdateTask(Task, newTaskHash, false);
            // IndexOf finds the task by MTask equality; a found task is replaced in place,
            // otherwise it is appended.
            var idx = WorkBasketTasks.IndexOf(Task);
            if (idx < 0)
            {
                WorkBasketTasks.Add(Task);
            }
            else
            {
                WorkBasketTasks.ReplaceAt(idx, Task);
            }

        }

        /// <summary>
        /// Returns a new list built under the lock, with the predicate run while the lock is held.
        /// Only top-level entries are tested, never children.
        /// </summary>
        public List<MTask> WhereInCache(Func<MTask, bool> predicate)
        {
            lock (TaskListHash)
            {
                return TaskListHash.Where(dbt => predicate.Invoke(dbt.Value)).Select(x => x.Value).ToList();
            }
        }

        /// <summary>
        /// Returns the first top-level task in cache order that matches, or null; children are not
        /// searched.
        /// </summary>
        protected MTask FindInCache(Func<MTask, bool> predicate)
        {
            lock (TaskListHash)
            {
                TBTaskStorageEntry dbe = TaskListHash.FirstOrDefault(dbt => predicate.Invoke(dbt.Value));
                if (dbe == null)
                {
                    return null;
                }

                return dbe.Value;
            }
        }

        /// <summary>
        /// The long id is compared with each task's Id, so only top-level tasks are found.
        /// </summary>
        public MTask FindTaskById(long id)
        {
            return FindInCache(x => x.Id == id);
        }

        /// <summary>
        /// Entries are checked in cache order: each entry's own id first, then its children, so a
        /// top-level match earlier in the list wins.
        /// </summary>
        public MTask FindTaskOrChildById(int id)
        {
            lock (TaskListHash)
            {
                foreach (var tbTask in TaskListHash)
                {
                    if (tbTask.Id == id)
                        return tbTask.Value;

                    if (tbTask.Value.Children != null)
                    {
                        var child = tbTask.Value.Children.FirstOrDefault(x => x.Id == id);
                        if(child != null)
                            return child;
                    }
                }
                return null;
            }

        }

        /// <summary>
        /// Same as WhereInCache, including the snapshot under the lock and top-level-only matching.
        /// </summary>
        public List<MTask> Where(Func<MTask, bool> predicate)
        {
            return WhereInCache(predicate);
        }

    }
}
