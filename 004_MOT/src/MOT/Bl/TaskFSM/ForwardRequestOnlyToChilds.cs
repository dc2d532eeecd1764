using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using TaskStatus = MOT.ViewModel.TaskStatus;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// This action only forwards requests from father to child tasks. Child tasks and tasks with no children forwards are ignored.
    /// Even child requests won't get forwarded to parent tasks. Action is visitor pattern compliant for still BAD old code
    /// </summary>
    public class ForwardRequestOnlyToChilds : TaskFsmAction
    {
        public bool UpdateTaskIdDB {get;set;} = true;

        /// <summary>
        /// Only an unforwarded father dispatches, so a child reached by propagation never sends the
        /// event on.
        /// </summary>
        public override void Execute(TaskFsmContext context)
        {
            if (ForwardingInfo.IsForwarded(context)) { return; }
            if (!context.Task.IsFather) { return; }

            //assuming father is from context.Task (DEPENDENCY INVERSION: one of the paths you are not implementing Visitor pattern correctly!)
            var father = context.Task;
            ForwardingInfo.Forward(context, true);
            // Iterates a copy because dispatching to a child may remove it from Children.
            foreach (var child in new List<MTask>(context.Task.Children))
            {
                if (ForwardingInfo.HasBeenForwarded(context, child)) continue;
                // Skips children removed from the package by an earlier dispatch in this loop.
                if (context.Task.Children.FirstOrDefault(x => x.Id == child.Id) == null) continue; // child wass removed while promoting...
                if (((TaskStatus)child.Status).IsFinal()) continue; // child was removed while promoting...
                Log.Logger.info("transition package propagation from task id: " + context.Task.Id + " to " + child.Id);

                //always with new context (NOT only for client - it is assumed that this is a implicit requirement of the state machine)
                var childContext = context.Clone();
                // Child contexts get no completion callback, so the parent's callback runs once
                // only.
                childContext.OnTransitionDone = null;
                context.FSM.DispatchEvent(context.CurrentEvent.Clone(), child, childContext);

            }
            // The father is persisted after all children have been dispatched.
            if (UpdateTaskIdDB) MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(father);
        }
    }
}
