/*
 * Shows one activity-report row and offers two menu commands on it, each split into a background
 * step and a post step, with the background result reaching the post step through
 * EventResult.ResultValue. Execute fetches the decisions for the row's node in the background. Its
 * post step then opens a decision screen. Report loads the row's stored report entries in the
 * background. Its post step wraps them with a template and a task and hands them to the report
 * manager for display.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.reportactivities;
using MOT.ViewModel.Report;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.ActivityReport
{
    internal class ActivityReportDetails : XViewModel
    {
        /// <summary>
        /// Navigation marker of this screen; the execute post step trims the back stack to it
        /// before pushing the decision screen, and the list view model creates this screen with the
        /// same value.
        /// </summary>
        public const string StackMark = "/resource/ActivityReportDetails.html";

        /// <summary>
        /// The selected list row; every handler reads its ids (TASKID, TASKREPORTID, NODEID) from
        /// it.
        /// </summary>
        public QrReportActivities ActivityReport { get; protected set; }

        /// <summary>
        /// Column definitions received from the list view model; the list instance is shared with
        /// it, not copied.
        /// </summary>
        public List<MLOVEntry> Columns { get; set; }

        #region Commands

        private MMenuCommand executeMi = new MMenuCommand(MApplication.GuiTranslate("ActivityReportDetails.Execute", "Execute"));
        private MMenuCommand viewReportMi = new MMenuCommand(MApplication.GuiTranslate("ActivityReportDetails.ViewReport", "Report"));

        #endregion


        public ActivityReportDetails(QrReportActivities listItem, List<MLOVEntry> entries)
        {
            ActivityReport = listItem;
            Columns = entries;

            // Each command runs its Background handler first and then passes that EventResult to
            // its Post handler as backResult.
            executeMi.OnEvent.OnEventPost = OnExecuteDecisionNodePost;
            executeMi.OnEvent.OnEventBackground = OnExecuteDecisionNodeBack;


            viewReportMi.OnEvent.OnEventBackground = OnViewReportBack;
            viewReportMi.OnEvent.OnEventPost = OnViewReportPost;
        }

        private void OnViewReportPost(MEvent ev, EventResult backResult)
        {
            // Receives the entries that OnViewReportBack returned for TASKREPORTID.
            List<QrTaskReport> reportDataList = backResult.ResultValue as List<QrTaskReport>;

            var rt = new MReportTemplate
            {
                ReportType = ActivityReport.REPORTTYPEVALUE,
                ReportTitle = ActivityReport.REPORTTYPE
            };

            var task = new MTask { Id = ActivityReport.TASKID };

            // The report is always built with status Fullfilled, and each loaded row is mapped
            // field by field into an MReportEntry.
            var currentReport = new MReport
            {
                Name = ActivityReport.TASKREPORTDESCRIPTION,
                Status = (int)MReport.ReportStatus.Fullfilled, // SAVED
                EntityID = ActivityReport.TASKID,
                Entries = reportDataList.Select(e => new MReportEntry
                {
                    Category = e.Category,
                    Fieldname = e.FieldName,
                    Fieldvalue = e.FieldValue,
                    Sequence = e.Sequence,
                    Subsequence = e.SubSequence
                }).ToList()
            };

            // SourceStatus and DestinationStatus come from the template just built, which sets
            // only its type and title.
            var context = new ReportContext(task, rt, currentReport, 0, rt.SourceStatus, rt.DestinationStatus, task.TaskAllocId);

            // Non ci aspettiamo che rispondano, è update "presentational"
            MLApplication.MLInstance.ReportManager.ShowReportView(context);
        }

        /// <summary>
        /// Runs in the background, so the synchronous query does not run in the UI step; the list
        /// is returned as the result value.
        /// </summary>
        private EventResult OnViewReportBack(MEvent ev, EventResult preResult)
        {
            //Load the report to show
            var reportDataList = QrTaskReport.GetListSynchrounous<QrTaskReport>(ActivityReport.TASKREPORTID);

            return EventResult.OK(reportDataList);
        }

        /// <summary>
        /// Runs in the background; the decisions for this row's node become the result for
        /// OnExecuteDecisionNodePost.
        /// </summary>
        private EventResult OnExecuteDecisionNodeBack(MEvent ev, EventResult preResult)
        {
            var decisions =  MLApplication.MLInstance.MonoService.GetDecisionForNode(ActivityReport.NODEID);
            return EventResult.OK(decisions);
        }

        private void OnExecuteDecisionNodePost(MEvent ev, EventResult backResult)
        {
            // The direct cast expects the back step to have returned a List<MDecision>.
            var dVm = new DecisionNodeViewModel((List<MDecision>)backResult.ResultValue, ActivityReport.NODEID);

            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/nodedecisions/NodeDecisions.html", dVm, "/nodedecisions/NodeDecisions.html");

            // We navigate backgbar first
            XApplication.Instance.BackToPreviousMarker(StackMark, true);

            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Adds Execute before Report in the screen menu.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(executeMi);
            xcs.AddMenuElement(viewReportMi);
        }
    }
}
