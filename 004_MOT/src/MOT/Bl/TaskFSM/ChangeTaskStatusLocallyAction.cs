/*
 * Moves the task to the state that the current FSM transition leads to, by passing that state's
 * code and the context to the task model's UpdateTaskStatus.
 */
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.ViewModel;

namespace MOT.Bl.TaskFSM
{
    public class ChangeTaskStatusLocallyAction : TaskFsmAction
    {

        public override void Execute(TaskFsmContext context)
        {
            MTask task = context.Task;
            int nextStatus = context.CurrentTransition.NextState.Code;

            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskStatus(task, nextStatus, null, context);
        }
    }
}
