/*
 * Task state machine action that removes a child task from its package through the task model, but
 * only when the child is reached directly rather than by forwarding. Any failure is logged and
 * rethrown.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM.Exceptions;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class IfChildRemoveFromPackage : TaskFsmAction
    {
        public int ActionTypePropagation { get; set; }

        public override void Execute(TaskFsmContext context)
        {
            if (ForwardingInfo.IsForwarded(context)) { return; }

            // Navigation back to the package overview is queued on the UI thread for father and
            // child tasks alike, before the removal runs.
            MApplication.Instance.PostponeExecuteInUI(() => 
                XApplication.Instance.BackToPreviousMarker("/task/package/PackageOverview.html", true), null);
            
            if (context.Task.IsChild)
            {
                Log.Logger.info("Remove child " + context.Task.Id);
                try
                {
                    MLApplication.MLInstance.MOTModel.TaskModel.RemoveTaskFromPackage(context, ActionTypePropagation, true);
                }
                catch (System.Exception e)
                {
                    Log.Logger.error(e);
                    throw;
                }
                Log.Logger.info("Removed child");
            }
        }
    }
}
