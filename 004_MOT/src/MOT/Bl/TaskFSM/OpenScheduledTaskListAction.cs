/*
 * Opens the scheduled task list; the inherited RemoveTaskAction behavior is not run.
 */
using EvviRel.AppBase;

namespace MOT.Bl.TaskFSM
{
    public class OpenScheduledTaskListAction : RemoveTaskAction
    {
        public override void Execute(TaskFsmContext context)
        {
            MLApplication.MLInstance.OpenScheduledTaskList();
        }
    }
}
