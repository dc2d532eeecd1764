/*
 * Returns the inverse of the refuse conditions. Both flags are false exactly when credits have a
 * value, the resource is in work, and the current calendar activity is not office hours.
 */
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    public class RefuseRejectValidation : TaskFsmTransitionValidation
    {
        public override TaskFsmTransitionState Validate(MTask task)
        {
            bool hasRefuses = MLApplication.MLInstance.ResourceModel?.Credits.HasValue == true
                && MLApplication.MLInstance.ResourceModel.IsInWork()
                && MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar?.CalendarActivity?.OfficeHour == false;

            return new TaskFsmTransitionState(!hasRefuses, !hasRefuses);
        }   
    }
}
