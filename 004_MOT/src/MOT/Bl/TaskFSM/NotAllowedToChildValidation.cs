/*
 * Transition validation that fails for child tasks and passes for all others.
 */
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    public class NotAllowedToChildValidation : TaskFsmTransitionValidation
    {
        public override TaskFsmTransitionState Validate(MTask task)
        {
            return new TaskFsmTransitionState(!task.IsChild);
        }
    }
}
