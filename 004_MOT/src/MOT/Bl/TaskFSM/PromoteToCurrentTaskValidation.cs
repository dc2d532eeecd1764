/*
 * Validates promoting a scheduled task to current: the transition is enabled while the resource is
 * in work, and active only when further checks pass.
 */
using System;
using System.Linq;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;

namespace MOT.Bl.TaskFSM
{
    public class PromoteToCurrentTaskValidation : TaskFsmTransitionValidation
    {
        public override TaskFsmTransitionState Validate(MTask task)
        {
            TaskFsmTransitionState transitionState = new TaskFsmTransitionState();

            transitionState.Enabled = MLApplication.MLInstance.ResourceModel.IsInWork();

            bool isTransitionAllowed = this.IsTransitionAllowed(task);
            bool isSchedPartAllowed = this.IsSchedPartAllowed(task);

            // Active also needs a non-null task that differs from the active task and whose Id is
            // in ScheduledTasks; for example, an unscheduled task stays inactive even while in
            // work.
            transitionState.Active = isSchedPartAllowed && isTransitionAllowed && transitionState.Enabled && task != null
                && task != MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask
                && MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks.FirstOrDefault(t => t.Id == task.Id) != null;

            return transitionState;
        }

        [Obsolete("This method is obsolete. Seems to be wrong.")]
        protected virtual bool IsSchedPartAllowed(MTask task)
        {
            return true;
        }

        protected virtual bool IsTransitionAllowed(MTask currentTask)
        {
            MTask tmpUnfinishedTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
			// An existing active task blocks promotion unless its status is Acknowledged, and the
			// start-future-task grant is required too.
			return (tmpUnfinishedTask == null || tmpUnfinishedTask.Status == TaskStatus.Acknowledged.ToInt()) && MLApplication.MLInstance.UserGrants.CanENABLE_START_FUTURE_TASK(false);
        }
    }
}
