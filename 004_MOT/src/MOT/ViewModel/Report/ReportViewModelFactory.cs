/*
 * Defines the factory contract for building a task report view model from a task, template,
 * report, sequence and state machine event.
 */
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Report.FormReport;

namespace MOT.ViewModel.Report
{
    public abstract class ReportViewModelFactory
    {
        public abstract BaseTaskReportViewModel CreateTaskReportViewModel(MTask t, MReportTemplate taskReportTemplate, MTaskReport taskReport, int sequence, TaskFsmEvent tevt);
    }
}
