/*
 * Allows refusing a task when credits exist, the resource is in work and the current calendar
 * activity is not office hours.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using MOT.ContextMap;
using MOT.Model;
using MOT.ViewModel.Task;

namespace MOT.Bl.TaskFSM
{
    public class RefuseValidation : TaskFsmTransitionValidation
    {
        public override TaskFsmTransitionState Validate(MTask task)
        {
            bool hasRefuses = MLApplication.MLInstance.ResourceModel.Credits != null
                && MLApplication.MLInstance.ResourceModel.IsInWork()
                && MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar?.CalendarActivity?.OfficeHour == false;

            // A null Credits compares false. For example, Credits 3 against CreditForRefuse 5
            // leaves the first flag true but the second false.
            bool hasEnoughCredit = MLApplication.MLInstance.ResourceModel.Credits >= task.CreditForRefuse;

            return new TaskFsmTransitionState(
                hasRefuses,
                hasRefuses && hasEnoughCredit);
        }   
    }
}
