/*
 * Marks as not fulfilled every report of the task whose template belongs to a different transition
 * than the one now running. Each changed report is stored under its own template's source and
 * destination status.
 */
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using System.Linq;
using System.Threading.Tasks;


namespace LordaTia.Bl
{
    class LordaTiaInvalidateReportsAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            var task = context.Task;
            var destinationStatus = context.CurrentTransition.NextState.Code;
            // Templates are keyed by id so each report can find its own template.
            var templates = task.Reports.ToLookup(template => template.EntityTemplReportTemplId);

            // All reports of the task and allocation are fetched, whatever their statuses.
            var reports = MOT.MLApplication.MLInstance.ReportManager.FindAll(
                task.Id, null, null, null, null, null, task.TaskAllocId);

            foreach (var report in reports)
            {
                var template = templates[report.EntityTemplReportTemplId].SingleOrDefault();

                // A report is kept only when both the current state and the target state match its
                // template.
                if (context.CurrentTransition.State.Code != template.SourceStatus ||
                    destinationStatus != template.DestinationStatus)
                {
                    report.Status = (int)MOT.Communication.Datatypes.Report.MReport.ReportStatus.NotFullfiled;
                    MOT.MLApplication.MLInstance.ReportManager.Store(report, 0 , template.SourceStatus, template.DestinationStatus);
                }

            }

        }
    }
}
