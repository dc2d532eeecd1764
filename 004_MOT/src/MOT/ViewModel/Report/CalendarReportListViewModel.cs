/*
 * Drives the report list for a resource calendar. The constructor turns every filled instance of
 * the calendar's report templates into a FilledReports row, newest first, and adds a hidden "Send
 * Reports" menu command. Selecting a row asks the server, when online, whether the calendar still
 * exists before the base selection runs. Opening a filled report goes through a confirm dialog and
 * then a three-stage event: pick the instance, sync its form if needed, and open its summary.
 * Sending submits every fulfilled report stored for the status pair 0/0, then refreshes the
 * counter, removes the stored entries and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Sync;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Managers;
using MOT.Sql.calendar;
using MOT.Storage;
using MOT.ViewModel.ResourceCalendar;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Report
{
    public class CalendarReportListViewModel : ReportListViewModel
    {
        public Action<List<MReportTemplate>> OnSent;

        public MMenuCommand SendReportsCommand { get; private set; }
        
        /// <summary>
        /// The constructor's entity cast to a calendar. It is null when the entity is another type,
        /// and most members below dereference it.
        /// </summary>
        protected MResourceCalendar ResourceCalendar = null;

        public CalendarReportListViewModel(IReportableEntity entity, List<MReportTemplate> reportTemplates, int srcStatus, int dstStatus) : base(entity, reportTemplates,srcStatus, dstStatus)
        {
            ResourceCalendar = entity as MResourceCalendar;

            SendReportsCommand = new MMenuCommand(MApplication.GuiTranslate("Send Reports", "Send Reports"), null);
            // The command's own pre stage only asks for confirmation. The sending itself runs in
            // OnSendReportsBack and OnSendReportsPost.
            SendReportsCommand.OnEvent.OnEventPre = OnSendReportsPre;
            SendReportsCommand.IsVisible = false;

            // Each fulfilled instance becomes one row named after its template. For example,
            // templates with 2 and 1 filled instances give 3 rows, and templates without instances
            // add none.
            if (ResourceCalendar.Reports != null)
            foreach (var r in ResourceCalendar.Reports)
            {
                if (r.FulfilledReports != null && r.FulfilledReports.Any())
                {
                    foreach (var filledRep in r.FulfilledReports)
                    {
                        FilledReports.Add(new FilledReport
                        {
                            Id = filledRep.Id,
                            Name = r.ReportTitle,
                            StoredOnServer = filledRep.SavedOnServer,
                            CreationTimeStamp = filledRep.CreationTimeStamp,
                            DocumentAvailable = filledRep.DocumentAvailable
                        });
                    }
                }
            }

            // OpenFilledReport and OpenDocument take indexes into this sorted list, so the order
            // must not change after this point.
            FilledReports = FilledReports.OrderByDescending(r => r.CreationTimeStamp).ToList();

            // Runs last because the send command's visibility depends on ResourceCalendar, which
            // is set above.
            UpdateMenuVisibilities();
        }

        public override void OnReportRowSelected(ReportInstanceRow row)
        {
            //Clone calendar id
            int calendarId = row.Context.Entity.Id;
            // The first delegate's EventResult is handed to the second as evRes, which carries the
            // existence flag.
            MEventHandler checkCalendar = new MEventHandler(
                (ev, evRes) =>
                {
                    bool calendarExists = true;
                    
                    // When offline, or when the entity is not a calendar, calendarExists stays
                    // true and selection goes ahead without a server check.
                    if (MLApplication.MLInstance.MainCommunicationManager?.Status == CommunicationManager.ConnectionStatus.Online && row.Context.Entity is MResourceCalendar) 
                    {
                        var calendarCheck = QrCalendarCheck.GetListSynchrounous<QrCalendarCheck>(calendarId);

                        // A null query result makes the lifted comparison false, so the calendar
                        // counts as missing. Otherwise it exists when the returned flag is above
                        // 0.
                        calendarExists = calendarCheck?.First()?.CalendarExists > 0;
                    }

                    return EventResult.OK(calendarExists);
                },
                (ev, evRes) => 
                {
                    // Only a boolean true continues to the base selection. Any other value shows
                    // the warning instead.
                    if (evRes.ResultValue is bool && (bool)evRes.ResultValue)
                    {
                        Logger.info("CalendarReportListViewModel.CheckCalendar: the caldendar successfully exists");
                        base.OnReportRowSelected(row);
                    }
                    else
                    {
                        Logger.info("CalendarReportListViewModel.CheckCalendar: the caldendar doesn't exists anymore");
                        MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("CalendarReportListViewModel.CalendarNotAvailableAnymore", "This calendar (id:{0}) is not available anymore, please go back and make a sync before to continue", calendarId), MessageType.Warn);
                    }
                }
            );

            MApplication.Instance.Platform.ExecuteEvent(checkCalendar, null); 
        }

        protected override void UpdateMenuVisibilities()
        {
            base.UpdateMenuVisibilities();

            // Only for the status pair 0/0, which the send path also queries, is Proceed hidden in
            // favour of the send command.
            if (SourceStatus == 0 && DestinationStatus == 0)
            {
                // Visible only when the report manager holds at least one fulfilled 0/0 report for
                // this calendar.
                SendReportsCommand.IsVisible = ResourceCalendar != null && ResourceCalendar.Reports != null && GetFulfilledReports(0, 0).Any();
                ProceedCommand.IsVisible = false;
            }
        }

        public void OpenFilledReport(int idx)
        {
            // Pre picks the instance, Back syncs its form, and Post opens the summary. Each stage
            // receives the previous stage's EventResult.
            MEventHandler confirmDownload = new MEventHandler(
                OnReportDownloadConfirmedPre,
                OnReportDownloadConfirmedBack,
                OnReportDownloadConfirmedPost
            );

            MEventHandler noConfirm = new MEventHandler();

            var header = MApplication.Translate("Confirm", "Confirm");
            var message = MApplication.Translate("ReportListViewModel_DownloadReport", "Do you really want to download the report?");
            // idx travels as the event's additional data and is read back as ev.Additional in the
            // pre stage.
            MApplication.Instance.ShowConfirmMessage(header, message, confirmDownload, noConfirm, idx);
        }

        EventResult OnReportDownloadConfirmedPre(MEvent ev)
        {
            var idx = (int)ev.Additional;
            var calEntry = Entity as MResourceCalendar;
            if (calEntry == null || calEntry.Reports == null)
            {
                Logger.warn("No reports found");
                return EventResult.Canceled();
            }

            // idx must be a valid position in the sorted FilledReports.
            var fr = FilledReports[idx];
            MReport filledReport = null;
            foreach (var report in calEntry.Reports)
            {
                // Templates are matched to the row by title, then the instance by Id. A row Id of
                // 0 matches the template's first filled instance.
                if (report.FulfilledReports != null && fr.Name.Equals(report.ReportTitle))
                {
                    filledReport = report.FulfilledReports.FirstOrDefault(x => fr.Id == 0 || x.Id == fr.Id);
                    if (filledReport != null)
                    {
                        // The clone is trimmed to hold only the chosen instance, which the later
                        // stages read with First().
                        var clone = report.Clone<MReportTemplate>();
                        clone.FulfilledReports.Clear();
                        clone.FulfilledReports.Add(filledReport);
                        return EventResult.OK(clone);
                    }
                }
            }
            Logger.warn("Filled report with idx {0} not found", idx);

            return EventResult.Canceled();
        }

        EventResult OnReportDownloadConfirmedBack(MEvent ev, EventResult preResult)
        {
            var report = preResult.ResultValue as MReportTemplate;
            var fr = report.FulfilledReports.First();
            // An instance without a form instance but with a form report already attached needs no
            // server call.
            if (fr.FormIns == null && fr.FormReport != null) return EventResult.OK(report);

            int? formId = fr.FormIns?.FormId;
            // Without a form id there is nothing to request, so the chain stops here.
            if(!formId.HasValue) return EventResult.Canceled();

            MSyncRequest request = new MSyncRequest();
            request.SyncList = new List<MSyncRequestObject>();
            MFilledFormSyncRequestObj filledFormReq = new MFilledFormSyncRequestObj
            {
                FormIns = fr.FormIns
            };
            request.SyncList.Add(filledFormReq);


            if (request.SyncList != null && request.SyncList.Any())
            {
                // The call is synchronous. Its response list may hold several entries, and only
                // filled-form responses are looked at.
                var response = MonoService.Instance.SynchronizeForms(request);
                foreach (var syncObj in response.SyncList)
                {
                    var responseObj = syncObj as MFilledFormSyncResponceObj;
                    if (responseObj == null) continue;

                    var form = syncObj.Value as MForm;
                    if (form == null)
                    {
                        // A response without a form deletes the form instance it names from local
                        // storage.
                        FormStorage.Instance.Delete(responseObj.FormIns);
                    }
                    else if (fr.FormIns != null && fr.FormIns.FormId.HasValue && fr.FormIns.FormId == form.FormInstance.FormId)
                    {
                        fr.FormReport = form;
                        return EventResult.OK(report);
                    }
                }
            }

            // Reached when no response form matched, so Post does not run with an incomplete
            // report.
            return EventResult.Canceled();
        }

        void OnReportDownloadConfirmedPost(MEvent ev, EventResult backResult)
        {
            var report = backResult.ResultValue as MReportTemplate;
            var fr = report.FulfilledReports.First();
            // The context uses index 0 and the statuses of the trimmed template clone.
            var context = new ReportContext(Entity as MResourceCalendar, report, fr, 0, report.SourceStatus, report.DestinationStatus);

            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateReportViewModel(context, true);

            // Before the summary opens, the screen stack is unwound to the report list marker, and
            // the view model is flagged as a history report.
            if (vm.IsSummaryVisible())
            {
                XApplication.Instance.BackToPreviousMarker(ReportListViewModel.STACKMARK);
                vm.HistoryReport = true;
                vm.OpenSummaryView();
            }
            else
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("ReportSummaryViewNotDefined", "calendarReport Summary View is not defined"), MessageType.Info);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            base.AssignMenuCommands(xcs);
            // Runs after the base so the send command is added to the base menu entries.
            xcs.AddMenuElement(SendReportsCommand);
        }

        public void OpenDocument(int idx)
        {
            var calEntry = Entity as MResourceCalendar;
            if (calEntry == null || calEntry.Reports == null)
            {
                Logger.warn("No reports found");
                return;
            }

            var fr = FilledReports[idx];
            var fullFilledReports = new List<MReport>();
            foreach (var report in calEntry.Reports)
            {
                if (report.FulfilledReports != null && report.FulfilledReports.Any())
                {
                    fullFilledReports.AddRange(report.FulfilledReports);
                }
            }
            // Matched by Id across all templates, without the title check that OpenFilledReport
            // uses.
            MReport filledReport = fullFilledReports.FirstOrDefault(x => x.Id == fr.Id);
            if (filledReport == null)
            {
                Logger.error($"Report with index {idx} not found");
                return;
            }
            // download the report
            MLApplication.MLInstance.Platform.ExecuteEvent(
                new MEventHandler(null,
                    (ev, r) =>
                    {
                        // The request carries the filled report's Id and Hid. The second delegate
                        // returns the fetched attachment to the third.
                        var attachment = new MAttachment()
                        {
                            Id = filledReport.Id,
                            ClientQueryStreamCid = 11040,
                            CLIENTQUERYSTREAMHID = filledReport.Hid,
                        };
                        var at = MOT.Helpers.AttachmentHelper.Instance.RemoteAttachmentCall(attachment);

                        return EventResult.OK(at);
                    },
                    (ev, r) =>
                    {
                        var a = (MAttachment)r.ResultValue;

                        // The body is opened as a PDF named after the report id. For example, Id
                        // 57 gives "rep57.pdf".
                        MApplication.Instance.Platform.FileSystemService.OpenFile(
                            "rep" + filledReport.Id.ToString() + ".pdf", // filename
                            a.Body
                        );
                    }
                ),
                null
            );
        }

        private EventResult OnSendReportsPre(MEvent ev)
        {
            MEventHandler sendReports = new MEventHandler(OnSendReportsBack, OnSendReportsPost);
            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), MApplication.Translate("ReportListViewModel_SendReports", "Do you want to send the filled reports?"), sendReports);

            // Canceled stops the menu command's own event. Sending continues only through the
            // sendReports handler given to the dialog.
            return EventResult.Canceled();
        }

        private EventResult OnSendReportsBack(MEvent ev, EventResult preResult)
        {
            // Uses the same status pair 0/0 that decided the send command's visibility.
            var reports = GetFulfilledReports(0, 0);
            if (reports == null)
            {
                Logger.error($"{this}.CalendarItemDetailsViewModel.OnFillReportBackround: no report to send!");
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("No report to send!", "No report to send!"), MessageType.Error);
                return EventResult.Canceled();
            }

            var rep = new List<MReport>();
            // Copied into a List because SendCalendarReport takes one.
            rep.AddRange(reports);
            // Sends the calendar id, the reports and the current local time.
            // SendCalendarReportResultHandler processes the reply.
            MLApplication.MLInstance.MonoService.SendCalendarReport<SendCalendarReportResultHandler>(new SendCalendarReportResultHandler(), ResourceCalendar.Id, rep, DateTime.Now);

            return EventResult.OK(null);
        }

        private void OnSendReportsPost(MEvent ev, EventResult backResult)
        {
            var ss = MApplication.Instance.Platform.NavigationHandler.ScreenStack;
            
            // Runs after the send: the stored counter is refreshed and the calendar's 0/0 report
            // entries are removed, so the send command will not find them again.
            PlannedCalendarStorage.Instance.UpdateFilledReportCounter(ResourceCalendar.Id);
            
            MLApplication.MLInstance.ReportManager.Remove(ResourceCalendar.Id, TBReportStorageEntry.EntityType.Calendar, null, null, 0, 0);

            // Navigates back to the synchronized agenda if it is on the stack, else to the
            // calendar web view, else to the ResourceStatus marker.
            if (ss.ContainsScreenMarker(CalendarViewModel.ViewSynchronizedAgenda))
                XApplication.Instance.BackToPreviousMarker(CalendarViewModel.ViewSynchronizedAgenda);
            else if (ss.ContainsScreenMarker(CalendarViewModel.WebViewName))
                XApplication.Instance.BackToPreviousMarker(CalendarViewModel.WebViewName);
            else
                XApplication.Instance.BackToPreviousMarker("ResourceStatus");
        }

        //return all reports corresponding to a source and destination status and that are filled
        private IEnumerable<MReport> GetFulfilledReports(int sourceStatus, int destinationStatus)
        {
            // Keeps only entries whose status is Fullfilled. Drafts and other states are excluded
            // from sending and from the button check.
            return MLApplication.MLInstance.ReportManager.FindAllEntityReports(ResourceCalendar.Id, TBReportStorageEntry.EntityType.Calendar, sourceStatus: sourceStatus, destinationStatus: destinationStatus).Where(x => x.Status == (int)MReport.ReportStatus.Fullfilled);
        }
    }
}
