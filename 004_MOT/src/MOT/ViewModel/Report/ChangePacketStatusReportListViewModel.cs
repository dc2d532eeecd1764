/*
 * Builds the report checklist shown before a packet, which is a task with children, moves to a
 * destination status. The constructor keeps each child whose status machine allows the transition
 * and lists the children that need reports. InitializeData then loads or creates one report per
 * template, builds the rows, colours each child and recomputes the Proceed command. Report and
 * resource property changes call back into the same recomputation, and the trip-to-home commands
 * are refreshed alongside it. The screens for common reports, single reports and multi-report
 * lists navigate away from this one and call InitializeData again when they return.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using static EvviRel.AppBase.MEventHandler;
using EvviRel.AppBase.X;
using EvviRel.AppBase.WebView;
using MOT.Communication.Datatypes.Task;
using System.Threading.Tasks;
using MOT.Communication.Datatypes.Report;
using System.Linq;
using MOT.Managers;
using MOT.ViewModel.Task;
using System.ComponentModel;
using EvviRel.AppBase.Utils;
using static MOT.Communication.Datatypes.Report.MReport;

namespace MOT.ViewModel.Report
{
    public class ChangePacketStatusReportListViewModel : XViewModel
    {
        /// <summary>
        /// Stack mark passed to EndTripToHome in OnEndTripToHomePre.
        /// </summary>
        public const string STACKMARK = "/task/report/ChangePacketStatusReportList.html";
        public MMenuCommand? ProceedCommand { get; private set; }
        public MMenuCommand? CommonCommand { get; private set; }
        public MTask Father { get; private set; }
        /// <summary>
        /// Every child whose transition is allowed, including those with no report templates;
        /// ChildInfos holds only the ones with templates.
        /// </summary>
        protected List<MTask> childs { get; private set; }

        public int DestinationStatus { get; private set; }

        /// <summary>
        /// Guarded by a lock in InitializeData, Dispose, CalculateProceedCommandEnabled and
        /// OnReportRowSelectedByIndex; its order gives the indices used by
        /// OnReportRowSelectedByIndex.
        /// </summary>
        public List<TaskReports> ChildInfos { get; private set; }

        /// <summary>
        /// Raised from a thread-pool task by OnProceedPre, so subscribers run off the calling
        /// thread.
        /// </summary>
        public event Action? OnReportListDone;
        public string TriggerEvent { get; private set; }

        public MMenuCommand? StartTripToHomeCommand { get; private set; }
        public MMenuCommand? EndTripToHomeCommand { get; private set; }
        public bool IsSetAppointmentVisible { get; set; } = false;
        public bool IsSetAppointmentSlotVisible { get; set; } = false;

        public ChangePacketStatusReportListViewModel(MTask father, int destinationStatus, string triggerEvent)
        {
            // Only a father task has Children to iterate; any other task is rejected before any
            // command or subscription is set up.
            if (!father.IsFather)
            {
                throw new MOT.Model.IllegalStateException("Not a packet!");
            }
            StartTripToHomeCommand = new MMenuCommand(MApplication.GuiTranslate("StartTripToHome", "Start trip to home"), null);
            StartTripToHomeCommand.Set(null, OnStartTripToHomePre);

            EndTripToHomeCommand = new MMenuCommand(MApplication.GuiTranslate("EndTripToHome", "End trip to home"), null);
            EndTripToHomeCommand.Set(null, OnEndTripToHomePre);

            TriggerEvent = triggerEvent;
            Father = father;
            DestinationStatus = destinationStatus;
            childs = new List<MTask>();
            ChildInfos = new List<TaskReports>();

            MMenuCommand proceedCommand = new MMenuCommand(MApplication.GuiTranslate("ProceedPackage", "ProceedPackage"), null);
            proceedCommand.OnEvent.OnEventPre = OnProceedPre;
            ProceedCommand = proceedCommand;

            MMenuCommand commonCommand = new MMenuCommand(MApplication.GuiTranslate("Common", "Common"), null);
            commonCommand.OnEvent.OnEventPre = OnCommonPre;
            // Hidden until the loop below finds a template that is a common report or that allows
            // one.
            commonCommand.Visible = false;
            CommonCommand = commonCommand;

            foreach (MTask child in father.Children)
            {
                // Children whose current status has no FSM transition to destinationStatus under
                // triggerEvent are skipped entirely, so they appear in neither childs nor
                // ChildInfos.
                if (MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(child.Status, destinationStatus, triggerEvent))
                {
                    var tr = new TaskReports();
                    tr.Task = child;
                    tr.TaskId = child.Id;
                    tr.TaskTypeName = child.TaskType.Name;
                    tr.TaskTypeGroupName = child.TaskType.GroupName;
                    tr.WorkStartDt = child.TimeInfo.EnterField;
                    tr.ReportRows = new ObservableRangeCollection<ReportListViewModel.ReportInstanceRow>();
                    var transitionReportTemplates = TaskUtils.GetReportsForStatusTransition(child, (TaskStatus)child.Status, (TaskStatus)destinationStatus);
                    tr.TaskReportTemplates = transitionReportTemplates;
                    childs.Add(child);
                    // A child with zero templates for this transition needs no reports, so it gets
                    // no row group and cannot block Proceed.
                    if (tr.TaskReportTemplates.Count != 0)
                    {
                        ChildInfos.Add(tr);
                        foreach (MReportTemplate reportTemplate in tr.TaskReportTemplates)
                        {
                            // Because this is an OR-assignment, one qualifying template in any
                            // child makes the Common command visible, and nothing here hides it
                            // again.
                            CommonCommand.Visible |= PackageCommonReportConfiguration.IsCommonReport(reportTemplate.ReportType) || reportTemplate.AllowCommonReport;
                        }
                    }
                }
            }
            // Runs after all ChildInfos are built, so every group gets its rows, its colour and
            // the Proceed state in one pass.
            InitializeData();

            // Trip status changes re-evaluate Proceed; Dispose removes this subscription.
            MLApplication.MLInstance.ResourceModel.PropertyChanged += OnResourceModelPropertyChanged;
        }

        /// <summary>
        /// Unsubscribes from each row's report before disposing the row, under the same lock that
        /// guards ChildInfos, so later report changes no longer call into this view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (ChildInfos)
            {
                foreach (TaskReports ti in ChildInfos)
                {
                    if (ti.ReportRows != null)
                    {
                        foreach (ReportListViewModel.ReportInstanceRow row in ti.ReportRows)
                        {
                            row.Context.Report.PropertyChanged -= OnReportPropertyChanged;
                            row.Dispose();
                        }
                    }
                }
            }
            base.Dispose(disposing);
            MLApplication.MLInstance.ResourceModel.PropertyChanged -= OnResourceModelPropertyChanged;
        }

        /// <summary>
        /// Proceed does no work itself beyond raising OnReportListDone asynchronously; returning
        /// Canceled stops the command's default handling.
        /// </summary>
        protected EventResult OnProceedPre(MEvent ev)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                OnReportListDone?.Invoke();
            });

            return EventResult.Canceled();
        }

        /// <summary>
        /// Opens the common-report list for the whole packet; when that screen finishes it returns
        /// here and reloads all rows, so any report changes made there are picked up.
        /// </summary>
        protected EventResult OnCommonPre(MEvent ev)
        {
            ChangePacketStatusCommonReportListViewModel lvm = MLApplication.MLInstance.MLViewModelFactory.CreateChangePacketStatusCommonReportListVm(Father, DestinationStatus, TriggerEvent);
            lvm.OnReportListDone = () =>
            {
                XApplication.Instance.BackToLastScreenModel(this, true, null, true);
                InitializeData();
            };

            var lv = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(lvm.Html, lvm, null, "/task/report/ChangePacketStatusCommonReportList.html");
            XApplication.Instance.BackToLastScreenModel(this, true, null, true);
            XApplication.Instance.NavigateTo(lv, NavigationType.Back);
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(ProceedCommand);
            xcs.AddMenuElement(CommonCommand);
            xcs.AddMenuElement(StartTripToHomeCommand);
            xcs.AddMenuElement(EndTripToHomeCommand);
        }
        /// <summary>
        /// Reloads every child group under the lock, then refreshes the trip commands.
        /// </summary>
        protected void InitializeData()
        {
            lock (ChildInfos)
            {
                foreach (TaskReports ti in ChildInfos)
                {
                    InitializeData(ti);
                }
            }
            UpdateTripStatusValues();
        }

        /// <summary>
        /// For each template, the stored reports become rows; if none are stored, one new report is
        /// created through CreateReport. Flags taken from the rows decide the group's StatusColor,
        /// then the rows replace tr.ReportRows and Proceed is recomputed.
        /// </summary>
        protected void InitializeData(TaskReports tr)
        {
            bool True = true;

            if (tr.TaskReportTemplates == null)
            {
                return;
            }

            var task = tr.Task;
            int taskId = task.Id;
            int taskAllocId = task.TaskAllocId;
            int status = task.Status;

            var rows = new List<ReportListViewModel.ReportInstanceRow>();
            // mandatoryNotAllDone takes priority for the colour; anyOptionalDone only matters when
            // no mandatory report is open.
            bool mandatoryNotAllDone = false;
            bool allMandatoryDone = true;
            bool anyOptionalDone = false;

            foreach (MReportTemplate template in tr.TaskReportTemplates)
            {
                var existingReports = MLApplication.MLInstance.ReportManager.FindAll(taskId, template.ReportType, template.EntityTemplReportTemplId, null, status, template.DestinationStatus, taskAllocId);
                // With no stored report yet, a fresh report starts at sequence 0 and counts as not
                // done, so a mandatory template marks the group as blocked.
                if (existingReports == null || existingReports.Count == 0)
                {
                    var context = new ReportContext(task, template, null, 0, status, template.DestinationStatus, taskAllocId);

                    MReport report = CreateReport(context);
                    context.SetReport(report);

                    var row = CreateReportInstanceRow(context);
                    rows.Add(row);
                    // Removing before adding keeps a single subscription when InitializeData runs
                    // again for the same report object.
                    report.PropertyChanged -= OnReportPropertyChanged;
                    report.PropertyChanged += OnReportPropertyChanged;
                    if (row.Mandatory)
                    {
                        mandatoryNotAllDone |= True;
                        allMandatoryDone = false;
                    }

                    else
                    {
                        anyOptionalDone |= True;
                    }
                }
                else
                {
                    foreach (MTaskReport report in existingReports)
                    {
                        // Each stored report becomes its own row and keeps its own Sequence.
                        var context = new ReportContext(task, template, report, report.Sequence, status, this.DestinationStatus, taskAllocId);
                        var row = CreateReportInstanceRow(context);
                        rows.Add(row);
                        report.PropertyChanged -= OnReportPropertyChanged;
                        report.PropertyChanged += OnReportPropertyChanged;
                        if (row.Mandatory)
                        {
                            // Example: two mandatory reports, one Fullfilled and one not, leave
                            // allMandatoryDone false and mandatoryNotAllDone true, so the group
                            // gets the last colour.
                            allMandatoryDone &= report.Status == (int)ReportStatus.Fullfilled;
                            mandatoryNotAllDone |= report.Status != (int)ReportStatus.Fullfilled;
                        }
                        else
                        {
                            anyOptionalDone |= report.Status != (int)ReportStatus.Fullfilled;
                        }
                    }
                }
            }

            // Colour precedence: the default applies when everything is fulfilled, the second
            // colour when only optional reports remain open, and the third whenever a mandatory
            // report is open, overriding both.
            tr.StatusColor = "#90EE90";
            if (!mandatoryNotAllDone && anyOptionalDone)
            {
                tr.StatusColor = "#FFFFE0";
            }
            if (mandatoryNotAllDone)
            {
                tr.StatusColor = "#F08080";
            }
            // Set replaces the previous rows of this group with the freshly built list.
            tr.ReportRows.Set(rows);
            CalculateProceedCommandEnabled();
            UpdateTripStatusValues();
        }

        /// <summary>
        /// If a stored entity report exists for this template and transition, it updates that
        /// report's template id, removes the stored entries matching task, type, statuses and
        /// allocation, and stores the report again with sequence 0. Otherwise it returns a new,
        /// unsaved MTaskReport.
        /// </summary>
        protected MReport CreateReport(ReportContext context)
        {
            var template = context.ReportTemplate;
            // SingleOrDefault returns null for an empty result and throws if more than one report
            // matches; the ?. operator yields null when FindAllEntityReports returns null.
            var report = MLApplication.MLInstance.ReportManager.FindAllEntityReports(context.Entity.Id, TBReportStorageEntry.EntityType.Task, template.ReportType, template.EntityTemplReportTemplId, context.SourceStatus, context.DestinationStatus, context.ReportTemplate.EntityTemplReportTemplId, context.TaskAllocId)?.SingleOrDefault();
            if (report != null)
            {
                report.EntityTemplReportTemplId = template.EntityTemplReportTemplId;
                MLApplication.MLInstance.ReportManager.Remove(context.Entity.Id, TBReportStorageEntry.EntityType.Task, template.ReportType, null, context.SourceStatus, context.DestinationStatus, null, context.TaskAllocId);
                MLApplication.MLInstance.ReportManager.Store(report, 0, context.SourceStatus, context.DestinationStatus);
                return report;
            }
            else
            {
                return new MTaskReport(template, context.Entity.Id, context.TaskAllocId);
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply its own row type for each report context.
        /// </summary>
        public virtual ReportListViewModel.ReportInstanceRow CreateReportInstanceRow(ReportContext ctx)
        {
            return new ReportListViewModel.ReportInstanceRow(ctx);
        }

        /// <summary>
        /// A Status change only needs the Proceed state recomputed; an Entries change rebuilds all
        /// groups, which also recalculates the colours.
        /// </summary>
        protected void OnReportPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Status"))
            {
                CalculateProceedCommandEnabled();
            }
            else if (e.PropertyName.Equals("Entries"))
            {
                InitializeData();
            }
            UpdateTripStatusValues();
        }

        /// <summary>
        /// Proceed is enabled only when no row in any group has a mandatory template whose report
        /// is not Fullfilled, and the trip state allows it.
        /// </summary>
        protected void CalculateProceedCommandEnabled()
        {
            UpdateTripStatusValues();
            // Reduces to: the active task is in TripStarted, or the resource's TripStatus is None.
            // For example, with no active task and TripStatus None, proceeding is allowed; with no
            // active task and any other trip status, it is not.
            bool statusAllowsProceeding = ActiveTaskInTripStarted() || (!ActiveTaskInTripStarted() && MLApplication.MLInstance.ResourceModel.TripStatus == (int)MOT.Model.ResourceTripStatusEnum.None);

            bool canProceed = true;
            lock (ChildInfos)
            {
                foreach (var ti in ChildInfos)
                {
                    // Rows with a null context, template or report are ignored rather than
                    // blocking Proceed.
                    canProceed &= !ti.ReportRows.Any(row => row.Context != null && row.Context.ReportTemplate != null && row.Context.Report != null && row.Context.ReportTemplate.Mandatory && row.Context.Report.Status != (int)ReportStatus.Fullfilled);
                }
            }
            ProceedCommand.IsEnabled = canProceed && statusAllowsProceeding;
        }

        /// <summary>
        /// Out-of-range indices are ignored, including every index when ChildInfos is empty.
        /// </summary>
        public void OnReportRowSelectedByIndex(int index)
        {
            lock (ChildInfos)
            {
                if (index < 0 || index >= ChildInfos.Count)
                {
                    return;
                }
                OnReportRowSelected(ChildInfos[index]);
            }
        }

        /// <summary>
        /// Exactly one template opens that report directly; zero or several open a per-task report
        /// list.
        /// </summary>
        public void OnReportRowSelected(TaskReports row)
        {
            if (row.TaskReportTemplates.Count == 0 || row.TaskReportTemplates.Count > 1)
            {
                OnReportRowSelectedMultipleReports(row);
            }
            else
            {
                OnReportRowSelectedSingleReport(row);
            }
        }

        private bool ActiveTaskInTripStarted()
        {
            MTask activeTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            if (null == activeTask)
            {
                return false;
            }
            return activeTask.Status == TaskStatus.TripStarted.ToInt();
        }

        /// <summary>
        /// Opens the group's first row; its close callback returns to the first screen model and
        /// reloads all groups.
        /// </summary>
        public void OnReportRowSelectedSingleReport(TaskReports row)
        {
            // Same trip check as Proceed: reports open only when the active task is in TripStarted
            // or no trip is running; otherwise an info message is shown.
            if (!ActiveTaskInTripStarted() && MLApplication.MLInstance.ResourceModel.TripStatus != (int)MOT.Model.ResourceTripStatusEnum.None)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Info", "Info"), MApplication.Translate("ReportList_CantEditReportWhileTravelling", "Reports can't be opened while travelling"), MessageType.Info);
                return;
            }

            XApplication.Instance.BackToLastScreenModel(this, true, null, true);

            MLApplication.MLInstance.ReportManager.ShowReportView(row.ReportRows[0].Context, (object sender, EventArgs args) =>
            {
                XApplication.Instance.BackToFirstScreenModel(this, true, null, true);
                InitializeData();
            }
            , false);
        }

        /// <summary>
        /// Opens a task-level report list for the child and copies the appointment visibility
        /// flags, so that view shows or hides its appointment panels the same way. Any change to
        /// that list's rows reloads all groups here.
        /// </summary>
        public void OnReportRowSelectedMultipleReports(TaskReports row)
        {
            if (!ActiveTaskInTripStarted() && MLApplication.MLInstance.ResourceModel.TripStatus != (int)MOT.Model.ResourceTripStatusEnum.None)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Info", "Info"), MApplication.Translate("ReportList_CantEditReportWhileTravelling", "Reports can't be opened while travelling"), MessageType.Info);
                return;
            }
            XApplication.Instance.BackToLastScreenModel(this, true, null, true);
            var lvm = MLApplication.MLInstance.MLViewModelFactory.CreateChangeTaskStatusReportListViewModel(row.Task, row.TaskReportTemplates, row.Task.Status, DestinationStatus);
            lvm.IsSetAppointmentVisible = IsSetAppointmentVisible;
            lvm.IsSetAppointmentSlotVisible = IsSetAppointmentSlotVisible;
            var lv = MLApplication.MLInstance.XViewFatory.CreateChangeTaskStatusReportListView(lvm);
            XApplication.Instance.NavigateTo(lv, NavigationType.Back);
            lvm.OnReportListDone += () =>
            {
                XApplication.Instance.BackToLastScreenModel(this, true, null, true);
            };

            lvm.ReportRows.CollectionChanged += (sender, e) =>
            {
                InitializeData();
            };

            // Removing the handler before adding it keeps one subscription, which Dispose removes.
            MLApplication.MLInstance.ResourceModel.PropertyChanged -= OnResourceModelPropertyChanged;
            MLApplication.MLInstance.ResourceModel.PropertyChanged += OnResourceModelPropertyChanged;
            UpdateTripStatusValues();
        }

        /// <summary>
        /// These helpers use the latest copy of Father from the task model and this screen's
        /// destination status.
        /// </summary>
        protected virtual bool IsStartTripToHomeVisible()
        {
            return MOT.Model.ResourceTripStatusHepler.Instance.StartTripToHomeAllowed(GetUptadedTask(Father), (TaskStatus)DestinationStatus);
        }

        protected virtual bool IsStartTripToHomeEnabled()
        {
            return MOT.Model.ResourceTripStatusHepler.Instance.StartTripToHomeEnabled(GetUptadedTask(Father), (TaskStatus)DestinationStatus);
        }

        protected virtual bool IsEndTripToHomeVisible()
        {
            return MOT.Model.ResourceTripStatusHepler.Instance.EndTripToHomeAllowed(GetUptadedTask(Father), (TaskStatus)DestinationStatus);
        }

        void OnResourceModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "TripStatus")
            {
                return;
            }
            CalculateProceedCommandEnabled();
        }

        /// <summary>
        /// Called after most state changes so the trip-to-home commands follow the current task and
        /// trip state.
        /// </summary>
        protected void UpdateTripStatusValues()
        {
            StartTripToHomeCommand.Visible = IsStartTripToHomeVisible();
            StartTripToHomeCommand.IsEnabled = IsStartTripToHomeEnabled();
            EndTripToHomeCommand.Visible = IsEndTripToHomeVisible();
        }

        /// <summary>
        /// Starts the trip through the async handler, then refreshes the command states right away.
        /// </summary>
        protected virtual EventResult OnStartTripToHomePre(MEvent ev)
        {
            MLApplication.MLInstance.ResourceModel.StartTripToHome(new TripToHomeAsyncHandler());
            UpdateTripStatusValues();
            return null;
        }

        protected virtual EventResult OnEndTripToHomePre(MEvent ev)
        {
            MLApplication.MLInstance.ResourceModel.EndTripToHome(new TripToHomeAsyncHandler(), STACKMARK, false);
            return null;
        }

        /// <summary>
        /// Falls back to the passed task when the model no longer holds a task with that id.
        /// </summary>
        MTask? GetUptadedTask(MTask t)
        {
            return MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(t.Id) ?? t;
        }
    }
}
