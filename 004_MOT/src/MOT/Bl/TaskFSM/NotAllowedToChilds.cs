/*
 * Action that throws TransitionNotAllowedForChildException when a child task runs the transition
 * directly; forwarded dispatches to children pass silently.
 */
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;

namespace MOT.Bl.TaskFSM
{
    public class NotAllowedToChilds : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            if (ForwardingInfo.IsForwarded(context)) { return; }
            if (context.Task.IsChild)
            {
                throw new TransitionNotAllowedForChildException("Not allowed to child");
            }
        }
    }
}
