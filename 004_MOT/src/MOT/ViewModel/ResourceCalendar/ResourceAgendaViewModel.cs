/*
 * Builds the resource agenda: for a time interval it assembles one combined query of absence
 * requests, planned and additional calendars, task allocations, work basket tasks and task works,
 * runs it synchronously and flattens the rows into calendar items. Which sub-queries are added
 * depends on user grants, so result processing checks each type separately. Planned calendar items
 * also get their report templates and fulfilled reports attached. Selecting a slot or an item
 * drives the menu: a selected empty slot enables the absence request command, while selecting an
 * item opens a details or edit screen. A synchronization event reloads the interval and the page.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.ViewModel.ResourceCalendar;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using MOT.Sql.calendar;
using MOT.Sql.QrFakeMultipleMaster.sql;
using MOT.ViewModel.AbsenceRequest;
using MOT.ViewModel.TaskAppointment;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Form;

namespace MOT.ViewModel.ResourceCalendar
{
    /// <summary>
    /// Calendar view model that loads several resource item types for the agenda and routes their
    /// selection to the matching screen.
    /// </summary>
    public class ResourceAgendaViewModel : CalendarViewModel
    {
        /// <summary>
        /// Web view used to reload the page with a script after a synchronization notification has
        /// reloaded the data.
        /// </summary>
        public WebViewHandler CalendarHandler;

        /// <summary>
        /// Opens the work time summary screen; its handler is attached in the constructor.
        /// </summary>
        public MMenuCommand OpenSummaryCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceAgenda_WorkSummary", "Work Summary"), null);

        /// <summary>
        /// Starts a new absence request at the selected slot; it starts hidden and is shown only by
        /// UpdateMenuVisibilities.
        /// </summary>
        public MMenuCommand NewAbsenceRequestCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceAgenda_AbsenceRequest", "Absence Request"), null);

        /// <summary>
        /// Created lazily by OpenSummaryView; while it is null, UpdateWorkTimeSummaryData does
        /// nothing.
        /// </summary>
        protected WorkTimeSummaryViewModel WorkTimeSummaryViewModel;

        /// <summary>
        /// Time of the last empty slot the user picked; null when none is selected or after an item
        /// was selected.
        /// </summary>
        protected DateTime? SelectedCalendarSlot;

        public ResourceAgendaViewModel(bool suppressDataLoading = false) : base(suppressDataLoading)
        {
            // Both handlers are attached as pre-event callbacks, so they run when the menu command
            // fires.
            this.OpenSummaryCommand.OnEvent.OnEventPre = OpenSummaryView;

            this.NewAbsenceRequestCommand.OnEvent.OnEventPre = OnNewAbsenceRequest;
            // Hidden until a slot is selected and the user holds the absence request grant.
            this.NewAbsenceRequestCommand.Visible = false;
            
            // The sync handler is subscribed only when a main menu exists, the instance is not a
            // SetTaskAppointmentDateSearchViewModel, and ViewMode, as set by the base constructor,
            // is day, week or month.
            if (MApplication.Instance.Platform.NavigationHandler.ScreenStack.MainMenu != null)
            {
                if (!(this is SetTaskAppointmentDateSearchViewModel))
                {
                    if (ViewMode.Equals(VIEWMODE_DAY) || ViewMode.Equals(VIEWMODE_WEEK) || ViewMode.Equals(VIEWMODE_MONTH))
                    {
                        MLApplication.MLInstance.MOTModel.SynchronizationManager.SynchronizationNotification += OnSynchronizationNotification;
                    }
                }
            }

            // Once the web page is ready, menu visibility is recomputed from the current grant and
            // slot.
            this.OnKnockoutReady = () =>
            {
                this.UpdateMenuVisibilities();
            };
        }

        /// <summary>
        /// Always unsubscribes, even if the constructor skipped the subscription; for a standard
        /// event, removing a handler that was never added does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (MLApplication.MLInstance?.MOTModel?.SynchronizationManager != null)
            {
                MLApplication.MLInstance.MOTModel.SynchronizationManager.SynchronizationNotification -= OnSynchronizationNotification;
            }
        }

        /// <summary>
        /// Reloads the visible interval after a synchronization; it does nothing unless an interval
        /// with both a start and an end is known.
        /// </summary>
        private void OnSynchronizationNotification(object sender, EventArgs e)
        {
            if (this.CurrentCalendarInterval == null)
            {
                return;
            }
            if (!this.CurrentCalendarInterval.StartTime.HasValue || !this.CurrentCalendarInterval.EndTime.HasValue)
            {
                return;
            }

            this.ForceReLoadingData = true; // force download new data and updates

            // Loads the same interval synchronously, so CalendarItems is refreshed before the UI
            // work below is posted.
            LoadDataSyncImpl(this.CurrentCalendarInterval.StartTime.Value, this.CurrentCalendarInterval.EndTime.Value, null);

            // Navigation and page reload are posted to the UI thread: first return to this screen
            // model, then reload the web page so it shows the new data.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                XApplication.Instance.BackToLastScreenModel(this);

                CalendarHandler.ExecuteScript("location.reload()");
            });
        }

        /// <summary>
        /// After the base handling of a completed load, the summary is refreshed so it matches the
        /// newly loaded period.
        /// </summary>
        protected override void LoadDataPost(MEvent ev, EventResult eventResult)
        {
            base.LoadDataPost(ev, eventResult);
            this.UpdateWorkTimeSummaryData();
        }

        /// <summary>
        /// Passes the current view mode, date and loaded items to the summary view model, if one
        /// has been created.
        /// </summary>
        protected virtual void UpdateWorkTimeSummaryData()
        {
            if (this.WorkTimeSummaryViewModel == null)
            {
                return;
            }
            this.WorkTimeSummaryViewModel.UpdateData(ViewMode, ViewDate, CalendarItems);
        }

        /// <summary>
        /// Expects ResultValue to be an MTimeInterval with both ends set; it builds the combined
        /// query, runs it synchronously and returns the flattened item list as the OK result.
        /// </summary>
        protected override EventResult LoadDataBack(MEvent ev, EventResult eventResult)
        {
            var timeInterval = eventResult.ResultValue as MTimeInterval;

            var result = new List<ICalendarItem>();

            var start = timeInterval.StartTime.Value;
            var end = timeInterval.EndTime.Value;

            var qrList = this.GetQueryRequest(start, end);

            qrList.ExecuteSync();

            this.ProcessResult(qrList, result);

            return EventResult.OK(result);
        }

        /// <summary>
        /// The fake master request carries all sub-requests; each Load method may add nothing when
        /// the user lacks the needed grants.
        /// </summary>
        protected virtual MultipleQueryRequest GetQueryRequest(DateTime startTime, DateTime endTime)
        {
            MultipleQueryRequest mqr = new MultipleQueryRequest();
            mqr.MasterRequest = MOT.Sql.QrFakeMultipleMaster.sql.QrFakeMultipleMaster.GetQueryRequest(null, null, null, null, false);

            this.LoadAbsenceRequests(startTime, endTime, mqr);
            this.LoadPlannedCalendars(startTime, endTime, mqr);
            this.LoadAdditionalCalendars(startTime, endTime, mqr);
            this.LoadTaskAllocs(startTime, endTime, mqr);
            this.LoadWorkBasket(startTime, endTime, mqr);
            this.LoadTaskWorks(startTime, endTime, mqr);
            return mqr;
        }

        /// <summary>
        /// Appends the results in the same type order as the sub-requests were added. This order
        /// matters: report templates are attached only to items already in the result when the
        /// planned calendar step runs.
        /// </summary>
        protected virtual void ProcessResult(MultipleQueryRequest mqr, List<ICalendarItem> result)
        {
            if (mqr.GetQueryList<QrAbsenceRequest>() != null)
            {
                result.AddRange(mqr.GetQueryList<QrAbsenceRequest>());
            }

            if (mqr.GetQueryList<QrPlannedCalendar>() != null)
            {
                // At this point the result holds absence requests and then planned calendars, so
                // only those can receive report templates.
                this.ProcessPlannedCalendarResult(mqr, result);
            }

            if (mqr.GetQueryList<QrResourceAdditionalCalendar>() != null)
            {
                result.AddRange(mqr.GetQueryList<QrResourceAdditionalCalendar>());
            }

            if (mqr.GetQueryList<QrTaskAlloc>() != null)
            {
                ProcessTaskAllocResult(mqr, result);
            }

            if (mqr.GetQueryList<QrWorkBasketTask>() != null)
            {
                ProcessWorkbasekTasks(mqr, result);
            }

            if (mqr.GetQueryList<QrTaskWork>() != null)
            {
                result.AddRange(mqr.GetQueryList<QrTaskWork>());
            }
        }


        /// <summary>
        /// Adds the planned calendars, then attaches report templates and fulfilled reports from
        /// the two companion queries added in LoadPlannedCalendars.
        /// </summary>
        protected virtual void ProcessPlannedCalendarResult(MultipleQueryRequest mqr, List<ICalendarItem> result)
        {
            result.AddRange(mqr.GetQueryList<QrPlannedCalendar>());

            // Process Report templates
            QueryList<QrCalendarReportTemplates> qrCalendarReportTemplates = mqr.GetQueryList<QrCalendarReportTemplates>();
            QueryList<QrEntityFulfilledReport> qrFilledReport = mqr.GetQueryList<QrEntityFulfilledReport>();
            LoadCalendarReportTemplates(qrCalendarReportTemplates, qrFilledReport, result);
        }

        /// <summary>
        /// For every reportable item already in the result, replaces Reports with the templates
        /// whose CalendarId equals the item Id. Each template carries the fulfilled reports that
        /// match both its template id and calendar id. Example: an item with Id 7 and two template
        /// rows with CalendarId 7 ends up with two templates, each listing only the filled reports
        /// of calendar 7 for that template. With no template rows at all, it returns before
        /// touching any Reports list.
        /// </summary>
        protected void LoadCalendarReportTemplates(QueryList<QrCalendarReportTemplates> qrCalendarReportTemplates, QueryList<QrEntityFulfilledReport> qrFilledReport, List<ICalendarItem> result)
        {
            if ((qrCalendarReportTemplates == null) || (!qrCalendarReportTemplates.Any<QrCalendarReportTemplates>()))
            {
                return;
            }
            foreach (ICalendarItem calendarItem in result)
            {
                IReportableCalendarItem rci = calendarItem as IReportableCalendarItem;
                if (rci != null)
                {
                    // Any reportable item is given a fresh list here, so an item without matching
                    // templates ends up with an empty list.
                    rci.Reports = new List<MReportTemplate>();
                    foreach (QrCalendarReportTemplates qr in qrCalendarReportTemplates.Where<QrCalendarReportTemplates>(p => p.CalendarId == rci.Id))
                    {
                        MReportTemplate reportTemplate = null;
                        reportTemplate = new MReportTemplate
                        {
                            ReportTemplateId = qr.ReportTemplateId,
                            EntityTemplReportTemplId = qr.Id,
                            SourceStatus = qr.SourceStatus,
                            DestinationStatus = qr.DestinationStatus,
                            Mandatory = qr.Mandatory,
                            Signature = qr.Signature,
                            SignatureMandatory = qr.SignatureMandatory,
                            SignatureSE = qr.SignatureSE,
                            SignatureSEMandatory = qr.SignatureSEMandatory,
                            MultiCopies = qr.MultiCopies,
                            Multilingual = qr.Multilingual,
                            ShowSequence = qr.ShowSequence,
                            ReportTitle = qr.Description
                        };
                        // A form instance is created only for templates linked to a form template.
                        if (qr.FormTemplateId != null)
                        {
                            reportTemplate.FormInstance = new MFormIns(qr.FormType, qr.FormOwner, qr.FormConfig);
                        }

                        // Filled reports are matched on the template id and the template's
                        // calendar id, so reports of other calendars using the same template stay
                        // separate.
                        List<QrEntityFulfilledReport> filledReportQueryList = qrFilledReport.FindAll(r => 
                        r.ReportTemplateId == qr.ReportTemplateId && 
                        r.CalId == qr.CalendarId);
                        reportTemplate.FulfilledReports = new List<MReport>();
                        foreach (QrEntityFulfilledReport fr in filledReportQueryList)
                        {
                            MReport report = new MReport
                            {
                                EntityTemplReportTemplId = fr.ReportTemplateId,
                                CreationTimeStamp = fr.CreationDt,
                                FormIns = ((fr.FormId == null) ? null : new MFormIns((int)fr.FormId)),
                                Report_Status = fr.Report_Status,
                                Status = fr.Status,
                                Hid = fr.HID,
                                Id = fr.ReportId,
                                DocumentAvailable = fr.DocumentAvailable
                            };
                            reportTemplate.FulfilledReports.Add(report);
                        }
                        rci.Reports.Add(reportTemplate);
                    }
                }
            }
        }

        /// <summary>
        /// Adds task allocations unchanged; overrides can post-process them.
        /// </summary>
        protected virtual void ProcessTaskAllocResult(MultipleQueryRequest mqr, List<ICalendarItem> result)
        {
            result.AddRange(mqr.GetQueryList<QrTaskAlloc>());
        }

        /// <summary>
        /// Adds work basket tasks unchanged; overrides can post-process them.
        /// </summary>
        protected virtual void ProcessWorkbasekTasks(MultipleQueryRequest mqr, List<ICalendarItem> result)
        {
            result.AddRange(mqr.GetQueryList<QrWorkBasketTask>());
        }

        /// <summary>
        /// Limits the absence request query to the interval and the two statuses listed below.
        /// </summary>
        protected virtual void LoadAbsenceRequests(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
        {
            // Add only approved (4) or awaiting (1) absence requests to the combined query
            int[] absenceStatus = new[]
            {
                4,
                1,
            };

            mqr.AddSubRequest<QrAbsenceRequest>(QrAbsenceRequest.GetQueryRequest(startTime, endTime, absenceStatus, null, null, null, 10000));
        }

        protected virtual void LoadPlannedCalendars(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
        {
            // Planned calendars are queried for the interval. Their report templates and fulfilled
            // reports are queried by the QrPlannedCalendar type name instead of the interval, and
            // are later matched to items by calendar id.
            QueryRequest qrPlannedCalNew = QrPlannedCalendar.GetQueryRequest(startTime, endTime, null, null, null, 10000);
            qrPlannedCalNew.GenerateIDParameter = true;
            mqr.AddSubRequest<QrPlannedCalendar>(qrPlannedCalNew);
            mqr.AddSubRequest<QrCalendarReportTemplates>(QrCalendarReportTemplates.GetQueryRequest(typeof(QrPlannedCalendar).FullName, null, null, null, 10000));
            mqr.AddSubRequest<QrEntityFulfilledReport>(QrEntityFulfilledReport.GetQueryRequest(typeof(QrPlannedCalendar).FullName, null, null, null, 10000));
        }

        protected virtual void LoadAdditionalCalendars(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
        {
            mqr.AddSubRequest<QrResourceAdditionalCalendar>(QrResourceAdditionalCalendar.GetQueryRequest(startTime, endTime, null, null, null, 10000));
        }


        /// <summary>
        /// Task allocations are added only if the user has a task list grant (regular or
        /// hour-based) and may see task allocations in the agenda.
        /// </summary>
        protected virtual void LoadTaskAllocs(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
        {
            if (!(MLApplication.MLInstance.UserGrants.CanTASKLIST_ENABLED() || MLApplication.MLInstance.UserGrants.CanNHOURSTASKLIST_ENABLED())
                || !MLApplication.MLInstance.UserGrants.CanTASKALLOCS_AGENDA_ALLOWED())
            {
                return;
            }

            var qrTakAllocNSGRoles = QrTaskAllocNotSchedGroupingRoles();

            // The preassigned-tasks grant is passed to the query as 1 or 0.
            int includePreassigned = MLApplication.MLInstance.UserGrants.CanINCLUDE_PREASSIGNED_TASKS() ? 1 : 0;

            // This is needed to perform the sort by End Time on the UI.
            mqr.AddSubRequest<QrTaskAlloc>(QrTaskAlloc.GetQueryRequest(startTime, endTime, qrTakAllocNSGRoles.toArray(),
                includePreassigned, null, null, null, 10000));
        }

        /// <summary>
        /// Task works are added only if the user has the task list or task work list grant and may
        /// see task works in the agenda.
        /// </summary>
        protected virtual void LoadTaskWorks(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
        {
            if (!(MLApplication.MLInstance.UserGrants.CanTASKLIST_ENABLED() || MLApplication.MLInstance.UserGrants.CanTASKWORK_LIST_ENABLED())
                || !MLApplication.MLInstance.UserGrants.CanTASKWORKS_AGENDA_ALLOWED())
            {
                return;
            }

            var qrTaskWNSGRoles = QrTaskWorkNotSchedGroupingRoles();

            // This is needed to perform the sort by End Time on the UI.
            mqr.AddSubRequest<QrTaskWork>(QrTaskWork.GetQueryRequest(startTime, endTime, qrTaskWNSGRoles.toArray(),
                null, null, null, 10000, false));

        }

        /// <summary>
        /// Work basket tasks require both the work basket grant and the agenda grant for work
        /// basket tasks.
        /// </summary>
        protected virtual void LoadWorkBasket(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
        {
            if (!MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED()
                || !MLApplication.MLInstance.UserGrants.CanTASKWORKBASKET_AGENDA_ALLOWED())
            {
                return;
            }

            mqr.AddSubRequest<QrWorkBasketTask>(QrWorkBasketTask.GetQueryRequest(startTime, endTime, null, null, null, 10000, false));
        }

        /// <summary>
        /// Remembers the picked slot, so the absence request command can become visible and
        /// OnNewAbsenceRequest can start from this time.
        /// </summary>
        public override void OnCalendarSlotSelected(DateTime time)
        {
            SelectedCalendarSlot = time;

            this.UpdateMenuVisibilities();
        }

        /// <summary>
        /// Returns to this view's marker first and then dispatches by item type. Absence requests
        /// open their edit screen, and all other types go to the generic details screen unless an
        /// override changes that. Clearing the slot afterwards hides the absence request command
        /// again.
        /// </summary>
        protected override void OnCalendarItemSelected(ICalendarItem calendarItem)
        {
            XApplication.Instance.BackToPreviousMarker(WebViewName);

            if (calendarItem is QrAbsenceRequest)
            {
                this.OnAbsenceRequestSelected(calendarItem as QrAbsenceRequest);
            }
            else if (calendarItem is QrPlannedCalendar)
            {
                this.OnPlannedCalendarSelected((QrPlannedCalendar)calendarItem);
            }
            else if (calendarItem is QrResourceAdditionalCalendar)
            {
                this.OnAdditionalCalendarSelected((QrResourceAdditionalCalendar)calendarItem);
            }
            else if (calendarItem is QrTaskAlloc)
            {
                this.OnTaskAllocSelected(calendarItem as QrTaskAlloc);
            }
            else if (calendarItem is QrTaskWork)
            {
                this.OnTaskWorkSelected(calendarItem as QrTaskWork);
            }
            else
            {
                this.OnCalendarSelected(calendarItem);
            }
            this.SelectedCalendarSlot = null;

            this.UpdateMenuVisibilities();
        }

        /// <summary>
        /// Opens the absence request screen for the existing request; OnAbsenceRequestDone applies
        /// the outcome to the loaded items.
        /// </summary>
        protected virtual void OnAbsenceRequestSelected(QrAbsenceRequest ar)
        {
            NewAbsenceRequestViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateNewAbsenceRequestViewModel(ar);
            viewModel.IsFromCalendarView = true;
            viewModel.OnAbsenceRequestDone = OnAbsenceRequestDone;

            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/resource/NewAbsenceRequest.html", viewModel);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        protected virtual void OnPlannedCalendarSelected(QrPlannedCalendar pc)
        {
            this.OnCalendarSelected(pc);
        }

        protected virtual void OnAdditionalCalendarSelected(QrResourceAdditionalCalendar ac)
        {
            this.OnCalendarSelected(ac);
        }

        protected virtual void OnTaskAllocSelected(QrTaskAlloc ta)
        {
            this.OnCalendarSelected(ta);
        }

        protected virtual void OnTaskWorkSelected(QrTaskWork tw)
        {
            this.OnCalendarSelected(tw);
        }

        /// <summary>
        /// Builds a details view model for any calendar item and navigates to its web view from
        /// this view's marker.
        /// </summary>
        protected virtual void OnCalendarSelected(ICalendarItem ci)
        {
            CalendarItemDetailsViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateCalendarItemDetailsViewModel(ci);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(CalendarItemDetailsViewModel.WebViewName, viewModel);
            XApplication.Instance.BackToPreviousMarker(WebViewName);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// The absence request command is shown only when the user holds the grant and a slot is
        /// currently selected.
        /// </summary>
        protected virtual void UpdateMenuVisibilities()
        {
            this.NewAbsenceRequestCommand.Visible = MLApplication.MLInstance.UserGrants.CanABSENCEREQUEST_ALLOWED() && SelectedCalendarSlot.HasValue;
        }

        /// <summary>
        /// Reuses one summary view model across openings and returns to the agenda or calendar
        /// marker, whichever view is active, before navigating. It returns Canceled rather than OK.
        /// </summary>
        protected virtual EventResult OpenSummaryView(MEvent ev)
        {
            // The summary view model is created on first use and filled once. Later view changes
            // refresh it when their period is loaded (LoadDataPost).
            if (this.WorkTimeSummaryViewModel == null)
            {
                this.WorkTimeSummaryViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateWorkTimeSummaryViewModel();
                this.UpdateWorkTimeSummaryData();
            }

            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(WorkTimeSummaryViewModel.WebViewName, this.WorkTimeSummaryViewModel, WorkTimeSummaryViewModel.WebViewName);
            XApplication.Instance.BackToPreviousMarker(this.OnResourceAgendaView ? CalendarViewModel.ViewAgenda : CalendarViewModel.WebViewName);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);

            return EventResult.Canceled();
        }

        /// <summary>
        /// Starts a one-hour absence request at the selected slot, or at the current time when none
        /// is selected: a slot at 14:00 gives 14:00 to 15:00. The loaded absence requests are
        /// handed to the new view model.
        /// </summary>
        protected EventResult OnNewAbsenceRequest(MEvent ev)
        {
            DateTime startDt = SelectedCalendarSlot ?? DateTime.Now;

            XApplication.Instance.BackToPreviousMarker(CalendarViewModel.WebViewName);

            var newVm = MLApplication.MLInstance.MLViewModelFactory.CreateNewAbsenceRequestViewModel(null, null, false, GetAbsenceRequestList());
            newVm.OnAbsenceRequestDone = OnAbsenceRequestDone;
            newVm.IsFromCalendarView = true;

            newVm.BeginDate = startDt;
            newVm.BeginTime = startDt;
            newVm.EndDate = startDt.AddHours(1);
            newVm.EndTime = startDt.AddHours(1);

            XScreen newScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/resource/NewAbsenceRequest.html", newVm);
            XApplication.Instance.NavigateTo(newScreen, NavigationType.Back);

            return EventResult.OK(null);
        }

        /// <summary>
        /// Returns null when no items are loaded; otherwise returns the absence requests among
        /// them, possibly an empty list.
        /// </summary>
        private List<ICalendarItem> GetAbsenceRequestList()
        {
            if (this.CalendarItems == null)
            {
                return null;
            }
            IEnumerable<ICalendarItem> list = this.CalendarItems.Where(c => c is QrAbsenceRequest);
            if (list == null)
            {
                return null;
            }
            return list.ToList();
        }

        /// <summary>
        /// Applies the edit result to CalendarItems in place instead of reloading: new requests are
        /// added, deleted ones removed, and edited ones removed and then re-added. Changing
        /// UpdateTime and raising both property notifications lets bound views refresh.
        /// </summary>
        private void OnAbsenceRequestDone(QrAbsenceRequest ar, NewAbsenceRequestViewModel.EditState editState)
        {
            switch (editState)
            {
                case NewAbsenceRequestViewModel.EditState.New:
                    this.CalendarItems.Add(ar);
                    break;
                case NewAbsenceRequestViewModel.EditState.Deleted:
                    this.CalendarItems.Remove(ar);
                    break;
                case NewAbsenceRequestViewModel.EditState.Edited:
                    // Removing before adding keeps a single entry when the same object was already
                    // in the list.
                    this.CalendarItems.Remove(ar);
                    this.CalendarItems.Add(ar);
                    break;
            }

            this.UpdateTime = DateTime.Now.ToString();
            this.OnPropertyChanged(nameof(UpdateTime));
            this.OnPropertyChanged(nameof(CalendarItems));

            XApplication.Instance.BackToPreviousMarker(WebViewName);
        }

        /// <summary>
        /// Adds the absence request command before the summary command, which sets their order in
        /// the screen menu.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(this.NewAbsenceRequestCommand);
            xcs.AddMenuElement(this.OpenSummaryCommand);
        }


        /// <summary>
        /// Holds a query request together with its calendar item results.
        /// </summary>
        private class CustomData
        {
            public QueryRequest QueryRequest;

            public IEnumerable<ICalendarItem> QueryResult;
        }

    }
}
