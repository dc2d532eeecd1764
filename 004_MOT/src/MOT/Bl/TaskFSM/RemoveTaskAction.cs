/*
 * Removes a non-child task from the local task model after a transition. Hold events that put the
 * task into the workbasket, or that keep a project task, are the exceptions.
 */
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Bl.TaskFSM;
using MOT.ViewModel;
using System.Threading.Tasks;

namespace MOT.Bl.TaskFSM
{
    public class RemoveTaskAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            if(context.Task.IsChild)
            {
                return;
            }

            HoldEvent holdEvent = context.CurrentEvent as HoldEvent;
            if(holdEvent != null)
            {
                if (holdEvent.IntoWorkbasket && MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED(false))
                {
                    // When offline, the model is told the task was processed into the workbasket
                    // before the task is kept.
                    if (MLApplication.MLInstance.OfflineManager.IsOffline())
                    {
                        MLApplication.MLInstance.MOTModel.TaskModel.HandleProcessedOfflineTask(context.Task.Id, holdEvent.IntoWorkbasket);
                    }
                    return;
                }

                // A held project task stays listed when the project-task-list grant is present.
                if (MLApplication.MLInstance.ProjectTaskAllocManager != null && MLApplication.MLInstance.ProjectTaskAllocManager.IsProjectTask(context.Task.Id)
                    && MLApplication.MLInstance.UserGrants.CanPROJECT_TASK_LIST(false))
                {
                    return;
                }
            }

            // Every non-hold event on a non-child task reaches this removal.
            MLApplication.MLInstance.MOTModel.TaskModel.RemoveTaskById(context.Task.Id);
        }
    }
}
