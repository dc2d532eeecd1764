/*
 * Triggers an immediate task-list synchronisation as a state-machine step, for both the other
 * tasks and the active task. Child tasks are skipped after the log line.
 */
using MOT.Bl.TaskFSM;
using System.Threading.Tasks;
using EvveTra.Communication.Datatypes.Task;
using EvviRel.AppBase;
using MOT;
using MOT.Model;

namespace LordaTia.Bl
{
    public class LordaTiaForceResyncAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            EvviRel.AppBase.Log.Logger.info("TaskFSM force sync.");

            if (context.Task.IsChild)
            {
                return;
            }

            // The returned task is not awaited, so the action finishes without waiting for the
            // sync.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null,
                MOT.Synchronization.SynchSetParameter.FromKeyAndParam("WC-SE-TASKLIST", MOT.Model.TaskSyncType.OtherTasks),
                MOT.Synchronization.SynchSetParameter.FromKeyAndParam("WC-SE-TASKLIST", MOT.Model.TaskSyncType.ActiveTask));
        }
    }
}
