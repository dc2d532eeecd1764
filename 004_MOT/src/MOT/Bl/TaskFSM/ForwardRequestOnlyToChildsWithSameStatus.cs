/*
 * Task state machine action that relays the current event from a father task to the children whose
 * status equals the transition's source state code. Each matching child receives a clone of the
 * event, and its status is then set to the transition's target code. The father is saved through
 * the task model afterwards, even when it has no children list.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class ForwardRequestOnlyToChildsWithSameStatus : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            Log.Logger.info("start transition package propagation on task id: " + context.Task.Id);

            // Returns early when ForwardingInfo shows that this context's event is not the root
            // event that started forwarding.
            if (ForwardingInfo.IsForwarded(context)) { return; }

            if (context.Task.IsFather)
            {
                var father = context.Task;

                var children = context.Task.Children;

                if (children != null)
                {
                    ForwardingInfo.Forward(context, true);
                    // Iterating a copy lets a dispatch change the children collection without
                    // breaking the loop.
                    foreach (MTask child in children.ToList())
                    {
                        if ((child.Status == context.CurrentTransition.State.Code) && (!ForwardingInfo.HasBeenForwarded(context, child)))
                        {
                            // Each child gets its own context without the completion callback, so
                            // the father's callback is not run once per child.
                            var childContext = context.Clone();
                            childContext.OnTransitionDone = null;
                            context.FSM.DispatchEvent(context.CurrentEvent.Clone(), child, childContext);
                            child.Status = context.CurrentTransition.NextState.Code;
                        }
                    }
                }
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(father);
            }
        }
    }
}
