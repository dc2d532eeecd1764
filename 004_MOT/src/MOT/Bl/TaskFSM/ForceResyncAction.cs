/*
 * Task state machine action that forces an immediate synchronization of the configured handler
 * sets, skipping when there is no task or when the task is a child. In async mode it starts the
 * forced sync and, once that task completes in any way, opens the active task if the task model
 * has one. Otherwise it queues the synchronous ForceNow call through the application's
 * back-execution queue.
 */
using System.Collections.Generic;
using System.Threading;
using EvviRel.AppBase;
using MOT.Synchronization;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class ForceResyncAction : TaskFsmAction
    {
        public bool Async { get; set; } = true;

        public List<SynchSetParameter> HandlerKeys { get; set; } = new List<SynchSetParameter>{
            SynchSetParameter.FromKey("TASKLIST")
        };

        public override void Execute(TaskFsmContext context)
        {
            Log.Logger.info("TaskFSM force sync.");
            
            // Child tasks never trigger a sync; only standalone or father tasks do.
            if (context.Task == null || context.Task.IsChild) return;
            if (Async)
            {
                MLApplication.MLInstance.MOTModel.SynchronizationManager
                    .ForceNowAsync(
                        default(CancellationToken?),
                        SyncSet.From(HandlerKeys))
                    .ContinueWith(task =>
                    {
                        //open the active task if any
                        if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
                            MLApplication.MLInstance.OpenActiveTask();
                    });
            }
            else
            {
                MApplication.Instance.PostponeExecuteBack(() =>
                {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager
                        .ForceNow(SyncSet.From(HandlerKeys));
                }, true);
            }
        }
    }
}
