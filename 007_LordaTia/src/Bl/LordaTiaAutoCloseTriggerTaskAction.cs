/*
 * Closes a task automatically by feeding a close event back into the task state machine. The
 * dispatch is postponed to the UI thread, so it runs after the current action has returned rather
 * than inside it.
 */
using EvviRel.AppBase;
using MOT;
using MOT.Bl.TaskFSM;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Storage;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using MOT.ViewModel;
using System.Collections.Generic;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Task;
using LordaTia.ViewModel.CustomFeatures;
using LordaTia.ViewModel.Task;

namespace LordaTia.Bl
{
    class LordaTiaAutoCloseTriggerTaskAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            MLApplication.MLInstance.PostponeExecuteInUI(
                () =>
                {
                    var task = context.Task;
                    var fsm = context.FSM;
                    var closeEvent = new CloseEvent();
                    // The event is flagged as confirmed by the user before it is dispatched for
                    // the task taken from the context.
                    closeEvent.UserConfirmed = true;
                    fsm.DispatchTaskEvent(closeEvent, task);
                }
            );
        }

        /// <summary>
        /// Asks TaskUtils for the report templates tied to moving the task from its current status
        /// to destinationStatus; it is virtual so a subclass can supply a different set.
        /// </summary>
        protected virtual List<MReportTemplate> GetTaskReports(MTask task, TaskStatus destinationStatus)
        {
            List<MReportTemplate> taskReports =
                TaskUtils.GetReportsForStatusTransition(task, (TaskStatus)task.Status, destinationStatus);
            return taskReports;
        }

    }
}
