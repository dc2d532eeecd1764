/*
 * Shows one calendar item with its work activities and report templates, and opens either its task
 * or a report list for filling. Call Init after construction: it picks a loader by
 * _onlineRequestsDisabled. Online loading runs through Platform.ExecuteEvent, with a Back step
 * that computes an EventResult and a Post step that applies it to WorkActivities or
 * ResourceCalendar. The offline path reads the synchronized PlannedCalendarStorage entry. Fill
 * Report stays hidden until ResourceCalendar holds reports, and _reportsFilled carries state
 * between the first run of the command and the rerun that follows a finished report list.
 */
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Managers;
using MOT.Sql;
using MOT.Sql.calendar;
using MOT.Storage;
using MOT.ViewModel.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Sync;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using MOT.ViewModel.Report;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.ResourceCalendar
{
    public class CalendarItemDetailsViewModel : XViewModel
    {
        /// <summary>
        /// Marker that navigation returns to before it pushes the task or report list view, and
        /// again when the report list is done.
        /// </summary>
        public static readonly string WebViewName = @"/resource/CalendarItemDetails.html";

        #region Open Task details
        public RelayCommand OpenTaskDetailsCommand { get; private set; }
        #endregion
        #region Fields

        private ICalendarItem _calendarItem;
        /// <summary>
        /// Holds the calendar Id and its report templates; stays null until a report load succeeds,
        /// and UpdateMenuVisibilities and OnFillReportPre both check for that.
        /// </summary>
        protected MResourceCalendar ResourceCalendar;
        private ObservableRangeCollection<IWorkActivity> _workActivities;
        /// <summary>
        /// Fixed at construction; when true, Init reads only locally synchronized data.
        /// </summary>
        private readonly bool _onlineRequestsDisabled;
        /// <summary>
        /// Set when the report list reports completion and cleared by the next
        /// ValidateAndCheckReports, so it affects exactly one validation pass.
        /// </summary>
        private bool _reportsFilled;
        #endregion
        #region Properties
        public ICalendarItem CalendarItem
        {
            get { return _calendarItem; }
            set { SetProperty(ref _calendarItem, value, "CalendarItem"); }
        }
        public ObservableRangeCollection<IWorkActivity> WorkActivities
        {
            get { return _workActivities; }
            set { SetProperty(ref _workActivities, value, "WorkActivities"); }
        } 
        #endregion
        #region Menu commands
        /// <summary>
        /// Hidden at construction; its pre-event handler is wired in the constructor.
        /// </summary>
        public MMenuCommand FillReportCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceAgenda_FillReport", "Fill Report"), null);
        #endregion
        /// <summary>
        /// Does no loading; Init must be called to fill activities and reports.
        /// </summary>
        public CalendarItemDetailsViewModel(ICalendarItem ci, bool onlineRequestsDisabled = false)
        {
            CalendarItem = ci;
            _onlineRequestsDisabled = onlineRequestsDisabled;

            FillReportCommand.OnEvent.OnEventPre = OnFillReportPre;
            FillReportCommand.IsVisible = false;
            WorkActivities = new ObservableRangeCollection<IWorkActivity>();
            // The task command is shown only for items that implement ITaskCalendarItem.
            OpenTaskDetailsCommand = new RelayCommand(OnOpenTaskDetails) { IsVisible = this.CalendarItem is ITaskCalendarItem };
        }
        #region Init methods
        /// <summary>
        /// Instead of ViewModelBase.OnAppear() we have this method
        /// called as custom init.
        /// </summary>
        public void Init()
        {
            // Counts templates whose source and destination status are both 0; the result is -1
            // rather than 0 when none exist, so the > 0 tests skip report loading.
            var countReports = GetCountReportTemplates(0, 0);
            if (!_onlineRequestsDisabled)
            {
                if (countReports > 0)
                {
                    LoadReports();
                }
                // Work activities load whether or not report templates exist.
                LoadWorkActivities(CalendarItem);
            }
            else
            {
                if (countReports > 0)
                {
                    LoadSynchronizedReports();
                }
                LoadSynchronizedWorkActivities(CalendarItem);
            }
            // In the online path the loads may still be running here, so LoadReportsPost calls
            // this again once reports arrive.
            UpdateMenuVisibilities();
        }
        protected virtual void UpdateMenuVisibilities()
        {
            // Requires the fill grant and at least one report template on the loaded calendar.
            FillReportCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanFILL_CALENDAR_REPORTS() && (ResourceCalendar != null) && (ResourceCalendar.Reports != null) && ResourceCalendar.Reports.Any();
        }
        #endregion
        #region Task details

        private void OnOpenTaskDetails(object userData)
        {
            var task = CalendarItem as ITaskCalendarItem;
            if (task == null)
            {
                return;
            }
            int taskId = task.TaskId;
            MTask t = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId);
            // A partial task counts as unavailable locally, the same as a missing one.
            if (t == null || t.PartialTask)
            {
                // Task not locally available. Retrieve the complete task in the background and
                // show the task details on the callback
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnOpenTaskDetailsBack, OnShowTaskDetailsPost), CalendarItem);
            }
            else
            {
                ShowTaskDetails(t);
            }
        }

        /// <summary>
        /// Runs in the background with the calendar item passed as Additional; a non-task item
        /// cancels, otherwise the complete task fetched by TaskId and THID becomes the result.
        /// </summary>
        private EventResult OnOpenTaskDetailsBack(EvviRel.AppBase.MEvent ev, EventResult param)
        {
            var task = ev.Additional as ITaskCalendarItem;
            if (task == null)
            {
                return EventResult.Canceled();
            }
            return (EventResult.OK(MLApplication.MLInstance.MOTModel.TaskModel.RetrieveCompleteTask(task.TaskId, task.THID)));
        }

        void OnShowTaskDetailsPost(EvviRel.AppBase.MEvent ev, EventResult param)
        {
            // If the result is not an MTask, hadle is null and ShowTaskDetails returns without
            // navigating.
            var hadle = param.ResultValue as MTask;
            ShowTaskDetails(hadle);
        }

        void ShowTaskDetails(MTask task)
        {
            if (task == null)
            {
                return;
            }
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(task);
            // Task details reached from the calendar open read-only.
            vm.TaskOverviewType = TaskOverviewType.Readonly;
            var view = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(vm);
            XApplication.Instance.BackToPreviousMarker(ViewModel.ResourceCalendar.CalendarItemDetailsViewModel.WebViewName);
            XApplication.Instance.NavigateTo(view, NavigationType.Back);
        }
        #endregion
        /// <summary>
        /// LoadSynchronizedWorkActivities
        /// </summary>
        /// <param name="ci"></param>
        protected virtual void LoadSynchronizedWorkActivities(ICalendarItem ci)
        {
            // The calendar item is captured by the lambda, so no Additional is passed. Only
            // QrSynchronizedWorkActivity entries of the stored entry's AdditionalData are kept,
            // and the list goes to the same Post step as the online load.
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                (EvviRel.AppBase.MEvent ev, EventResult t) =>
                {
                    TBPlannedCalendarEntry pc = PlannedCalendarStorage.Instance.GetByCalendarId(ci.Id);
                    if (pc == null)
                    {
                        Logger.info(
                            "CalendarItemDetailsViewModel.LoadSynchronizedWorkActivities: no synchronized calendar found");
                        // With no synchronized entry the load cancels and WorkActivities stays
                        // empty.
                        return EventResult.Canceled();
                    }
                    return EventResult.OK(
                        pc.AdditionalData.
                            Where(c => c is QrSynchronizedWorkActivity).Cast<IWorkActivity>().OrEmptyIfNull()
                            .ToList());
                },
                LoadWorkActivitiesPost), null);
            return;
        }

        protected virtual void LoadWorkActivities(ICalendarItem ci)
        {
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(LoadWorkActivitiesBack, LoadWorkActivitiesPost), ci);
        }

        protected virtual EventResult LoadWorkActivitiesBack(EvviRel.AppBase.MEvent ev, EventResult eventResult)
        {
            // Additional is the item passed by LoadWorkActivities.
            var ci = ev.Additional as ICalendarItem;
            // Sanity check
            if (!(ci is QrPlannedCalendar))
            {
                // Only QrPlannedCalendar items have work activities fetched; any other type leaves
                // WorkActivities empty.
                return EventResult.Canceled();
            }
            // Fetches activities by the item Id, turns a null result into an empty list and casts
            // to IWorkActivity so the Post step's List<IWorkActivity> check matches.
            return EventResult.OK(QrWorkActivity.GetListSynchrounous<QrWorkActivity>(ci.Id).OrEmptyIfNull().Cast<IWorkActivity>().ToList());
        }

        protected virtual void LoadWorkActivitiesPost(EvviRel.AppBase.MEvent ev, EventResult eventResult)
        {
            // Any other result type, such as that of a canceled load, leaves the collection
            // unchanged.
            var result = eventResult.ResultValue as List<IWorkActivity>;
            if (result != null)
            {
                // Replaces the whole contents in one range update rather than appending.
                WorkActivities.ReplaceRange(result);
            }
        }
        #region report related
        /// <summary>
        /// LoadReports from synchronized calendar data
        /// 
        /// This is applied, if online requests got disabled, since we have not internet access but
        /// local calendars available.
        /// </summary>
        protected void LoadSynchronizedReports()
        {
            // Runs synchronously on the caller, builds a calendar from the item Id and the reports
            // stored in the synchronized entry, then refreshes the menu itself.
            MResourceCalendar rc = new MResourceCalendar();
            rc.Id = CalendarItem.Id;
            TBPlannedCalendarEntry pc = PlannedCalendarStorage.Instance.GetByCalendarId(CalendarItem.Id);
            if (pc == null)
            {
                Logger.info("CalendarItemDetailsViewModel.LoadSynchronizedWorkActivities: no synchronized calendar found");
                // ResourceCalendar stays null here, so Fill Report stays hidden.
                return;
            }
            rc.Reports = pc.Reports;
            ResourceCalendar = rc;
            UpdateMenuVisibilities();
        }

        /// <summary>
        /// LoadReports
        /// </summary>
        protected void LoadReports()
        {
            // No Additional is passed; the Back step reads the CalendarItem property directly.
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                LoadReportsBack, LoadReportsPost), null);
        }
        /// <summary>
        /// Builds the calendar result in the background: template list from the item, then one
        /// SynchronizeForms call for all templates that carry a form instance, then each returned
        /// form attached to its template.
        /// </summary>
        protected virtual EventResult LoadReportsBack(EvviRel.AppBase.MEvent ev, EventResult eventResult)
        {
            MResourceCalendar res = new MResourceCalendar();
            res.Id = CalendarItem.Id;
            // Retrieve all template reports which are located for the given calendar item
            List<MReportTemplate> reportTemplates = GetCalendarReportTemplate(CalendarItem);
            if (reportTemplates == null)
            {
                return EventResult.Canceled();
            }
            // Store them centrally, bundle them for sync use later
            res.Reports = new List<MReportTemplate>();
            // Step 1: Put all report templates into the pipeline for sync
            foreach (var reportTemplate in reportTemplates)
            {
                // The new list holds the same template objects as the calendar item, so the
                // FormReportTemplate assignment below also changes the item's templates.
                res.Reports.Add(reportTemplate);
            }
            // Step 2: If report templates are available, put all forms into a monolitic request
            if (res.Reports.Any())
            {
                // One request holds every form; templates without a FormInstance add nothing to
                // it.
                MSyncRequest req = new MSyncRequest();
                req.SyncList = new List<MSyncRequestObject>();
                foreach (var reportTemplate in res.Reports)
                {
                    if (reportTemplate.FormInstance != null)
                    {
                        // NeedsAllLocalizations follows the template's Multilingual flag.
                        var formReq = new MFormSyncRequestObj() { FormIns = reportTemplate.FormInstance, NeedsAllLocalizations = reportTemplate.Multilingual };
                        req.SyncList.Add(formReq);
                    }
                }
                // Only trigger request, if forms are available at all
                if (req.SyncList.Any())
                {
                    // A null result cancels the whole load, so no ResourceCalendar is built.
                    MSyncResult syncRes = MLApplication.MLInstance.MonoService.SynchronizeForms(req);
                    if (syncRes == null)
                    {
                        Logger.info("CalendarItemDetailsViewModel.LoadReportsBack: No syncRes returned!");
                        return EventResult.Canceled();
                    }
                    // Associate the result forms with the report templates
                    foreach (var subres in syncRes.SyncList)
                    {
                        MForm form = subres.Value as MForm;
                        if (form != null)
                        {
                            // Matches on FormInstance.ConfigId and takes the first template, so of
                            // two templates with the same ConfigId only the first receives the
                            // form; a null ConfigId on both sides also counts as a match.
                            var t = res.Reports.FirstOrDefault(rcf => rcf.FormInstance?.ConfigId == form.FormInstance?.ConfigId);
                            if (t == null)
                            {
                                Logger.error(
                                    "CalendarItemDetailsViewModel.LoadReportsBack: no report template found!");
                                // One returned form without a matching template cancels the whole
                                // load.
                                return EventResult.Canceled();
                            }
                            t.FormReportTemplate = form;
                        }
                    }
                }
            }
            return EventResult.OK(res);
        }
        protected virtual void LoadReportsPost(EvviRel.AppBase.MEvent ev, EventResult eventResult)
        {
            // Replaces any earlier calendar; a result that is not an MResourceCalendar leaves it
            // null.
            var res = eventResult.ResultValue as MResourceCalendar;
            ResourceCalendar = res;
            UpdateMenuVisibilities();
        }
        /// <summary>
        /// Returns the Reports of the CalendarItem property when it implements
        /// IReportableCalendarItem, and null when there is no item or it is not reportable.
        /// </summary>
        protected List<MReportTemplate> GetCalendarReportTemplate(ICalendarItem cal)
        {
            if (CalendarItem == null)
            {
                return null;
            }
            IReportableCalendarItem reportableCalendarItem = CalendarItem as IReportableCalendarItem;
            return reportableCalendarItem?.Reports;
        }
        /// <summary>
        /// Example: templates with status pairs (0,0), (0,0) and (0,1) give 2 for (0,0) and 1 for
        /// (0,1); with no match or no templates the result is -1, never 0.
        /// </summary>
        protected int GetCountReportTemplates(int sourceStatus, int destinationStatus)
        {
            List<MReportTemplate> reportTemplates = GetCalendarReportTemplate(CalendarItem);
            if (reportTemplates == null)
            {
                return -1;
            }
            // FindAll makes a new list, so the item's own template list is not filtered.
            reportTemplates = reportTemplates.FindAll(x => x.SourceStatus == sourceStatus && x.DestinationStatus == destinationStatus);
            if (!reportTemplates.Any())
            {
                return -1;
            }
            return reportTemplates.Count;
        }

        /// <summary>
        /// Called when the user wants to fill in reports
        /// </summary>
        /// <returns></returns>
        protected virtual EventResult OnFillReportPre(MEvent ev)
        {
            // this.ResourceCalendar needs to be set when this gets called
            if (this.ResourceCalendar == null)
            {
                Logger.error($"{this}.OnFillReportPre: no resource calendar");
                return EventResult.Canceled();
            }
            // Passes the command's own handler so that, once the report list is done, the command
            // runs again and this check is repeated with _reportsFilled set.
            return ValidateAndCheckReports(0, 0, FillReportCommand.OnEvent);
        }

        /// <summary>
        /// Open the report list with the online/complete reports if available.
        /// </summary>
        /// <param name="sourceStatus"></param>
        /// <param name="destinationStatus"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        protected virtual EventResult ValidateAndCheckReports(int sourceStatus, int destinationStatus, MEventHandler handler)
        {
            // ResourceCalendar must be non-null here, as OnFillReportPre checks. The result is OK
            // when there is nothing to fill and Canceled after the report list has been opened.
            List<MReportTemplate> reportTemplates = ResourceCalendar.Reports;
            if (reportTemplates == null)
            {
                return EventResult.OK(null);
            }
            reportTemplates = reportTemplates.FindAll(x => x.SourceStatus == sourceStatus && x.DestinationStatus == destinationStatus);
            if (!reportTemplates.Any())
            {
                return EventResult.OK(null);
            }
            // Reports already filled in within this session? Check for mandatory reports. If those exist, we consider the full process complete and do not open the dialog again
            if (_reportsFilled)
            {
                // The flag is consumed here, so a following call reopens the list unless this pass
                // ends with OK.
                _reportsFilled = false;
                List<MReportTemplate> mandatoryTemplates = reportTemplates.FindAll(x => x.Mandatory);
                if (!mandatoryTemplates.Any())
                {
                    return EventResult.OK(null);
                }
                // Only reports with status Fullfilled count toward completion.
                List<MReport> filledReports = this.GetReports(destinationStatus, ResourceCalendar.Id);
                bool bAllMandatoryReportsFilled = true;
                foreach (var mandatoryReportTemplate in mandatoryTemplates)
                {
                    int eid = mandatoryReportTemplate.EntityTemplReportTemplId;
                    // Example: mandatory template ids 5 and 7 with filled reports only for 5 leave
                    // the flag false, so the list opens again.
                    bAllMandatoryReportsFilled &= filledReports.Exists(x => x.EntityTemplReportTemplId == eid);
                }
                if (bAllMandatoryReportsFilled)
                {
                    return EventResult.OK(null);
                }
            }
            // Only support single template filling at a time
            MReportTemplate temp = reportTemplates[0];
            // Reuses the first existing calendar report for the destination status, and otherwise
            // starts a new MReport for the first template.
            MReport rep = null;
            if (temp != null)
            {
                List<MReport> existingReports = MLApplication.MLInstance.ReportManager.FindAllEntityReports(ResourceCalendar == null ? 0 : ResourceCalendar.Id, TBReportStorageEntry.EntityType.Calendar, null, null, 0, destinationStatus, null, 0);
                if (existingReports != null && existingReports.Any())
                {
                    rep = existingReports[0];
                }
                else
                {
                    rep = new MReport(temp, ResourceCalendar == null ? 0 : ResourceCalendar.Id, 0, TBReportStorageEntry.EntityType.Calendar);
                }
            }
            // The list opens now; returning Canceled stops this command run, and the rerun comes
            // from the OnReportListDone handler.
            ShowReports(sourceStatus, destinationStatus, reportTemplates, temp, rep, handler);
            return EventResult.Canceled();
        }
        protected virtual void ShowReports(int sourceStatus, int destinationStatus, List<MReportTemplate> templates, MReportTemplate t, MReport r, MEventHandler handler)
        {
            // The list view model receives the filtered templates and both statuses.
            CalendarReportListViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateCalendarReportListViewModel(ResourceCalendar, templates, sourceStatus, destinationStatus);
            XScreen view = MLApplication.MLInstance.XViewFatory.CreateChangeResourceStatusReportListView(vm);
            XApplication.Instance.BackToPreviousMarker(ViewModel.ResourceCalendar.CalendarItemDetailsViewModel.WebViewName);
            XApplication.Instance.NavigateTo(view, NavigationType.Back);
            // On completion the handler sets _reportsFilled before re-executing the command
            // handler, so the rerun checks mandatory reports instead of reopening at once.
            vm.OnReportListDone += () =>
            {
                XApplication.Instance.BackToPreviousMarker(ViewModel.ResourceCalendar.CalendarItemDetailsViewModel.WebViewName);
                _reportsFilled = true;
                MApplication.Instance.Platform.ExecuteEvent(handler, null);
            };
            // Trigger the filling of the filled forms in the local calendar too: Otherwise they get overwritten
            vm.OnSent = (List<MReportTemplate> reports) =>
            {
                // Sent templates replace the item's Reports and, when a synchronized entry exists,
                // are stored there too; items that are not reportable are left unchanged.
                if (CalendarItem is IReportableCalendarItem logicCalendar)
                {
                    logicCalendar.Reports = reports;
                    TBPlannedCalendarEntry localCalendar = PlannedCalendarStorage.Instance.GetByCalendarId(CalendarItem.Id);
                    if (localCalendar != null)
                    {
                        localCalendar.Reports = reports;
                        PlannedCalendarStorage.Instance.Store(localCalendar);
                    }
                }
            };
        }

        protected List<MReport> GetReports(int destinationStatus, int calendarId)
        {
            // Copies the Fullfilled calendar reports with source status 0 and the given
            // destination status into a new list.
            List<MReport> reports = new List<MReport>(MLApplication.MLInstance.ReportManager.FindAllEntityReports(calendarId, TBReportStorageEntry.EntityType.Calendar, sourceStatus: 0, destinationStatus: destinationStatus).Where(x => x.Status == (int)MReport.ReportStatus.Fullfilled));
            // Hidden entries should not be displayed
            foreach (var x in reports)
            {
                // Edits each report's Entries in place, removing every entry marked Hidden.
                x.Entries.RemoveAll(e => e.Hidden);
            }
            return reports;
        }


        #endregion
        #region XViewModel implementation

        public override void AssignMenuCommands(XScreen xcs)
        {
            // Adds Fill Report to the screen menu; IsVisible decides whether it shows.
            xcs.AddMenuElement(FillReportCommand);
        }
        #endregion
    }
}
