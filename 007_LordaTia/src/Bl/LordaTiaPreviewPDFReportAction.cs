/*
 * Holds a task state transition until a report preview has been sent. On a first pass it looks up
 * one report for the current transition, sends it through the EvveTra service and throws to stop
 * the transition. A later pass with PreviewConfirmed set clears the flag and lets the transition
 * go on.
 */
using System;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Bl.TaskFSM;
using EvveTra.Communication.Datatypes.Task;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Report;
using MOT;
using MOT.Managers;
using EvveTra;

namespace LordaTia.Bl
{
    internal class LordaTiaPreviewPDFReportAction : TaskFsmAction {

        public override void Execute(TaskFsmContext context) {
            MWCTaskSe mwctask = context.Task as MWCTaskSe;
            // The flag is reset, so each confirmation lets only one pass through and the next run
            // starts a new preview.
            if (mwctask.PreviewConfirmed == true) {
                mwctask.PreviewConfirmed = false;
                return;
            }
            // Type 175 reports come before type 185 reports, and Take(1) keeps only the first
            // match, so at most one report is sent.
            List<MTaskReport> allTaskReports = MLApplication.MLInstance.ReportManager.FindAllEntityReports(mwctask.Id, TBReportStorageEntry.EntityType.Task, 175, context.CurrentTransition.State.Code, context.CurrentTransition.NextState.Code, null, null, context.Task.TaskAllocId).Cast<MTaskReport>().Concat(MLApplication.MLInstance.ReportManager.FindAllEntityReports(context.Task.Id, TBReportStorageEntry.EntityType.Task, 185, context.CurrentTransition.State.Code, context.CurrentTransition.NextState.Code, null, null, context.Task.TaskAllocId).Cast<MTaskReport>()).Take(1).ToList();
            if (allTaskReports.Count == 0) {
                return;
            }
            WCReportResultHandler resultHandler = new WCReportResultHandler() {
                Task = mwctask,
                Event = context.CurrentEvent
            };

            EvveTraApplication.EvveTraInstance.MonoServiceEvveTra.SendReportWithIds(resultHandler, mwctask.Id, allTaskReports, DateTime.Now);
            // Throwing stops the transition here.
            throw new FSMActionException("Waiting preview", false, false);
        }
    }
}
