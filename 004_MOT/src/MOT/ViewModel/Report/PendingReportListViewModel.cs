/*
 * Shows the pending fulfilled reports of one task as a list of rows and lets the user open, copy
 * or finish them. The constructor builds rows from every template's fulfilled reports whose
 * Pending flag is set, then creates the Proceed command and works out whether it is enabled. Both
 * the view model and each row subscribe to the row's report PropertyChanged. A Status change
 * re-evaluates Proceed, an Entries change rebuilds the whole list, and the row refreshes its own
 * colour. Opening a report goes through the report manager, whose completion callback navigates
 * back to this list and re-evaluates Proceed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using EvviRel;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using static EvviRel.AppBase.MEventHandler;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;

using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Report
{
    public class PendingReportListViewModel : XViewModel
    {
        /// <summary>
        /// Stack marker name that OnReportDone looks for when returning to this list's screen.
        /// </summary>
        public static readonly string STACKMARK = "PendingReportList";

        #region Delegates
        /// <summary>
        /// Raised when Proceed is chosen. The command's default handling is cancelled, so raising
        /// this event is all that Proceed does.
        /// </summary>
        public event Action OnReportListDone;
        #endregion // Delegates

        #region Properties and Indexers
        public MMenuCommand ProceedCommand { get; private set; } // Proceed
        public ObservableRangeCollection<ReportInstanceRow> ReportRows { get; private set; }
        public MTask Entity { get; private set; }
        #endregion // Properties and Indexers

        #region Constructors
        public PendingReportListViewModel(MTask entity)
        {
            Entity = entity;

            ReportRows = new ObservableRangeCollection<ReportInstanceRow>();
            InitializeData();

            ProceedCommand = new MMenuCommand(MApplication.GuiTranslate("Proceed", "Proceed"));
            ProceedCommand.OnEvent.OnEventPre = OnProceedPre;
            CalculateProceedCommandEnabled();
        }
        #endregion // Constructors

        /// <summary>
        /// Removes this view model's handler from every row's report and disposes the rows, which
        /// remove their own handlers, so the reports keep no references back to the list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (ReportRows != null)
            {
                foreach (var row in ReportRows)
                {
                    row.Context.Report.PropertyChanged -= OnReportPropertyChanged;
                    row.Dispose();
                }
            }

            // Calls the dispose of the base object
            base.Dispose(disposing);
        }

        #region Methods
        protected virtual EventResult OnProceedPre(MEvent ev)
        {
            OnReportListDone?.Invoke();

            // stops default events handling 
            return EventResult.Canceled();
        }

        /// <summary>
        /// Collects every fulfilled report marked Pending across all of the task's templates,
        /// treating a null FulfilledReports list as empty. Each report gets its template's
        /// EntityTemplReportTemplId copied onto it. Its context's sequence is the template's
        /// position in Entity.Reports, so a report under the third template gets sequence 2. When
        /// nothing pending is found, the current rows are left untouched. Otherwise the old rows
        /// are unhooked and disposed before the list is replaced in one Set call.
        /// </summary>
        protected virtual void InitializeData()
        {
            var rows = new List<ReportInstanceRow>();
            foreach (var reportTemplate in Entity.Reports)
            {
                foreach (var report in reportTemplate.FulfilledReports.OrEmptyIfNull())
                {
                    if (report.Pending == false)
                    {
                        continue;
                    }

                    report.EntityTemplReportTemplId = reportTemplate.EntityTemplReportTemplId;
                    var context = new ReportContext(Entity, reportTemplate, report, Entity.Reports.IndexOf(reportTemplate), reportTemplate.SourceStatus, reportTemplate.DestinationStatus, Entity.TaskAllocId);
                    var row = CreateReportInstanceRow(context);

                    rows.Add(row);
                    // Only kept rows are subscribed; the loop below removes this handler from the
                    // rows being replaced.
                    report.PropertyChanged += OnReportPropertyChanged;
                }
            }

            if (rows.Count == 0)
            {
                return;
            }

            foreach (var oldRow in ReportRows)
            {
                oldRow.Context.Report.PropertyChanged -= OnReportPropertyChanged;
                oldRow.Dispose();
            }

            ReportRows.Set(rows);
        }

        /// <summary>
        /// Factory hook so derived list view models can supply their own row type for the rows
        /// built in InitializeData.
        /// </summary>
        protected virtual ReportInstanceRow CreateReportInstanceRow(ReportContext ctx)
        {
            return new ReportInstanceRow(ctx);
        }

        /// <summary>
        /// Builds a new report for the context's template, entity id and task allocation id;
        /// OnAddReportRow uses it to create the copy.
        /// </summary>
        protected virtual MReport CreateReport(ReportContext context, Managers.TBReportStorageEntry.EntityType type)
        {
            return new MReport(context.ReportTemplate, context.Entity.Id, context.TaskAllocId, type);
        }

        /// <summary>
        /// A Status change only re-evaluates Proceed. An Entries change rebuilds all rows, which
        /// also subscribes this handler on the rebuilt reports.
        /// </summary>
        protected virtual void OnReportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Status"))
            {
                CalculateProceedCommandEnabled();
            }
            else if (e.PropertyName.Equals("Entries"))
            {
                InitializeData();
            }
        }

        protected virtual void CalculateProceedCommandEnabled()
        {
            // Proceed stays disabled while any row is mandatory and its report is not Fullfilled.
            // Example: rows A (mandatory, NotFullfiled) and B (optional, NotFullfiled) disable it,
            // and once A is Fullfilled it is enabled. An empty list enables it.
            ProceedCommand.IsEnabled = !ReportRows.Any(row => row.Context.ReportTemplate.Mandatory && row.Context.Report.Status != (int)MReport.ReportStatus.Fullfilled);
        }

        public void OnAddReportRowByIndex(int index)
        {
            if(index < 0 || index >= ReportRows.Count)
            {
                return;
            }

            // The index is checked now, but the row is read only when the postponed UI action
            // runs.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                OnAddReportRow(ReportRows[index]);
            }, null);
        }

        /// <summary>
        /// Appends a new copy of the row's template for the same entity and opens it straight away.
        /// </summary>
        public void OnAddReportRow(ReportInstanceRow row)
        {
            // The new context gets its report below and a sequence one above the source row's.
            var context = new ReportContext(row.Context.Entity, row.Context.ReportTemplate, null, row.Context.Sequence + 1, row.Context.SourceStatus, row.Context.DestinationStatus, row.Context.TaskAllocId);
            // The list's entity is a task, so the copy is a task report.
            var report = this.CreateReport(context, Managers.TBReportStorageEntry.EntityType.Task);
            context.SetReport(report);
            var rowVM = new ReportInstanceRow(context);

            // The row is added directly rather than through InitializeData, so the new report
            // needs its own subscription below for Status and Entries changes to reach this list.
            this.ReportRows.Add(rowVM);
            report.PropertyChanged += OnReportPropertyChanged;

            OnReportRowSelected(rowVM);
        }

        public void OnReportRowSelectedByIndex(int index)
        {
            if(index < 0 || index >= ReportRows.Count)
            {
                return;
            }

            OnReportRowSelected(ReportRows[index]);
        }

        public virtual void OnReportRowSelected(ReportInstanceRow row)
        {
            // Opening is refused with a translated message while the resource's trip status is
            // anything other than None.
            if (MLApplication.MLInstance.ResourceModel.TripStatus != (int)MOT.Model.ResourceTripStatusEnum.None)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Info"), MApplication.Translate("ReportList_CantEditReportWhileTravelling", "Reports can't be opened while travelling"));
                return;
            }

            // Navigation goes back to the first screen model before the report view is shown;
            // OnReportDone is the callback that brings the user back here.
            XApplication.Instance.BackToFirstScreenModel(this, true);
            MLApplication.MLInstance.ReportManager.ShowReportView(row.Context, OnReportDone);
        }

        /// <summary>
        /// Runs when the report view finishes. After navigating back, Proceed is re-evaluated
        /// because the report's status may have changed while it was open.
        /// </summary>
        void OnReportDone(object sender, EventArgs e)
        {
            // If the report list has a marker, go back to that marker.
            if(MLApplication.MLInstance.Platform.HasScreenByStackMarker(STACKMARK))
            {
                XApplication.Instance.BackToPreviousMarker(STACKMARK, true, null);
            }
            else
            {
                XApplication.Instance.BackToPreviousScreen();
            }

            CalculateProceedCommandEnabled();
        }
        #endregion // Methods

        #region Commands
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(ProceedCommand);
        }

        #endregion // Commands

        public class ReportInstanceRow : BindableBase, IDisposable
        {
            #region Properties and Indexers

            /// <summary>
            /// The context of the report.
            /// </summary>
            public ReportContext Context { get; private set; }
            /// <summary>
            /// Title of the report.
            /// </summary>
            public string Title => Context.ReportTemplate.ReportTitle;

            /// <summary>
            /// Flag if the report has to be filled before continuing the global task.
            /// </summary>
            public bool Mandatory => Context.ReportTemplate.Mandatory;
            /// <summary>
            /// Type of the report.
            /// </summary>
            public int ReportType => Context.ReportTemplate.ReportType;
            /// <summary>
            /// Flag to configure if multiple copies of the same report for the same entity
            /// are allowed or not.
            /// </summary>
            public bool MultiCopies => Context.ReportTemplate.MultiCopies;

            /// <summary>
            /// Priority for the order in the report list where to show reports. 
            /// </summary>
            public int ShowSequence => Context.ReportTemplate.ShowSequence;
            /// <summary>
            /// Sequence of the report within its context.
            /// </summary>
            public int Sequence => Context.Sequence;

            /// <summary>
            /// Has the ReportInstance been entered by the user.
            /// </summary>
            public bool HasReportEntries => Context.Report != null && Context.Report.Entries != null && Context.Report.Entries.Any();
            private string _statusColor;
            /// <summary>
            /// Shows a color to describe the status of the report (open/fulfilled/pending without signature).
            /// </summary>
            public String StatusColor
            {
                get { return _statusColor; }
                private set
                {
                    SetProperty(ref _statusColor, value);
                }
            }
            #endregion // Properties and Indexers

            /// <summary>
            /// Follows the ShouldSerialize{Property} naming pattern that serializers such as
            /// Json.NET recognise, so Context is left out when a row is serialized.
            /// </summary>
            public bool ShouldSerializeContext()
            {
                return false;
            }

            #region Constructors
            public ReportInstanceRow(ReportContext context)
            {
                Context = context;
                // The row keeps this subscription until Dispose; the context's report must already
                // be set here.
                Context.Report.PropertyChanged += ReportOnPropertyChanged;

                RefreshStatusColor();
            }
            #endregion // Constructors

            #region Private Methods
            private void ReportOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(MReport.Status) || args.PropertyName == nameof(MReport.Pending))
                {
                    RefreshStatusColor();
                }
            }

            /// <summary>
            /// One colour marks any status other than Fullfilled and another marks Fullfilled. A
            /// third replaces either whenever the report is Pending and has no signature, so a
            /// fulfilled but unsigned pending report shows the third colour.
            /// </summary>
            private void RefreshStatusColor()
            {
                MReport.ReportStatus status = (MReport.ReportStatus)Context.Report.Status;
                StatusColor = status != MReport.ReportStatus.Fullfilled ? "#F08080" : "#90EE90";

                if (Context.Report.Pending && Context.Report.Signature == null)
                    StatusColor = "#AD6E9B";
            }
            #endregion // Private Methods

            public void Dispose()
            {
                Context.Report.PropertyChanged -= ReportOnPropertyChanged;
            }
        }
    }
}
