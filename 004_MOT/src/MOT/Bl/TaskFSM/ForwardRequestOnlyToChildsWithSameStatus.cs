using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Dispatches the event only to children whose status equals the transition's source state,
    /// then sets them to the target state.
    /// </summary>
    public class ForwardRequestOnlyToChildsWithSameStatus : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            Log.Logger.info("start transition package propagation on task id: " + context.Task.Id);

            if (ForwardingInfo.IsForwarded(context)) { return; }

            if (context.Task.IsFather)
            {
                var father = context.Task;

                var children = context.Task.Children;

                if (children != null)
                {
                    ForwardingInfo.Forward(context, true);
                    foreach (MTask child in children)
                    {
                        // Children in another state or already reached by this propagation are
                        // left unchanged.
                        if ((child.Status == context.CurrentTransition.State.Code) && (!ForwardingInfo.HasBeenForwarded(context, child)))
                        {
                            context.FSM.DispatchEvent(context.CurrentEvent.Clone(), child, context);
                            child.Status = context.CurrentTransition.NextState.Code;
                        }
                    }
                }
                // Persisted even when Children is null.
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(father);
            }
        }
    }
}
