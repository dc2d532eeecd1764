/*
 * Extends the task model with a pending-for-EIS list: tasks whose storage entry has type 1000,
 * kept in an observable collection. The collection is rebuilt from TaskListHash after a task is
 * moved there, after initialization and after each sync, and each rebuild raises a storage event
 * for type 1000. Scheduled tasks that have customer address data but no coordinates are geocoded
 * in the background. Each result is written to the task and sent to the service. Sync requests
 * carry the ForceJobListUpdateFromEIS flag. Tasks are also moved back to Scheduled with status
 * Forwarded.
 */
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage.OM;
using System;
using System.Linq;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvveTra.Communication.Datatypes.Task;
using EvviRel.AppBase.Utils.GeoLocalization;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Sync;
using MOT.ViewModel;
using EvveTra.Communication.Datatypes.Sync.Request;
using EvveTra.Communication;

namespace EvveTra.Model
{
    public abstract class WCTasksModel : TasksModel
    {
        public bool ForceJobListUpdateFromEIS { get; set; }

        public ObservableRangeCollection<MTask> PendingForEisTasks { get; private set; }

        public WCTasksModel()
            : base()
        {
            PendingForEisTasks = new ObservableRangeCollection<MTask>();
        }

        /// <summary>
        /// The pending list is rebuilt only after base initialization, and active-task listeners
        /// are notified last.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            RefilterPendingForEisTasks();
            OnActiveTaskChanged();
        }

        /// <summary>
        /// After the base handling, every scheduled task is scanned, not only the ids passed in. A
        /// geocoding request is queued for each task that has customer information but no location.
        /// </summary>
        protected override void OnScheduledTasksChanged(int[] ids)
        {
            base.OnScheduledTasksChanged(ids);

            foreach (MTask t in ScheduledTasks)
            {
                if (t.ExecutionLocation.Location == null && t.ExecutionLocation.CustomerInformation != null)
                {
                    GeoAddress addr = new GeoAddress(
                        t.ExecutionLocation.CustomerInformation.Street,
                        t.ExecutionLocation.CustomerInformation.HouseNr,
                        t.ExecutionLocation.CustomerInformation.City,
                        t.ExecutionLocation.CustomerInformation.Zipcode,
                        t.ExecutionLocation.CustomerInformation.CountryCode
                    );

                    // Only the task id is handed to the geocoder, so the result is applied to
                    // whatever task has that id when it arrives.
                    MApplication.Instance.GeoLocation.GeoLocationPreThread(addr, t.Id, (taskId, coords) => onPostGeoLocationEventHandler(taskId, coords));

                }
            }
        }


        /// <summary>
        /// Looks the task up again by id because it may have been removed or replaced while
        /// geocoding ran.
        /// </summary>
        private void onPostGeoLocationEventHandler(int taskId, GeoCoords coords)
        {
            var task = MOT.MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId) as MWCTask;

            if (task == null)
            {
                // The task is gone or not an MWCTask, so the geocoding result is dropped.
                return;
            }

            task.ExecutionLocation.Location = new MOT.Communication.Datatypes.MLocation
            {
                Latitude = coords.latitude,
                Longitude = coords.longitude
            };

