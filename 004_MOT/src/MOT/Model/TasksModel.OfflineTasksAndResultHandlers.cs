/*
 * Handles the task model's offline task replay, model reset, decision-node navigation and custom
 * alarm checks, and holds two exception types and two RPC result handlers. SyncOfflineTasks clears
 * the model and stores each offline task as a storage entry whose type follows its status. It then
 * refilters scheduled and work-basket tasks, all under the TaskListHash lock. The close-positions
 * handler moves its result onto the platform event path. It then either stores the returned task
 * hash or, on error, sets the active task's hash to -1 and forces a full task list sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task.sync;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using Task = System.Threading.Tasks.Task;
using Log = EvviRel.AppBase.Log;

namespace MOT.Model
{
    public partial class TasksModel : ISynchronizationHandler, IQuerySyncHandler
    {
        /// <summary>
        /// Hook for subclasses; the base version does nothing.
        /// </summary>
        protected virtual void CheckForCustomTaskAlarm(MTask task) { }

        public List<MTask> SyncOfflineTasks(Func<MTask, MTask> preprocessTask)
        {
            // The offline tasks are fetched before the lock is taken and before Reset clears the
            // in-memory list and stored entries.
            var otherSyncList = TaskSync.GetOfflineTasks();

            lock (TaskListHash)
            {
                Reset();

                foreach (var t in otherSyncList)
                {
                    MTask t2 = t;
                    // A null preprocessTask leaves each task as it is. The returned list holds the
                    // tasks as fetched, not the preprocessed ones.
                    if (preprocessTask != null)
                    {
                        t2 = preprocessTask(t2);
                    }
                    // Entry type follows status: Rejected gives 30, Closed gives 10, and any other
                    // status gives 20. Every entry is stored with Hash 0.
                    int type = 20;
                    if (t2.Status == TaskStatus.Rejected.ToInt())
                        type = 30;
                    else if (t2.Status == TaskStatus.Closed.ToInt())
                        type = 10;
                    UpdateTask(new TBTaskStorageEntry { Value = t2, Id = t2.Id, Hash = 0, Type = type });
                }

                // Refiltering runs once, after all entries are stored and still inside the lock.
                RefilterScheduledTasks();
                RefilterWorkBasketTasks();
            }

            return otherSyncList;
        }

        public List<MTask> GetProcessedOfflineTasks()
        {
            var list = new List<MTask>();

            lock (TaskListHash)
            {
                list.AddRange(TaskListHash.Where(x => x.Type == TBTaskStorageEntry.TT_PROCESSED_OFFLINE_TASK).Select(x => x.Value));
            }

            return list;
        }

        /// <summary>
        /// C# lock is re-entrant, so SyncOfflineTasks can call this while already holding
        /// TaskListHash. Storage is emptied before Initialize runs.
        /// </summary>
        public void Reset()
        {
            lock (TaskListHash)
            {
                TaskListHash.Clear();
                MLApplication.MLInstance.DB.DeleteAll<TBTaskStorageEntry>();
                Initialize();
            }
        }

        /// <summary>
        /// The base version keys only on the location name and ignores every address part.
        /// </summary>
        public virtual string CalculateLocationKey(string locationName, string street, string nr, string internalNr,string zip, string city)
        {
            return locationName;
        }

        public void OpenDecisionNodeChoice(MTask task, TaskFsmEvent evtToDispatch = null)
        {
            // The view model and screen are created later, on the UI thread, and the screen is
            // opened with NavigationType.Back.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                DecisionsNodeChoiceViewModel vm = new DecisionsNodeChoiceViewModel(task, evtToDispatch);
                var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/DecisionsNodeChoice.html", vm);
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            });
        }

        public void ForceCheckCustomAlarmOnTask()
        {
            // Runs on the thread pool, and ActiveTask is read when the task runs, not when this
            // method is called.
            Task.Run(() => { CheckForCustomTaskAlarm(ActiveTask); });
        }
    }

    /// <summary>
    /// Thrown for invalid operations in the task model.
    /// </summary>
    public class TaskModelException : InvalidOperationException
    {
        public TaskModelException(string s) : base(s) { }
    }

    public class IllegalStateException : InvalidOperationException
    {
        public IllegalStateException(string s) : base(s) { }
    }

    /// <summary>
    /// Ignores every result and exception.
    /// </summary>
    public class VoidResultHandler : IAsyncResultHandler<object>
    {
        public virtual void AsyncResultHandler(MRpcMessage msg, object vvoid, Exception exception) { }
    }



    public class CloseTaskPositionsResultHandler : IAsyncResultHandler<MSyncObject>
    {
        public virtual void AsyncResultHandler(MRpcMessage msg, MSyncObject result, Exception exception)
        {
            // The handler runs the UI work and always returns EventResult.Canceled.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(ev =>
            {
                HandleResultInUI(msg, result, exception);

                return EventResult.Canceled();
            }), null);
        }

        public virtual void HandleResultInUI(MRpcMessage msg, MSyncObject result, Exception exception)
        {
            if (exception != null)
            {
                Log.Logger.error(exception);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);

                // The property pattern matches only when ActiveTask is non-null.
                if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask is { } task)
                {
                    // Stores -1 as the active task's hash before forcing a full task list sync.
                    MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(task.Id, -1);
                }

                //force synchronization if hash was wrong
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(SynchSetParameter.FromKeyAndParam("TASKLIST", TaskSyncType.All));
                return;
            }

            try
            {
                // A null result is thrown here so that the catch below logs it and shows it like
                // any other failure.
                if (result == null)
                    throw new Exception("Change task status result cannot be null!");

                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(result.Id, result.Hash);
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
            }
        }
    }
}
