/*
 * Lists the fulfilled PDF reports of one task and opens a chosen report as a file. The constructor
 * stores the task and starts AddReports, which fills Reports in a background step from a query by
 * task id. OpenDocument looks the report up in that collection, fetches its attachment remotely in
 * the background and opens the returned file in the post step. OpenDocument therefore finds a
 * report only after loading has filled Reports.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using MOT.Sql.task;


namespace MOT.ViewModel.ResourceCalendar
{
    public class TaskWorkPDFOnlyReportsListOverviewViewModel : XViewModel
    {
        public static readonly string STACKMARK = "TaskWorkPDFOnlyReportsListOverview";

        public ObservableRangeCollection<QrFulfilledPDFReport> Reports { get; set; }

        public MTask MTask { get; set; }

        public TaskWorkPDFOnlyReportsListOverviewViewModel(MTask mTask)
        {
            MTask = mTask;
            Reports = new ObservableRangeCollection<QrFulfilledPDFReport>();
            AddReports();
        }

        protected virtual void AddReports()
        {
            MLApplication.MLInstance.Platform.ExecuteEvent(new EvviRel.AppBase.MEventHandler(null, (ev, param) =>
            {
                // The list is cleared first; an exception in the query leaves reports null, and
                // neither that nor an empty result calls Set, so in both cases Reports stays
                // empty.
                Reports.Clear();
                List<QrFulfilledPDFReport> reports = null;
                try
                {
                    reports = QrFulfilledPDFReport
                    .GetListSynchrounous<QrFulfilledPDFReport>(MTask.Id);
                }
                catch { }
                if (reports != null && reports.Any())
                {
                    Reports.Set(reports);
                }
                return EventResult.OK(null);
            }, null), null);
        }

        public override void AssignMenuCommands(XScreen xcs)
        { }

        public void OpenDocument(int reportId)
        {
            // Lookup is by ReportId among the reports already loaded; an unknown id is logged and
            // nothing is fetched.
            QrFulfilledPDFReport report = Reports.FirstOrDefault(x => x.ReportId == reportId);
            if (report == null)
            {
                Logger.error($"Report {reportId} not found");
                return;
            }
            MLApplication.MLInstance.Platform.ExecuteEvent(new EvviRel.AppBase.MEventHandler(null, (ev, param) =>
            {
                AttachmentHelper attachmentHelper = AttachmentHelper.Instance;
                // The file name is the report name plus .pdf, or the report id when the name is
                // null, so id 42 with no name gives 42.pdf; the HID comes from the loaded report.
                MAttachment mAttachment = new MAttachment()
                {
                    Id = reportId,
                    ClientQueryStreamCid = 10063,
                    CLIENTQUERYSTREAMHID = report.HID,
                    PathURL = (report.ReportName ?? report.ReportId.ToString()) + ".pdf"
                };
                // The attachment returned by the remote call replaces the request object, and its
                // PathURL and Body are what the post step opens.
                mAttachment = attachmentHelper.RemoteAttachmentCall(mAttachment);

                return EventResult.OK(mAttachment);
            }, (ev, param) =>
            {
                // load the doc -> open the doc
                MAttachment mAttachment = (MAttachment)param.ResultValue;
                MApplication.Instance.Platform.FileSystemService.OpenFile(mAttachment.PathURL, mAttachment.Body, null);
            }), null);
        }
    }
}
