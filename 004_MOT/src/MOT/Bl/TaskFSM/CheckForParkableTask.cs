/*
 * Guards a park transition. It throws an FSMActionException if the task is not parkable, or if the
 * number of scheduled tasks already Parked has reached the MAX_PARKED_TASK parameter.
 */
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Storage;
using MOT.ViewModel;
using MOT.ViewModel.TaskList;
using System;
using System.Linq;

namespace MOT.Bl.TaskFSM
{
    public class CheckForParkableTask : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            if (!context.Task.Parkable)
            {
                throw new FSMActionException(MApplication.Translate("FxCheckForParkableTask.TaskNotParkable", "Task do not allow park!."), true, true);
            }

            string maximum = ParametersStorage.Instance.Get("MAX_PARKED_TASK");
            int mx = -1;
            // TryParse sets mx to 0 when the value is missing or not a number, and parkedTask >= 0
            // then always holds; only an explicit -1 removes the limit.
            int.TryParse(maximum, out mx);

            var tList = new MLTaskListType(0);
            int parkedTask = MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks.Count(t => t.Status == TaskStatus.Parked.ToInt());

            // With a limit of 3 and 3 tasks already parked, 3 >= 3 and the action throws.
            if (mx != -1 && parkedTask >= mx)
            {
                throw new FSMActionException(MApplication.Translate("FxCheckForParkableTask.TaskNotParkable", "Task not parkable!.Max number exceeded!"), true, true);
            }
        }
    }
}
