/*
 * Runs a background polling loop that periodically compares the active task's status with a
 * freshly fetched lightweight record of that task. When the two differ, it forces a
 * synchronization of the active task. Start creates the cancellation source that the loop reads,
 * so Start must come before the loop runs and before Stop. Polling pauses while communication is
 * offline or while there is no active task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Sql.sync;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel;

namespace MOT.Synchronization
{
  public class TaskStatusChangeQuickSynchHalder
    {
        private CancellationTokenSource cts;
        /// <summary>
        /// Static, so every instance shares one task, and each constructor call replaces it.
        /// </summary>
        private static Task pollingT;
        private int PollMSecs { get; set; }

        public TaskStatusChangeQuickSynchHalder()
        {
            pollingT = new Task(CheckLoop);
        }

        public void Start()
        {
            // The task is started only when it is not already running. Otherwise the failure is
            // just logged.
            if (pollingT != null && pollingT.Status != System.Threading.Tasks.TaskStatus.Running)
            {
                cts = new CancellationTokenSource();
                pollingT.Start();
            }
            else
                Logger.error($"{this}.Start failed");
        }

        public void Stop()
        {
            Logger.error($"{this}.Stop called!");
            cts.Cancel();
        }

        private void CheckLoop()
        {
            Thread.CurrentThread.Name = "TaskStatusChangeQuickSynchHalder";
            Logger.info("Start of TaskStatusChangeQuickSynchHalder");
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    var p = ParametersStorage.Instance.Get("TASK_SYNC_POLL_SECS");
                    // The interval is read again on every pass. For example, "30" gives 30000 ms,
                    // while a missing or non-numeric value gives 60000 ms.
                    PollMSecs = int.TryParse(p, out var pollSecs) ? pollSecs * 1000 : 60 * 1000;
                    // Cancelling the token makes this wait throw OperationCanceledException. The
                    // catch logs it, and the loop condition then ends the loop.
                    Task.Delay(PollMSecs).Wait(cts.Token);

                    if (MLApplication.MLInstance?.MainCommunicationManager == null ||
                        MLApplication.MLInstance?.MainCommunicationManager.Status != MOT.Communication.CommunicationManager.ConnectionStatus.Online)
                        continue;

                    var ActiveTask = MLApplication.MLInstance?.MOTModel?.TaskModel?.ActiveTask;
                    if (ActiveTask == null)
                        continue;

                    DoPoll(ActiveTask.Id, ActiveTask.Status);
                }
                catch (OperationCanceledException ex)
                {
                    Logger.info($"{this}.Stopped! IsCancellationRequested: '{ex.CancellationToken.IsCancellationRequested}'");
                }
                catch(Exception ex)
                {
                    Logger.error(ex);
                }
            }
        }

        private void DoPoll(int taskId, int status)
        {
            // A null result counts as a mismatch below and also triggers a sync.
            var qTaskSync = QrTaskSyncSuperLight.GetSingleSynchronous<QrTaskSyncSuperLight>(taskId);

            Logger.info($"TaskStatusChangeSyncHandler current: {taskId} Status={status} {((MOT.ViewModel.TaskStatus)status).AsString()}");
            if (qTaskSync == null)
                Logger.info($"TaskStatusChangeSyncHandler result: null ");
            else
                Logger.info($"TaskStatusChangeSyncHandler result: {taskId} Status={qTaskSync.STATUS} {((MOT.ViewModel.TaskStatus)qTaskSync.STATUS).AsString()}");

            if (qTaskSync == null || qTaskSync.STATUS != status)
                Sync();
        }

        protected virtual void Sync()
        {
            // The check compares ticks, where one millisecond is 10,000 ticks. With 60000 ms, a
            // sync is skipped if TaskSync recorded an active-task sync less than 60 seconds ago.
            if (DateTime.Now.Ticks - TaskSync.LastActiveTaskSync < PollMSecs * TimeSpan.TicksPerMillisecond)
            {
                Logger.info($"TaskStatusChangeSyncHandler sync skipped because TaskSync has synched active task on {TaskSync.LastActiveTaskSync} that is less than {PollMSecs} msecs");
                return;
            }

            // The task model's own key: a customer layer's task model syncs under another one.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(new SynchSetParameter[] { SynchSetParameter.FromKeyAndParam(MLApplication.MLInstance.MOTModel.TaskModel.GetKey(), TaskSyncType.ActiveTask) });
        }
    }

}
