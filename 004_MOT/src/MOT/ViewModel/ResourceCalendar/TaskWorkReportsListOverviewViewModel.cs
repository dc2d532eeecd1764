/*
 * Shows the fulfilled reports of one task, grouped under their report templates, and opens a
 * chosen report's summary or its PDF. The constructor stores the task and the selected calendar
 * item, fills Reports and subscribes to task storage notifications, and Dispose removes that
 * subscription. Each notification that names this task can rebuild the list through AddReports.
 * OnReportClick marks the chosen template's fields for summary display, returns navigation to the
 * STACKMARK marker, then opens the summary. OpenDocument fetches the report as an attachment
 * inside a platform event and opens the returned body as a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using MOT.Model;
using MOT.Sql.calendar;
using MOT.ViewModel.Report;

namespace MOT.ViewModel.ResourceCalendar
{
    public class TaskWorkReportsListOverviewViewModel : XViewModel
    {
        /// <summary>
        /// OnReportClick passes this marker to BackToPreviousMarker, which returns navigation to it
        /// before the report view opens.
        /// </summary>
        public static readonly String STACKMARK = "TaskWorkReportsListOverview";
        public MTask MTask { get; protected set; }
        public ObservableRangeCollection<MReportTemplate> Reports { get; set; }
        public ICalendarItem CalendarItem { get; set; }

        public TaskWorkReportsListOverviewViewModel(MTask mTask)
        {
            MTask = mTask;
            CalendarItem = MLApplication.MLInstance.MOTModel.TaskModel.SelectedCalendarItem;

            // When the task or its report list is missing, Reports stays null and no storage
            // subscription is made.
            if (MTask == null || MTask.Reports == null)
                return;

            Reports = new ObservableRangeCollection<MReportTemplate>();
            AddReports();

            // Dispose removes this handler.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageEventNotification;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The null-conditional chain lets Dispose run even when the application or its model
            // is already gone.
            if (MLApplication.MLInstance?.MOTModel?.TaskModel != null)
            {
                MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnStorageEventNotification;
            }
        }

        private void OnStorageEventNotification(object sender, TaskStorageEvent e)
        {
            // The event's TaskId is a collection, so the list is rebuilt only when it contains
            // this task's Id. A closed task is rebuilt only if it is not partial and
            // FindTaskOrChildById still finds it. Tasks in any other status are always rebuilt.
            if (e.TaskId.Contains(MTask.Id)) 
            {
                var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskOrChildById(MTask.Id);

                if (MTask.Status == TaskStatus.Closed.ToInt())
                {
                    if (!MTask.PartialTask && task != null)
                    {
                        AddReports();
                    }
                }
                else
                {
                    AddReports();
                }
            }
        }

        protected virtual void AddReports()
        {
            Reports?.Clear();

            // Templates are gathered in a separate list and written into Reports in one step at
            // the end.
            var l = new List<MReportTemplate>();
            foreach (MReportTemplate r in GetReports())
            {
                if (r.FulfilledReports != null && r.FulfilledReports.Count != 0)
                {
                    // The filtered and sorted reports are written into the copy r2, so the
                    // template r is not changed.
                    var r2 = Cloner.Clone(r);
                    var fr = GetFulfilledReports(r);

                    // A template is dropped when every one of its reports is filtered out. For
                    // example, three reports that each have no entries and no FormReport leave
                    // nothing to list.
                    if (fr.Any())
                    {
                        r2.FulfilledReports.Clear();
                        r2.FulfilledReports.AddRange(fr);
                        l.Add(r2);
                    }
                }
            }

            Reports.Set(l);
        }
        
        protected virtual IEnumerable<object> GetReports()
        {
            // Templates sort by ShowSequence, and ReportTemplateId breaks ties. The result is
            // typed as objects and cast back in AddReports' foreach.
            return MTask.Reports.OrderBy(r => r.ShowSequence).ThenBy(r => r.ReportTemplateId).ToList();
        }

        protected virtual List<MReport> GetFulfilledReports(MReportTemplate report)
        {
            // A report is kept when it has at least one entry or has a FormReport. Kept reports
            // are ordered oldest first by CreationTimeStamp.
            return report.FulfilledReports.Where(fulfilledReport => (fulfilledReport.Entries != null && fulfilledReport.Entries.Any()) || fulfilledReport.FormReport != null).OrderBy(r => r.CreationTimeStamp).ToList();
        }

        /// <summary>
        /// This screen adds no menu commands.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
        }

        /// <summary>
        /// Sets CutomerSummary on every field of every metareport screen. A missing configuration
        /// or screen list leaves the template unchanged.
        /// </summary>
        protected void ForceToShowMetareportSummary(ref MReportTemplate tr)
        {
            if (tr == null || tr.MetareportConfiguration == null || tr.MetareportConfiguration.ScreenList == null)
            {
                return;
            }

            foreach (var screen in tr.MetareportConfiguration.ScreenList)
            {
                if (screen.FieldList != null)
                {
                    foreach (var field in screen.FieldList)
                    {
                        field.CutomerSummary = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes the summary mark into every non-null field of each form report that the
        /// template's fulfilled reports carry.
        /// </summary>
        protected void ForceToShowFormReportSummary(ref MReportTemplate tr)
        {
            if (tr == null || tr.FormReportTemplate == null)
            {
                return;
            }

            foreach (var fulfilledReport in tr.FulfilledReports)
            {
                if (fulfilledReport.FormReport != null)
                {
                    foreach (var formScreen in fulfilledReport.FormReport.Screens)
                    {
                        if (formScreen.Fields != null)
                        {
                            foreach (var f in formScreen.Fields)
                            {
                                if (f != null)
                                {
                                    f.Mark = "{ExternalSummary: true}";
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A value of -1 means nothing was selected, and any negative index does nothing.
        /// reportsIndex selects from Reports, and fulfilledReportsIndex selects from that
        /// template's filtered FulfilledReports.
        /// </summary>
        public void OnReportClick(int fulfilledReportsIndex = -1, int reportsIndex = -1)
        {
            if (fulfilledReportsIndex < 0 || reportsIndex < 0)
            {
                return;
            }
            
            var tr = Reports[reportsIndex];
            
            // These calls change the listed template objects themselves, so the marks stay until
            // AddReports rebuilds the list.
            this.ForceToShowFormReportSummary(ref tr);
            this.ForceToShowMetareportSummary(ref tr);
            
            var fr = tr.FulfilledReports[fulfilledReportsIndex];
            var rc = new ReportContext(MTask, tr, fr, 0, -1, -1, MTask.TaskAllocId);
            
            XApplication.Instance.BackToPreviousMarker(STACKMARK, true, null, true);

            var reportViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateReportViewModel(rc, true);
            // The view model is marked as a history report before its summary opens.
            reportViewModel.HistoryReport = true;
            this.OpenSummary(reportViewModel);
        }

        protected virtual void OpenSummary(BaseReportViewModel viewModel)
        {
            if (viewModel == null)
            {
                //no summary
                return;
            }

            // When no summary view is visible for the report, a translated warning is shown
            // instead.
            if (viewModel.IsSummaryVisible())
            {
                viewModel.OpenSummaryView();
            }
            else
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                    MApplication.Translate("ReportSummaryViewNotDefined", "taskReport Summary View is not defined"));
            }
        }

        public void OpenDocument(int reportId)
        {
            // The search covers only the fulfilled reports currently listed in Reports, across all
            // templates.
            var report = Reports.SelectMany(x => x.FulfilledReports).FirstOrDefault(x => x.Id == reportId);
            if (report == null)
            {
                Logger.error($"Report {reportId} not found");
                return;
            }
            
            // The first delegate runs the remote attachment call and wraps its result in
            // EventResult.OK. The second delegate reads that result as ResultValue and opens its
            // Body under the name rep plus the id plus .pdf, for example rep42.pdf for id 42.
            MLApplication.MLInstance.Platform.ExecuteEvent(
                new MEventHandler(null,
                    delegate(MEvent ev, EventResult r)
                    {
                        var result= AttachmentHelper.Instance.RemoteAttachmentCall(new MAttachment()
                        {
                            Id = reportId,
                            ClientQueryStreamCid = 10063,
                            CLIENTQUERYSTREAMHID = report.Hid,
                        });
                        
                        return EventResult.OK(result);
                    },
                    delegate(MEvent ev, EventResult r)
                    {
                        var attachment = (MAttachment) r.ResultValue;
                        MApplication.Instance.Platform.FileSystemService.OpenFile("rep" + reportId + ".pdf", attachment.Body);
                    }));
            
        }
    }
}
