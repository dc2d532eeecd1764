/*
 * Opens the active task screen, calling directly on the UI thread and otherwise queuing the call
 * there; the inherited RemoveTaskAction behavior is not run.
 */
using EvviRel.AppBase;

namespace MOT.Bl.TaskFSM
{
    public class OpenActiveTaskAction : RemoveTaskAction
    {
        public override void Execute(TaskFsmContext context)
        {
            if (MApplication.Instance.Platform.IsUIThread())
            {
                MLApplication.MLInstance.OpenActiveTask();
            }
            else
            {
                MApplication.Instance.PostponeExecuteInUI(() => 
                    MLApplication.MLInstance.OpenActiveTask(), null);
            }
        }
    }
}
