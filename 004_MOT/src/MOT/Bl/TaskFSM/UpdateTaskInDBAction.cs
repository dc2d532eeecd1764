using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    public class UpdateTaskInDBAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            // may skip is a forwarded sequence element no need to update in db 
            if (ForwardingInfo.IsForwarded(context))
                return;

            MTask task = context.Task;
            // The status written is the code of the transition's target state.
            int newStatus = context.CurrentTransition.NextState.Code;

            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskStatus(task, newStatus, null, context); 
        }
    }
}
