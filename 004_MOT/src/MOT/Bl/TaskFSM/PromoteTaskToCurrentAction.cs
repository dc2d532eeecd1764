/*
 * Action that asks the service to promote a father or standalone task to current, passing the
 * transition's target state code and the current time. Child tasks and forwarded dispatches are
 * skipped.
 */
using System;
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using TaskStatus = MOT.ViewModel.TaskStatus;

namespace MOT.Bl.TaskFSM
{
    public class PromoteTaskToCurrentAction : TaskFsmAction
    {
        public PromoteTaskToCurrentAction(){}
        
        public override void Execute(TaskFsmContext context)
        {
            if (ForwardingInfo.IsForwarded(context)) { return; }
            if (context.Task.IsChild)
            {
                return;
            }

            // The calendar overload is used only for a PromoteToCurrentEvent that requests
            // calendar creation and has a calendar activity id; otherwise the plain call runs.
            if (context.CurrentEvent is PromoteToCurrentEvent ptce && 
                    ptce.CreateAndStartCalendar && ptce.CalendarActivityExternalId != null)
            {
                MLApplication.MLInstance.MonoService.PromoteToCurrentTask(context.Task.Id,
                        Transition.NextState.Code, 
                        ptce.CreateAndStartCalendar, 
                        ptce.CalendarActivityExternalId,
                        DateTime.Now);
            }
            else
            {
                MLApplication.MLInstance.MonoService.PromoteToCurrentTask(context.Task.Id,
                        Transition.NextState.Code,
                        DateTime.Now);
            }
        }
    }
}
