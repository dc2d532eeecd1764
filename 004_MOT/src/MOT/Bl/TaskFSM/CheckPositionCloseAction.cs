/*
 * Stops a transition while any task position is still open. It finds the first task with a
 * position whose State is not CLOSED: the task itself, or for a father, its children in order. It
 * then shows a warning to the user and throws an FSMActionException. The check is skipped when the
 * task has networks in the current state and one of them is active.
 */
using System.Linq;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class CheckPositionCloseAction : TaskFsmAction
    {

        /// <summary>
        /// Returns the Id of the first task with an open position, or null. A father's own
        /// positions are never examined, only those of its children.
        /// </summary>
        public virtual int? AllPositionClosed(MTask task)
        {
            if (!task.IsFather)
            {
                if (!AllTaskPositionsClosed(task))
                    return task.Id;
            }
            else
            {
                foreach (var child in task.Children)
                {
                    if (!AllTaskPositionsClosed(child))
                        return child.Id;
                }
            }
            return null;
        }

        protected virtual bool AllTaskPositionsClosed(MTask task)
        {
            // A task with no position list passes; an empty list also passes, because All returns
            // true for an empty sequence.
            if (task.Positions == null)
                return true;
            return task.Positions.All(pos => pos.State == MTaskPositionStateConstants.CLOSED);
        }


        public override void Execute(TaskFsmContext context)
        {
            // Both conditions are needed to skip the check; a network count above zero without an
            // active network still runs it.
            if (TaskNetworksStorage.Instance.CountNetworkOnCurrentState(context.Task) > 0)
            {
                if (context.Task.HasActiveNetwork)
                {
                    Log.Logger.info("CheckPositionCloseAction - Check for task id " + context.Task.Id + "skipped because active network exists");
                    return;
                }
            }

            int? notClosedPosTask = AllPositionClosed(context.Task);

            if (notClosedPosTask != null)
            {
                Log.Logger.info("CheckPositionCloseAction - One or more positionss were not closed in task " + notClosedPosTask);
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("CheckPositionCloseAction", "Waring"),
                    MApplication.Translate("CheckPositionCloseAction_message", "One or more positionss were not closed"),
                       EvviRel.AppBase.MessageType.Warn);

                throw new MOT.Bl.TaskFSM.Exceptions.FSMActionException("Error - CheckPositionCloseAction - One or more positionss were not closed", false, true);

            }

        }
    }
}
