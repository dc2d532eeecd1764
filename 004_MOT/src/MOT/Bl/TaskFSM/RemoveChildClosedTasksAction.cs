/*
 * Prunes closed children from a task family after a transition, and skips forwarded contexts.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.ContextMap;
using MOT.Model;
using MOT.ViewModel;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Resourcecalendar;

namespace MOT.Bl.TaskFSM
{
    public class RemoveChildClosedTasksAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            if (ForwardingInfo.IsForwarded(context))
            {
                return;
            }

            MTask childTask = context.Task;

            if (childTask == null)
            {
                return;
            }

            // For a child task, the father's list is pruned, so its siblings are cleaned as well.
            if (childTask.IsChild)
            {
                childTask = childTask.Father;
            }

            if (childTask.Children == null)
            {
                return;
            }

            // For example, children Closed, InWork and Closed leave only the InWork child; the
            // pruned task is then pushed back to the task model.
            childTask.Children.RemoveAll(x => x.Status == TaskStatus.Closed.ToInt());
            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(childTask);
        }
    }
}
