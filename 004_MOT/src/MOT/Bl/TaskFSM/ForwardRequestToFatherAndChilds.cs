/*
 * Task state machine action that propagates the current event across a task package in both
 * directions. For a father, it checks with the tasks model that the status change may propagate.
 * It then marks the context as forwarded, dispatches cloned events to each not-yet-forwarded child
 * whose status equals the transition's source code, and saves the father; an aborted event raises
 * an FSMException. For a child, it dispatches a cloned event to its father unless forwarding
 * already happened, the father already holds the target status with no onward transition for this
 * event, or the propagation check fails.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class ForwardRequestToFatherAndChilds : TaskFsmAction
    {

        public int ActionType { get; set; }

        public bool Mixed { get; set; }

        public override void Execute(TaskFsmContext context)
        {
            Log.Logger.info("start transition package propagation on Task#" + context.Task.Id);

            // nextState holds the transition's source state code and state holds its target code;
            // the checks below use them in that sense.
            var nextState = context.CurrentTransition.State.Code;
            var state = context.CurrentTransition.NextState.Code;

            if (context.Task.IsFather)
            {
                // With Mixed set, a father reached through forwarding stops here; without it, the
                // father propagates even when forwarded.
                if (Mixed && ForwardingInfo.IsForwarded(context))
                {
                    Log.Logger.info("Nothing to do because Father, Mixed and Forwarded.");
                    return;
                }
                
                Log.Logger.info("Start to propagate from father to children...");
                if (!TasksModel.IsStatusPropagableToFather(nextState, state, context.Task, ActionType))
                {
                    Log.Logger.info("Unable to propagate status from father to children...");
                    throw new FSMException("Unable to propagate status from father to children...");
                }

                var father = context.Task;

                var children = context.Task.Children;

                if(children != null)
                {
                    //create a safe copy of the list
                    var childrenToBeProcessed = children.ToList();
                    ForwardingInfo.Forward(context, true);
                    foreach (var child in childrenToBeProcessed)
                    {
                        Log.Logger.info("Child " + child.Id);
                        if (ForwardingInfo.HasBeenForwarded(context, child))
                        {
                            Log.Logger.info("Skipped! Already Forwarded!");
                            continue;
                        }
                        if (child.Status == nextState)
                        {
                            // Children receive this same context rather than a clone, so
                            // attributes set during one child's dispatch are seen by the following
                            // iterations.
                            context.FSM.DispatchEvent(context.CurrentEvent.Clone(), child, context);
                        }

                        if (context.CurrentEvent.Aborted)
                        {
                            throw new FSMException("Unable to propagate one FSM Action to a child...");
                        }
                    }
                }
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(father);
            }
            else if (context.Task.IsChild) 
            {
                if (ForwardingInfo.IsForwarded(context))
                {
                    Log.Logger.info("Nothing to do because Child and Forwarded.");
                    return;
                }
                var father = context.Task.Father;
                if (ForwardingInfo.HasBeenForwarded(context, father))
                {
                    return;
                }
                Log.Logger.info("Start to propagate from child to father " + father.Id + " in state " + father.Status);
                // Skips forwarding when the father is already in the target state and that state
                // has no transition for this event name.
                if (father.Status == state && context.CurrentTransition.NextState.GetTransitionByTriggerEvent(context.CurrentEvent.Name) == null) { return; }

                //if status is going to change in father and the action is not propagable
                //do not forward
                if (!TasksModel.IsStatusPropagableToFather(state, father, context.Task, ActionType))
                {
                    return;
                }
                // Records the child in the forwarding info before the father is dispatched with
                // the same context.
                ForwardingInfo.Forward(context, false);
                context.FSM.DispatchEvent(context.CurrentEvent.Clone(), father, context);
            }
        }
    }
}
