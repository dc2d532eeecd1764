/*
 * Lists the reports that an entity (a task or resource calendar) needs for a move from
 * SourceStatus to DestinationStatus. Each template becomes one row per stored report, or one new
 * empty report, and the proceed button is enabled only while no mandatory row is unfulfilled. Task
 * and report storage events, report property changes and a finished report view all rebuild or
 * refresh the rows. The constructor creates the command and subscribes to both storage events, and
 * Dispose removes them. InitializeData must be called to fill ReportRows.
 */
using EvviRel.AppBase.Log;
namespace MOT.ViewModel.Report
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using EvviRel.AppBase;
    using EvviRel.AppBase.Gui;
    using EvviRel.AppBase.Model;
    using EvviRel.AppBase.Utils;
    using EvviRel.AppBase.X;
    using MOT.Communication.Datatypes.Report;
    using MOT.Communication.Datatypes.Resourcecalendar;
    using MOT.Communication.Datatypes.Task;
    using MOT.Managers;
    using MOT.Model;
    using Newtonsoft.Json;

    public class ReportListViewModel : XViewModel
    {
        public const string Html = "/resource/ChangeResourceStatusReportList.html";

        /// <summary>
        /// Navigation stack marker for this list's screen, used to check for it and to return to
        /// it.
        /// </summary>
        public static readonly string STACKMARK = "ReportList";
        /// <summary>
        /// Templates to build rows from; when null, InitializeData leaves the rows unchanged.
        /// </summary>
        protected List<MReportTemplate> reportTemplates;

        /// <summary>
        /// Raised by the proceed command; what proceeding does is left to subscribers.
        /// </summary>
        public event Action OnReportListDone;

        public MMenuCommand ProceedCommand { get; private set; }

        public IReportableEntity Entity { get; private set; }

        public int SourceStatus { get; private set; }

        public int DestinationStatus { get; private set; }

        public List<FilledReport> FilledReports { get; set; } = new List<FilledReport>();

        public ObservableRangeCollection<ReportInstanceRow> ReportRows { get; } = new ObservableRangeCollection<ReportInstanceRow>();

        /// <summary>
        /// Only stores the arguments, builds ProceedCommand and hooks both storage notifications;
        /// ReportRows stays empty until InitializeData runs.
        /// </summary>
        public ReportListViewModel(IReportableEntity entity, List<MReportTemplate> reportTemplates, int srcStatus, int dstStatus)
        {
            this.Entity            = entity;
            this.SourceStatus      = srcStatus;
            this.DestinationStatus = dstStatus;
            this.reportTemplates   = reportTemplates;

            CreateCommandButtons();

            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += this.OnTasksNotification;
            MLApplication.MLInstance.ReportManager.StorageEventNotification += this.OnStorageEvent;
        }

        /// <summary>
        /// Gets the label for the 'Proceed' button
        /// </summary>
        /// <returns></returns>
        public virtual Tuple<string, string> GetProceedLabel()
        {
            var proceedLabel = MApplication.GuiTranslate("Proceed", "Proceed");

            // A move into the closed task status relabels the button "Close order".
            if (this.DestinationStatus == TaskStatus.Closed.ToInt())
            {
                proceedLabel = MApplication.GuiTranslate("ReportListViewModel.ProceedAndClose", "Close order");
            }

            return proceedLabel;
        }

        /// <summary>
        /// Reacts only to stored reports for this entity and task allocation. Changed leaves the
        /// list when a synchronized template matches a shown row. Saved refreshes the matching
        /// rows' appearance.
        /// </summary>
        protected virtual void OnStorageEvent(object sender, ReportStorageEvent e)
        {
            if (this.ReportRows == null)
            {
                return;
            }

            // A changed configuration for a shown template makes the list stale, so the user is
            // sent back to the first screen model on the UI thread if this list's screen is still
            // stacked. The method returns after the first match, so one change causes only one
            // navigation.
            if (e.EventType == ReportStorageEventType.Changed)
            {
                foreach (var reportRow in this.ReportRows)
                {
                    if (reportRow?.Context?.Report != null && reportRow.Context.ReportTemplate != null && reportRow.Context.TaskAllocId == e.TaskAllocId && reportRow.Context.Entity.Id == e.EntityId)
                    {
                        MReportTemplate rep = reportRow.Context.ReportTemplate;
                        if (e.Synchronized.FirstOrDefault(x => x?.EntityTemplReportTemplId == rep.EntityTemplReportTemplId) != null)
                        {
                            if (reportRow.Context.Report != null)
                            {
                                Logger.info("Report configuration changed : " + reportRow.Context.Report.Name);
                            }

                            MApplication.Instance.PostponeExecuteInUI(
                                () =>
                                    {
                                        if (MLApplication.MLInstance.Platform.HasScreenByStackMarker(STACKMARK))
                                        {
                                            XApplication.Instance.BackToFirstScreenModel(this, true);
                                        }
                                    });
                            return;
                        }
                    }
                }
            }
            else if (e.EventType == ReportStorageEventType.Saved)
            {
                // Saving changes only status and font, so the existing rows are refreshed in place
                // and the collection then signals a change, with no rebuild.
                foreach (var reportRow in this.ReportRows)
                {
                    if (reportRow?.Context?.Report != null && reportRow.Context.ReportTemplate != null && reportRow.Context.TaskAllocId == e.TaskAllocId && reportRow.Context.Entity.Id == e.EntityId)
                    {
                        reportRow.RefreshStatusColor();
                        reportRow.RefreshStatusFont();
                    }
                }

                this.ReportRows.NotifyCollectionChanged();
            }
        }

        protected virtual void CreateCommandButtons()
        {
            this.ProceedCommand = new MMenuCommand(this.GetProceedLabel())
            {
                OnEvent =
                {
                    OnEventPre = OnProceedPre
                }
            };
        }

        /// <summary>
        /// Acts only when the event lists this entity's id and the reloaded task still has
        /// SourceStatus. The entity is then swapped for the fresh task object and the rows are
        /// rebuilt.
        /// </summary>
        void OnTasksNotification(object sender, TaskStorageEvent e)
        {           
            Logger.info("Updating report task list.");

            if (this.Entity != null && e.TaskId != null && e.TaskId.Contains(this.Entity.Id))
            {
                MTask task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskOrChildById(this.Entity.Id);

                if (task == null)
                {
                    Logger.info("Task is null: Ignore!");
                    return;
                }

                if (this.SourceStatus != task.Status)
                {
                    return; // Ignore this event. It is not related to us.
                }

                this.Entity = task;

                this.InitializeData();
            }
        }

        /// <summary>
        /// Handlers are removed before rows are disposed, so no late report change reaches a
        /// disposed row. The report manager handler goes last, after base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= this.OnTasksNotification;

            if (this.ReportRows != null)
            {
                foreach (var row in this.ReportRows)
                {
                    if (row.Context.Report != null)
                    {
                        row.Context.Report.PropertyChanged -= OnReportPropertyChanged;
                    }

                    row.Dispose();
                }
            }

            base.Dispose(disposing);

            MLApplication.MLInstance.ReportManager.StorageEventNotification -= this.OnStorageEvent;
        }

        /// <summary>
        /// Always returns EventResult.Canceled() after raising OnReportListDone.
        /// </summary>
        protected virtual EventResult OnProceedPre(MEvent ev)
        {
            this.OnReportListDone?.Invoke();
            return EventResult.Canceled();
        }

        /// <summary>
        /// Rebuilds all rows from scratch. Tasks supply id, allocation and current status for the
        /// lookup. Calendars use allocation 0 and SourceStatus. Any other entity type only logs a
        /// warning.
        /// </summary>
        public virtual void InitializeData()
        {
            if (this.reportTemplates == null)
            {
                return;
            }

            int entityId = 0;
            int taskAllocId = 0;
            TBReportStorageEntry.EntityType entityType = TBReportStorageEntry.EntityType.Task;
            int status = -1;

            // It's a task or calendar
            if (this.Entity is MTask)
            {
                entityId   = (this.Entity as MTask).Id;
                taskAllocId = (this.Entity as MTask).TaskAllocId;
                entityType = TBReportStorageEntry.EntityType.Task;
                status     = (this.Entity as MTask).Status;
            }
            else if (this.Entity is MResourceCalendar)
            {
                entityId   = (this.Entity as MResourceCalendar).Id;
                entityType = TBReportStorageEntry.EntityType.Calendar;
                taskAllocId = 0;
                status     = this.SourceStatus;
            }
            else
            {
                Logger.warn("Unknown entity type for reports.");
                return;
            }

            List<ReportInstanceRow> reportRows = new List<ReportInstanceRow>();
            foreach (var reportTemplate in this.reportTemplates)
            {
                // Check if the specific entity report exists already
                List<MReport> entityReports = MLApplication.MLInstance.ReportManager.FindAllEntityReports(entityId, entityType, reportTemplate.ReportType, reportTemplate.EntityTemplReportTemplId, status, reportTemplate.DestinationStatus, reportTemplate.EntityTemplReportTemplId, taskAllocId);

                // With nothing stored, one new report at sequence 0 is created. SetReport must run
                // before the row is built, because the row's constructor subscribes to
                // Context.Report.
                if (entityReports == null || entityReports.Count == 0)
                {
                    ReportContext context = new ReportContext(this.Entity, reportTemplate, null, 0, this.SourceStatus, this.DestinationStatus, taskAllocId);

                    MReport report = this.CreateReport(context, entityType);

                    context.SetReport(report);

                    var reportRow = CreateReportInstanceRow(context);

                    reportRows.Add(reportRow);

                    report.PropertyChanged += this.OnReportPropertyChanged;
                }
                else
                {
                    // Each stored copy of the template gets its own row with its stored sequence,
                    // so a multi-copy template with three saved copies yields three rows.
                    foreach (var entityReport in entityReports)
                    {
                        ReportContext context = new ReportContext(this.Entity, reportTemplate, entityReport, entityReport.Sequence, this.SourceStatus, this.DestinationStatus, taskAllocId);

                        var reportRow = CreateReportInstanceRow(context);

                        reportRows.Add(reportRow);

                        entityReport.PropertyChanged += this.OnReportPropertyChanged;
                    }
                }
            }

            // Subclasses can adjust the list here before it replaces the visible rows in one Set
            // call.
            this.CustomizeReportRows(reportRows);

            this.ReportRows.Set(reportRows);

            this.UpdateMenuVisibilities();
        }

        protected virtual void CustomizeReportRows(List<ReportInstanceRow> reportRows)
        {
        }

        /// <summary>
        /// Creates a ReportInstanceRow that can be overridden by instances
        /// </summary>
        /// <param name="ctx">The prepared report context</param>
        /// <returns>An individual ReportInstanceRow instance</returns>
        protected virtual ReportInstanceRow CreateReportInstanceRow(ReportContext ctx)
        {
            return new ReportInstanceRow(ctx);
        }

        protected virtual MReport CreateReport(ReportContext context, TBReportStorageEntry.EntityType type)
        {
            return new MReport(context.ReportTemplate, context.Entity.Id, context.TaskAllocId, type);
        }

        /// <summary>
        /// A Status change only re-evaluates the proceed button. An Entries change rebuilds every
        /// row, so saved data can change which stored reports are found.
        /// </summary>
        protected virtual void OnReportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Status"))
            {
                this.UpdateMenuVisibilities();
            }
            else if (e.PropertyName.Equals("Entries")) // eg. the status might have changed, because now data has been saved here
            {
                this.InitializeData();
            }
        }

        /// <summary>
        /// With no rows, Any is false and the button stays enabled. One mandatory row whose report
        /// is not Fullfilled disables it.
        /// </summary>
        protected virtual void UpdateMenuVisibilities()
        {
            // Disable the proceed button, if a mandatory report is not fulfilled
            this.ProceedCommand.IsEnabled = !this.ReportRows.Any((row) => row.Mandatory && row.Context.Report.Status != (int)MReport.ReportStatus.Fullfilled);
        }

        /// <summary>
        /// Ignores indexes outside ReportRows. The row is read on the UI thread, after the check
        /// has run.
        /// </summary>
        public void OnAddReportRowByIndex(int index)
        {
            if (index < 0 || index >= this.ReportRows.Count)
            {
                return;
            }

            MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    this.OnAddReportRow(this.ReportRows[index]);
                });
        }

        /// <summary>
        /// Adds a further copy next to an existing row and opens it at once. The copy keeps the
        /// row's entity, template, statuses and allocation, and its sequence is one higher: a row
        /// at sequence 2 yields a copy at 3.
        /// </summary>
        public void OnAddReportRow(ReportInstanceRow row)
        {
            // --- Create a new report context, and increase the sequence by 1 ---
            ReportContext newReportContext = new ReportContext(row.Context.Entity, row.Context.ReportTemplate, null, row.Context.Sequence + 1, row.Context.SourceStatus, row.Context.DestinationStatus, row.Context.TaskAllocId);

            // A calendar copy gets the calendar entity type, as in InitializeData. A task copy keeps
            // the report type cast: the task lists' CreateReport then builds a new MTaskReport
            // (stored as a task report), while EntityType.Task would reuse the stored report.
            MReport newReport = this.CreateReport(newReportContext, newReportContext.Entity is MResourceCalendar ? TBReportStorageEntry.EntityType.Calendar : (TBReportStorageEntry.EntityType)newReportContext.ReportTemplate.ReportType);

            newReportContext.SetReport(newReport);

            var newReportRow = CreateReportInstanceRow(newReportContext);
            // The new row is appended, not rebuilt. The handler lets a later Entries change
            // trigger a full InitializeData.
            this.ReportRows.Add(newReportRow);
            newReport.PropertyChanged += this.OnReportPropertyChanged;

            this.OnReportRowSelected(newReportRow);
        }

        /// <summary>
        /// Opening is refused while the resource trip status is not None, unless the active task is
        /// in TripStarted. The screen stack is unwound to this list's marker before the index
        /// check, so an out-of-range index still navigates back.
        /// </summary>
        public virtual void OnReportRowSelectedByIndex(int index)
        {
            if (!this.ActiveTaskInTripStarted() && MLApplication.MLInstance.ResourceModel.TripStatus != (int)MOT.Model.ResourceTripStatusEnum.None)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Info", "Info"), MApplication.Translate("ReportList_CantEditReportWhileTravelling", "Reports can't be opened while travelling"));
                return;
            }

            XApplication.Instance.BackToPreviousMarker(STACKMARK, true);

            if (index < 0 || index >= this.ReportRows.Count)
            {
                return;
            }

            this.OnReportRowSelected(this.ReportRows[index]);
        }
        
        /// <summary>
        /// False when there is no active task.
        /// </summary>
        protected bool ActiveTaskInTripStarted()
        {
            var activeTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            if (activeTask == null)
            {   
                return false;
            }
            return activeTask.Status == TaskStatus.TripStarted.ToInt();
        }

        /// <summary>
        /// The report view is opened on the UI thread, and OnReportDone runs when it finishes.
        /// </summary>
        public virtual void OnReportRowSelected(ReportInstanceRow row)
        {
            // Do in UI thread
            MLApplication.MLInstance.PostponeExecuteInUI(() => MLApplication.MLInstance.ReportManager.ShowReportView(row.Context, this.OnReportDone, true));
        }

        /// <summary>
        /// Returns to this list's marker if that screen is stacked, otherwise one screen back. It
        /// then rebuilds the rows so newly saved reports and statuses are shown.
        /// </summary>
        protected virtual void OnReportDone(object sender, EventArgs e)
        {
            if (MLApplication.MLInstance.Platform.HasScreenByStackMarker(STACKMARK))
            {
                XApplication.Instance.BackToPreviousMarker(STACKMARK, true);
            }
            else
            {
                XApplication.Instance.BackToPreviousScreen();
            }

            this.InitializeData();
            this.UpdateMenuVisibilities();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(this.ProceedCommand);
        }

        /// <summary>
        /// One visible line per report copy. It tracks the report's Status and IsPending changes to
        /// keep its colour, badge and modified flag current.
        /// </summary>
        public class ReportInstanceRow : EvviRel.AppBase.Model.BindableBase, IDisposable
        {
            protected const string RED_COLOR    = "#F08080";
            protected const string GREEN_COLOR  = "#90EE90";
            protected const string YELLOW_COLOR = "#FFFFE0";
            protected const string WHITE_COLOR  = "#FFFFFF";
            protected const string VIOLET_COLOR = "#AD6E9B";

            /// <summary>
            /// Optional extra mandatory test on template and entity; when null, only the template's
            /// flag counts.
            /// </summary>
            private readonly Func<MReportTemplate, IReportableEntity, bool> _mandatory;
            private string _statusColor;
            private bool   _isReportModified;

            /// <summary>
            /// Newtonsoft.Json's ShouldSerialize naming pattern, which together with JsonIgnore
            /// keeps Context out of serialized rows.
            /// </summary>
            public bool ShouldSerializeContext()
            {
                return false;
            }

            [JsonIgnore]
            public ReportContext Context { get; private set; }

            public string Title { get; set; }

            public bool Mandatory => this.IsMandatory();

            public virtual bool IsMandatory()
            {
                // Mandatory when the template says so or when the delegate returns true; a null
                // delegate gives false.
                return this.Context.ReportTemplate.Mandatory || this._mandatory?.Invoke(this.Context.ReportTemplate, this.Context.Entity) == true;
            }

            public int ReportType => this.Context.ReportTemplate.ReportType;

            public bool MultiCopies => this.Context.ReportTemplate.MultiCopies;

            public int ShowSequence => this.Context.ReportTemplate.ShowSequence;

            public int Sequence => this.Context.Sequence;

            public bool HasReportEntries => this.Context.Report                != null
                                         && this.Context.Report.Entries        != null
                                         && this.Context.Report.Entries.Any();

            /// <summary>
            /// The setter always raises StatusBadge's notification as well, because the colour
            /// getters set the plain StatusBadge property just before the colour is assigned.
            /// </summary>
            public string StatusColor
            {
                get => this._statusColor;
                private set
                {
                    this.SetProperty(ref this._statusColor, value);
                    this.OnPropertyChanged(nameof(this.StatusBadge));
                }
            }

            public string StatusBadge { get; set; }
            /// <summary>
            /// The form report is modified or contains entries.
            /// </summary>
            public bool IsReportModified
            {
                get => this._isReportModified;
                private set
                {
                    this.SetProperty(ref this._isReportModified, value);
                }
            }

            /// <summary>
            /// Number of fulfilled reports on the template; 0 when the context, template or list is
            /// null.
            /// </summary>
            public int FilledCounter => this.Context?.ReportTemplate?.FulfilledReports?.Count ?? 0;

            public ReportInstanceRow()
            {
            }

            /// <summary>
            /// Initializes a new instance of the ReportListViewModel.ReportInstanceRow class.
            /// </summary>
            public ReportInstanceRow(ReportContext context, Func<MReportTemplate, IReportableEntity, bool> mandatory = null)
            {
                this._mandatory = mandatory;
                this.Context = context;

                this.Context.Report.PropertyChanged += this.ReportOnPropertyChanged;

                this.Title = this.GetReportTitle();
                this.RefreshStatusColor();
                this.RefreshStatusFont();
            }

            protected virtual string GetReportTitle()
            {
                return this.Context.ReportTemplate.ReportTitle;
            }

            #region IDisposable

            /// <summary>
            /// Removes only the row's own subscription on the report; the list's handler is removed
            /// by the list.
            /// </summary>
            public virtual void Dispose()
            {
                this.Context.Report.PropertyChanged -= this.ReportOnPropertyChanged;
            }

            #endregion

            private void ReportOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == "Status" || args.PropertyName == "IsPending")
                {
                    this.RefreshStatusColor();
                    this.RefreshStatusFont();
                }
            }

            /// <summary>
            /// Colour and badge by mandatory flag and status: mandatory fulfilled gives
            /// green/Fulfilled, mandatory unfulfilled gives red/Required, optional fulfilled gives
            /// white/Fulfilled, and optional unfulfilled gives yellow/None. A pending report then
            /// overrides this with violet/None.
            /// </summary>
            public void RefreshStatusColor()
            {
                var status = (MReport.ReportStatus)this.Context.Report.Status;

                this.StatusColor = this.Mandatory
                                       ? status == MReport.ReportStatus.Fullfilled
                                             ? this.GetMandatoryFullfilledReportColor()
                                             : this.GetMandatoryNotFullfilledReportColor()
                                       : status == MReport.ReportStatus.Fullfilled
                                           ? this.GetNotMandatoryFullfilledReportColor()
                                           : this.GetNotMandatoryNotFullfilledReportColor();

                if (this.Context.Report.Pending)
                {
                    this.StatusColor = this.GetPendingReportColor();
                }
            }

            protected virtual string GetMandatoryNotFullfilledReportColor()
            {
                this.StatusBadge = StatusBadgeType.Required.ToString();
                return RED_COLOR;
            }

            protected virtual string GetMandatoryFullfilledReportColor()
            {
                this.StatusBadge = StatusBadgeType.Fulfilled.ToString();
                return GREEN_COLOR;
            }

            protected virtual string GetNotMandatoryNotFullfilledReportColor()
            {
                this.StatusBadge = StatusBadgeType.None.ToString();
                return YELLOW_COLOR;
            }

            protected virtual string GetNotMandatoryFullfilledReportColor()
            {
                this.StatusBadge = StatusBadgeType.Fulfilled.ToString();
                return WHITE_COLOR;
            }

            protected virtual string GetPendingReportColor()
            {
                this.StatusBadge = StatusBadgeType.None.ToString();
                return VIOLET_COLOR;
            }

            /// <summary>
            /// A form report decides via its own Modified(); otherwise the row counts as modified
            /// when it has at least one entry.
            /// </summary>
            public void RefreshStatusFont()
            {
                this.IsReportModified = this.Context.Report.FormReport != null
                                            ? this.Context.Report.FormReport.Modified()
                                            : this.Context.Report.Entries != null && this.Context.Report.Entries.Any();
            }
        }

        public enum StatusBadgeType
        {
            None,
            Required,
            Edited,
            Fulfilled,
        }
    }
}
