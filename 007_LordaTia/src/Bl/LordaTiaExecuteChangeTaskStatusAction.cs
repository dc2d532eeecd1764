/*
 * Wraps the base status change for LordaTia tasks. It records the total report count on the task
 * before the change. On a move from InWork to Completed, it then resets the task's Sirias report
 * and every country SAR report for that transition to not fulfilled and stores each one again.
 */
using MOT.Bl.TaskFSM;
using System;
using EvveTra.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes;
using EvviRel.AppBase;
using MOT;
using EvviRel.AppBase.X;
using EvveTra.Helpers;
using MOT.ViewModel.Report;
using MOT.Model;
using MOT.Communication.Datatypes.Sync;
using MOT.ViewModel;
using MOT.Communication.Datatypes.Report;

namespace LordaTia.Bl
{
    class LordaTiaExecuteChangeTaskStatusAction : ExecuteChangeTaskStatusAction
    {

        protected override void Execute(MTask task, int destinationStatus, TaskFsmContext context, TaskFsmEvent evt)
        {
            
            // The status is read before base.Execute, so the checks below use the status the task
            // had when the transition started.
            var currentStatus = context.Task.Status;

            // Non-LordaTia tasks skip the whole status change, including the base logic.
            if (!(task is MWCTaskSe wcTask)) return;
            // The report count is set before the base change, which may alter the task's
            // reports.
            wcTask.ReportsCount = (wcTask.ClosedTaskReportInfo?.Count ?? 0) + wcTask.Reports.Count;
            // For example, 2 closed report infos and 3 reports give a ReportsCount of 5.
            base.Execute(task, destinationStatus, context, evt);

            // Reports are reset only for this one transition; all other moves keep their reports
            // as they are.
            if (currentStatus == (int)TaskStatus.InWork && destinationStatus == (int)TaskStatus.Completed)
            {
                var reports = MLApplication.MLInstance.ReportManager.FindAll(task.Id, null, null, null, currentStatus,
                    destinationStatus, task.TaskAllocId);

                foreach (MTaskReport mTaskReport in reports)
                {
                    // Report types not listed here are left unchanged.
                    switch (mTaskReport.Type)
                    {
                        case (int)ReportType.SARCH:
                        case (int)ReportType.SiriasReport:
                        case (int)ReportType.SARBE:
                        case (int)ReportType.SARNL:
                        case (int)ReportType.SARDE:
                        case (int)ReportType.SARAT:
                        case (int)ReportType.SARFR:
                            mTaskReport.Status = (int)MReport.ReportStatus.NotFullfiled;
                            MLApplication.MLInstance.ReportManager.Store(mTaskReport, 0, currentStatus, destinationStatus);
                            break;

                    }
                }
            }
        }
    }
}
