/*
 * Transition validation that fails for father tasks and passes for children and standalone tasks.
 */
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    public class NotAllowedToFatherValidation : TaskFsmTransitionValidation
    {
        public override TaskFsmTransitionState Validate(MTask task)
        {
            return new TaskFsmTransitionState(!task.IsFather);
        }
    }
}
