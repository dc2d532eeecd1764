/*
 * Accepts a task and starts work in one step. Reports must be fulfilled for status 130, then a
 * status-change request for 130 is built, completed and sent, and the local task status is set to
 * destinationStatus.
 */
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    public class ExecuteAcceptAndStartWorkAction : ExecuteChangeTaskStatusAction
    {
        protected override void Execute(MTask task, int destinationStatus, TaskFsmContext context, TaskFsmEvent evt)
        {
            var ds = 130;
            if (!MLApplication.MLInstance.ReportManager.AreReportFulfilled(task, (MOT.ViewModel.TaskStatus)ds))
            {
                throw new MOT.Managers.ReportException(EvviRel.AppBase.MApplication.Translate("NotAllReportsFilled", "Not all reports has been fullfilled"));
            }
            var cts = CreateRequest(task, ds);
            AddDecisionNodeRequest(task, cts);
            FillRequestInfos(cts, context, evt, task, ds);
            SendMessage(task, cts, evt);

            // Reached only if no step above threw.
            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskStatus(task, destinationStatus, null, context);
        }
    }
}
