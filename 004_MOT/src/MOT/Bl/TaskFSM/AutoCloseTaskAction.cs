/*
 * Lets a completed task close without asking for report confirmation. When the task allows
 * auto-close and no reports are due for the move to Closed, it sets ReportsConfirmed on the
 * current FSM event. It returns early and changes nothing if the trip home is both allowed and
 * enabled for Closed, if decisions are pending (only when CheckDecision is set), or if the task is
 * not Completed. Father tasks are checked against their packet reports, and other tasks against
 * the reports for the Completed-to-Closed step.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using MOT.ViewModel;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Decision;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class AutoCloseTaskAction : TaskFsmAction
    {

        /// <summary>
        /// When false, pending decisions on the task's decision node no longer stop the auto-close.
        /// </summary>
        public bool CheckDecision { get; set; } = true;

        public override void Execute(TaskFsmContext context)
        {
            if (ResourceTripStatusHepler.Instance.StartTripToHomeAllowed(context.Task, MOT.ViewModel.TaskStatus.Closed) && MLApplication.MLInstance.ReportManager.IsTripToHomeEnabled(MOT.ViewModel.TaskStatus.Closed))
            {
                Log.Logger.info($"AutoCloseTaskAction: AutoCloseIfNoReports Skipped (Travel home enabled!) :{context.Task.AutoCloseIfNoReports} Task: {context.Task.Id} IsFather: {context.Task.IsFather} ");
                return;

            }
            

            MOT.Communication.Datatypes.Decision.MDecisionNode decisionNode = context.Task.DecisionNode;
            // The comparison is true only when a node exists and has decisions; a null node yields
            // null, which does not equal false.
            if (CheckDecision && (decisionNode?.Decisions.IsNullOrEmpty() == false))
            {
                Log.Logger.info($"AutoCloseTaskAction: Skipped (Decision to take!) :{context.Task.AutoCloseIfNoReports} Task: {context.Task.Id} IsFather: {context.Task.IsFather} ");
                return;

            }

            List<Communication.Datatypes.Report.MReportTemplate> reports;

            if (context.Task.Status != MOT.ViewModel.TaskStatus.Completed.ToInt())
            {
                return;
            }

            reports = context.Task.IsFather
                ? TaskUtils.GetPacketReportsForStatusTransition(context, MOT.ViewModel.TaskStatus.Closed, null)
                : TaskUtils.GetReportsForStatusTransition(context.Task, MOT.ViewModel.TaskStatus.Completed, MOT.ViewModel.TaskStatus.Closed, null);
            Log.Logger.info($"AutoCloseTaskAction: AutoCloseIfNoReports:{context.Task.AutoCloseIfNoReports} Task: {context.Task.Id} IsFather: {context.Task.IsFather} Reports: {reports != null && reports.Any()} ");
            if (context.Task.AutoCloseIfNoReports)
            {
                // A null list and an empty list both count as no reports.
                if (reports == null || !reports.Any())
                {
                    context.CurrentEvent.ReportsConfirmed = true;
                }
            }
        }
    }
}