            // The same coordinates are also pushed to the service for this task id.
            EvveTra.Communication.MonoServiceEvveTra.EvveTraInstance.UpdateTaskCoords(taskId, coords.latitude, coords.longitude);

        }

        /// <summary>
        /// An unknown id is ignored. Otherwise the entry's type becomes 1000 and is saved through
        /// UpdateTask before the pending list is rebuilt, so the rebuild sees the new type.
        /// </summary>
        public void MoveToPending(int taskId)
        {
            TBTaskStorageEntry tdb = TaskListHash.FirstOrDefault(tdb => tdb.Id == taskId);

            if (tdb == null)
            {
                return;
            }

            tdb.Type = WCTaskStorageType.PendingForEis;
            UpdateTask(tdb);

            RefilterPendingForEisTasks();
        }

        /// <summary>
        /// Rebuilds the whole collection in one ReplaceRange from the entries typed 1000, then
        /// notifies listeners.
        /// </summary>
        public void RefilterPendingForEisTasks()
        {
            PendingForEisTasks.ReplaceRange(
                TaskListHash
                    .Where(tdb => tdb.Type == WCTaskStorageType.PendingForEis)
                    .Select(tdb => tdb.Value)
            );

            OnPendingForEisTasksChanged();
        }

        protected virtual void OnPendingForEisTasksChanged()
        {
            _storageEventNotification.Raise(this, new TaskStorageEvent(new TaskStorageType(WCTaskStorageType.PendingForEis)), true);
        }

        /// <summary>
        /// The base sync can change entry types, so the pending list is rebuilt after it and the
        /// base result is returned unchanged.
        /// </summary>
        public override int[] Synchronize(MSyncResult value)
        {
            int[] res = base.Synchronize(value);

            RefilterPendingForEisTasks();

            return res;
        }

        protected override MTaskListSyncRequest BuildRequest(System.Collections.Generic.List<MTaskSyncRequestObject> list)
        {
            MWCTaskListSyncRequest msg = new MWCTaskListSyncRequest();
            msg.Key = GetKey();
            // A null list stays null; otherwise each entry is cast to the base sync request type.
            msg.SyncList = list == null ? null : list.Cast<MSyncRequestObject>().ToList();
            msg.ForceSapSync = ForceJobListUpdateFromEIS;

            return msg;
        }

        protected override void prepareRequestSet(List<int?> requestSet)
        {
            // Only tasks of these three lists are requested in a sync.
            requestSet.Add((int)TaskStorageType.ST_NONE /* 10 */); 
            requestSet.Add((int)TaskStorageType.Scheduled /* 30 */); 
            requestSet.Add((int)TaskStorageType.ST_CLOSED_TASKS /* 40 */);
        }

        /// <summary>
        /// Sends the status change to the service with an empty report list and the event's
        /// timestamp. It then moves the task locally right away, without waiting for the result
        /// handler.
        /// </summary>
        public void MoveOnHoldTaskToForwarded(MTask task, int destinationStatus, TaskFsmEvent evt)
        {
            ChangeTaskStatusRequest changeStatusRequest = new ChangeTaskStatusRequest
            {
                TaskId = task.Id,
                NewStatus = destinationStatus,
                Reports = new List<MTaskReport>()
            };

            MOT.MLApplication.MLInstance.MonoService
                .ChangeTaskStatus<ChangeTaskStatusResultHandler>(
                    new ChangeTaskStatusResultHandler(),
                    changeStatusRequest,
                    evt.TimeStamp);

            MoveToForwardedTaskById(task.Id);
        }

        public virtual void MoveToForwardedTaskById(int id)
        {
            TBTaskStorageEntry tdb = TaskListHash.FirstOrDefault(tdb => tdb.Id == id);
            if (tdb == null)
            {
                return;
            }

            // The old status is kept in PreviousStatus before it is set to Forwarded, and both
            // field times are cleared.
            tdb.Value.PreviousStatus                       = tdb.Value.Status;
            tdb.Value.Status                               = TaskStatus.Forwarded.ToInt();
            tdb.Value.TimeInfo.EnterField       = null;
            tdb.Value.TimeInfo.LeaveField       = null;

            // The active task is read before the move. If it is the moved task, active-task
            // listeners are notified after the entry is saved.
            MTask task = ActiveTask;
            tdb.Type = (int)TaskStorageType.Scheduled;
            ScheduledTasks.Add(tdb.Value);

            // This reruns the geocoding scan over all scheduled tasks, including the one just
            // added.
            OnScheduledTasksChanged(new int[] { id });

            UpdateTask(tdb);

            if (task != null && task.Id == id)
            {
                OnActiveTaskChanged();
            }
        }

    }
}
