using EvviRel.AppBase;

namespace MOT.Bl.TaskFSM
{
    public class MoveToClosedTaskAction : RemoveTaskAction
    {
        public override void Execute(TaskFsmContext context)
        {
            // Children are neither moved nor removed here.
            if (context.Task.IsChild) return; // no movement because no order submit, ... 
            // Marked partial before moving or removing, so the stored copy counts as incomplete.
            context.Task.PartialTask = true; // needs to be partial - because on leave site we do not performe a full task sync (?)

            //even local dumping of partial data is only done if grant is given
            //because: maybe because of data consisteny, losing tasks or alike
            //even a full sync wouldn't be possible... so back to old way (download needed)
            if (MLApplication.MLInstance.UserGrants.CanMANAGE_CLOSE_TASK_LIST_ENABLED(false))
            {
                MLApplication.MLInstance.MOTModel.TaskModel.MoveToClosedTaskById(context.Task.Id);
            }
            else
            {
                // Without the grant the task is removed locally as in RemoveTaskAction.
                base.Execute(context);
            }
        }
    }
}
