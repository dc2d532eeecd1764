/*
 * Guards a task status transition behind report entry and user confirmation. Execute either
 * accepts an event already marked ReportsConfirmed, or sends a packet (father task) to
 * ExecuteForPaket and a single task to ExecuteForTask. Those methods gather the report templates
 * for the destination status. When work is needed they post a report chooser or open a single
 * report view, then throw FSMActionException so the current transition is cancelled. The UI
 * callbacks later set ReportsConfirmed and/or UserConfirmed on the event and dispatch it again
 * through context.FSM; that re-enters Execute and lets this action pass. IsSetAppointment,
 * IsSetAppointmentSlot and ConfirmationMessage are instance state written during the first pass
 * and read later by the chooser and confirmation methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;
using MOT.Managers;
using MOT.Model;
using MOT.ViewModel;
using MOT.ViewModel.Report;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class CheckReportsAction : TaskFsmAction
    {
        private bool _showConfirmMessage;

        /// <summary>
        /// Optional report type codes passed to TaskUtils.GetTaskReports to narrow which templates
        /// are collected; they are used only through GetTaskReports, so an override of that method
        /// may ignore them.
        /// </summary>
        public int[] ReportTypeFilter { get; set; }

        /// <summary>
        /// Reads as true only when the instance flag is set and the application-wide
        /// HideAllTaskConfirmMsg is off, so the global setting suppresses the prompt for every
        /// action of this kind without changing its configuration.
        /// </summary>
        public bool ShowConfirmMessage { 
            get { 
                return _showConfirmMessage && !MLApplication.MLInstance.HideAllTaskConfirmMsg;
            } 
            set { _showConfirmMessage = value; } 
        }

        public string ConfirmationMessage { get; set; }

        public bool IsSetAppointment { get; set; }

        public bool IsSetAppointmentSlot { get; set; }

        public bool AllowPurchaseMaterial { get; set; }

        /// <summary>
        /// Maps a context to the navigation marker name passed to BackToPreviousMarker after a
        /// report view, chooser or confirmation finishes; the constructor sets it to
        /// DefaultBackScreenLogic.
        /// </summary>
        public Func<TaskFsmContext, String> BackScreenLogic { get; set; }

        /// <summary>
        /// When true, ExecuteForTask interrupts a close with the decision node choice before any
        /// report handling; set it to false to skip that step.
        /// </summary>
        public bool CheckDecision = true;

        public CheckReportsAction()
        {
            ShowConfirmMessage = true;
            AllowPurchaseMaterial = false;
            BackScreenLogic = DefaultBackScreenLogic;
        }

        /// <summary>
        /// Decides whether the trip-to-home option forces the report chooser to open. A child that
        /// is the only active child of its father is checked as the father, so a one-item packet is
        /// matched against the active task id of the packet. The result is true only if that task
        /// is the active task and ResourceTripStatusHepler allows starting or ending a trip to home
        /// for the destination status.
        /// </summary>
        protected bool IsTripToHomeEnabled(Communication.Datatypes.Task.MTask task, TaskStatus destinationStatus)
        {
            var trueTask = ((task.IsChild && task.Father?.GetActiveChildrenCount() == 1) ? (task.Father ?? task) : task);
            return MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null && trueTask.Id ==
                   MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id &&
                   ResourceTripStatusHepler.Instance != null &&
                   (ResourceTripStatusHepler.Instance.StartTripToHomeAllowed(trueTask, destinationStatus) ||
                    ResourceTripStatusHepler.Instance.EndTripToHomeAllowed(trueTask, destinationStatus));
        }

        /// <summary>
        /// Entry point for each transition. On a second pass (ReportsConfirmed set by a chooser or
        /// confirmation callback) it only re-checks the reports and always returns, so this action
        /// lets the transition through even if the check throws. On a first pass it builds the
        /// confirmation text and delegates by task kind.
        /// </summary>
        public override void Execute(TaskFsmContext context)
        {
            TaskFsmEvent ev = context.CurrentEvent;
            Communication.Datatypes.Task.MTask task = context.Task;
            int destinationStatus = context.CurrentTransition.NextState.Code;
            // skip validation phase - it must be done in platform dependent validation event
            if (ev.ReportsConfirmed)
            {
                // Best-effort double check: for a packet it queries ContainsTransition for each
                // child and then AreReportFulfilled on the father. Any exception, including the
                // ReportException thrown here, is only logged.
                try
                {
                    if (task.IsFather)
                    {
                        foreach (var child in task.Children)
                        {
                            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(child.Status, destinationStatus, context.CurrentEvent.Name);
                        }

                        if (!MLApplication.MLInstance.ReportManager.AreReportFulfilled(task, (TaskStatus)destinationStatus))
                        {
                            throw new ReportException(MApplication.Translate("NotAllReportsFilled", "Not all reports has been fullfilled"));
                        }
                    }
                    else
                    {
                        if (!MLApplication.MLInstance.ReportManager.AreReportFulfilled(task, (TaskStatus)destinationStatus))
                        {
                            throw new ReportException(MApplication.Translate("NotAllReportsFilled", "Not all reports has been fullfilled"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.info("CheckReportsAction: Double check failed! Error Ingored " + ex.Message);
                }
                return;
            }


            if (ShowConfirmMessage)
            {
                // Computed once here so that OnReportDone, which runs later from a view callback,
                // reuses the same text through the ConfirmationMessage property.
                ConfirmationMessage = GetConfirmMessage(context);
            }

            if (task.IsFather)
            {
                ExecuteForPaket(context);
            }
            else
            {
                ExecuteForTask(context);
            }
        }

        protected virtual string GetConfirmMessage(TaskFsmContext context)
        {
            // Formats the translated prompt with the destination status name, read from the
            // action's own Transition.NextState rather than from context.CurrentTransition.
            return MApplication.Translate("ReportManager_ConfirmTaskStatusTransition", "Transit to status {0} ?", ((TaskStatus)Transition.NextState.Code).AsString());
        }

        /// <summary>
        /// Packet variant. The appointment flags come from the event only when it is a HoldEvent,
        /// and they are stored on the instance for OpenPacketReportChooser to read.
        /// </summary>
        public virtual void ExecuteForPaket(TaskFsmContext context)
        {
            TaskFsmEvent ev = context.CurrentEvent;            
            Communication.Datatypes.Task.MTask task = context.Task;
            int destinationStatus = context.CurrentTransition.NextState.Code;
            HoldEvent holdEvent = ev as HoldEvent;
            IsSetAppointment = holdEvent != null && holdEvent.IsSetAppointment;
            IsSetAppointmentSlot = holdEvent != null && holdEvent.IsSetAppointmentSlot;


            List <MReportTemplate> taskreports = new List<MReportTemplate>();

            // Only children for which the FSM has a transition from their current status to the
            // destination under this event name contribute templates; children that cannot make
            // the move add no reports.
            foreach (Communication.Datatypes.Task.MTask child in task.Children)
            {                
                if (MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(child.Status, destinationStatus, context.CurrentEvent.Name))
                {                    
                    List<MReportTemplate> reports = GetTaskReports(child, (TaskStatus)destinationStatus);
                    taskreports.AddRange(reports);
                }
            }

            // Report handling starts when any child has a template or the trip-to-home option
            // applies; otherwise control falls through to the plain confirmation prompt.
            if (((taskreports != null && taskreports.Any()) || IsTripToHomeEnabled(task, (TaskStatus) destinationStatus)))
            {
                // The first non-null template drives the work basket info and the lookup of an
                // already saved report. It is null when only trip-to-home triggered this branch.
                var tr = taskreports.FirstOrDefault(x => x != null);
                var hEv = context.CurrentEvent as HoldEvent;
                if (hEv != null && tr != null)
                {
                    SetAddInfoInworkBasket(context, tr);
                }
                MTaskReport tmpReport = null;
                if (tr != null)//Check if report already ben edited once
                {
                    // Looks for a report saved earlier for the same task, report type, template
                    // id, source status, destination status and allocation; the first match is
                    // reused instead of creating a new MTaskReport.
                    var reports = MLApplication.MLInstance.ReportManager.FindAll(task.Id, tr.ReportType,
                        tr.EntityTemplReportTemplId, null, task.Status,
                        destinationStatus, task.TaskAllocId);
                    if (reports != null && reports.Any()) tmpReport = reports[0];
                }

                    // The chooser opens if any of these holds: at least one template, a multi-copy
                    // or optional first template, an existing fulfilled report, trip-to-home, an
                    // appointment or slot request, or AllowPurchaseMaterial. Packets test Count >=
                    // 1, where single tasks test Count > 1.
                    if (taskreports.Count >= 1
                        ||
                        (tr != null &&
                         (
                             tr.MultiCopies || tr.Mandatory == false))
                        ||
                        (tmpReport != null && tmpReport.Status == (int)MReport.ReportStatus.Fullfilled) ||
                        IsTripToHomeEnabled(task, (TaskStatus) destinationStatus) || IsSetAppointment ||
                        IsSetAppointmentSlot ||
                        AllowPurchaseMaterial)
                {
                    //// открываем поп-ап для выбоа отчёта
                    var clonedCtx = context.Clone();

                    // The chooser is posted to the UI thread with a cloned context, and the
                    // exception that follows cancels this transition. The chooser later dispatches
                    // the event again with ReportsConfirmed set.
                    MLApplication.MLInstance.PostponeExecuteInUI(() => OpenPacketReportChooser(task, destinationStatus, clonedCtx), null);
                    // и отменяем переход
                    throw new Exceptions.FSMActionException("Multiple reports to choose");
                }

                
                if (tmpReport == null)
                {
                    tmpReport=new MTaskReport(tr, task.Id, task.TaskAllocId);
                }


                // единственный возможный отчет - просто открываем его.
                var fsmCtz = new TaskFsmContext(context);
                // Opens the single report view directly. tmpReport is captured by the close
                // callback, which checks its status after the user leaves the view.
                var reportContext = new ReportContext(task, tr, tmpReport, 0,task.Status, destinationStatus, task.TaskAllocId);
                MLApplication.MLInstance.ReportManager.ShowReportView(reportContext,
                   (sender, args) =>
                   {
                       // On a report status of 0 the user is only sent back and the transition
                       // stays cancelled; any other status continues with OnReportDone.
                       if (tmpReport.Status == 0)
                       {
                           XApplication.Instance.BackToPreviousMarker(BackScreenLogic(context), true);
                           return;
                       }
                       OnReportDone(fsmCtz);
                   }
               );

                // отменяем переход
                throw new Exceptions.FSMActionException("taskReport to be confirmed");
            }


            // подтверждениие от пользователя
            if (ShowConfirmMessage && !context.CurrentEvent.UserConfirmed)
            {
                // No reports are needed here. Without prior user confirmation the prompt is shown,
                // and OpenConfirmMessage throws, cancelling the transition until
                // OnTransitionConfirmedBack dispatches it again with UserConfirmed set.
                OpenConfirmMessage(context, ConfirmationMessage, OnTransitionConfirmedBack, OnTransitionConfirmedPost,
                  ((TaskStatus)destinationStatus).AsString());
            }
        }

        /// <summary>
        /// Shows the translated confirm dialog with a clone of the context as its payload, which
        /// the confirmation handlers read back from ev.Additional. It then always throws, so the
        /// pending transition is cancelled.
        /// </summary>
        protected virtual void OpenConfirmMessage(TaskFsmContext context, string confirmationMessage, MEventHandler.EventDelegateBack onTransitionConfirmedBack, MEventHandler.EventDelegatePost onTransitionConfirmedPost, string destinationStatus)
        {
            var confirmation = MApplication.Translate("Confirm", "Confirm");

            MApplication.Instance.ShowConfirmMessage(confirmation, confirmationMessage
                , new MEventHandler(null, onTransitionConfirmedBack, onTransitionConfirmedPost), null,
            context.Clone());
            //отменяем переход
            throw new Exceptions.FSMActionException(String.Format("User must confirm transition to status {0}", destinationStatus));
        }

        /// <summary>
        /// Открытие отчетов (одного не обязательного или списка) 
        /// </summary>
        /// <param name="context"></param>
        public virtual void ExecuteForTask(TaskFsmContext context)
        {
            TaskFsmEvent ev = context.CurrentEvent;
            Communication.Datatypes.Task.MTask task = context.Task;
            int destinationStatus = context.CurrentTransition.NextState.Code;

            var closeEv = ev as CloseEvent;

            // For a CloseEvent to Closed, when the decision node has not been taken and has
            // decisions, the decision choice opens first and the transition is cancelled before
            // any report work; CheckDecision set to false skips this.
            if (destinationStatus == (int) TaskStatus.Closed && CheckDecision && closeEv != null && !closeEv.DecisionNodeTaken && task.DecisionNode != null && !task.DecisionNode.Decisions.IsNullOrEmpty())
            {
                MLApplication.MLInstance.MOTModel.TaskModel.OpenDecisionNodeChoice(task);

                throw new Exceptions.FSMActionException(null, false, true);
            }

            var holdEvent = ev as HoldEvent;
            IsSetAppointment = holdEvent != null && holdEvent.IsSetAppointment;
            IsSetAppointmentSlot = holdEvent != null && holdEvent.IsSetAppointmentSlot;

            // Unlike the packet path, templates come from the task itself, with ReportTypeFilter
            // applied through GetTaskReports.
            List<MReportTemplate> taskreports = GetTaskReports(task,(TaskStatus) destinationStatus);

            if (((taskreports != null && taskreports.Any()) || IsTripToHomeEnabled(task, (TaskStatus)destinationStatus)))
            {
                var tr = taskreports.FirstOrDefault(x => x != null);
                var hEv = context.CurrentEvent as HoldEvent;
                if (hEv != null && tr != null)
                {
                    SetAddInfoInworkBasket(context, tr);
                }
                // Extension point called before the saved-report lookup and the chooser decision,
                // so a subclass can alter the collected templates in place.
                CustomizeReportTemplate(context, taskreports);
                MTaskReport tmpReport = null;
                if (tr != null)//Check if report already ben edited once
                {
                    var reports = MLApplication.MLInstance.ReportManager.FindAll(task.Id, tr.ReportType,
                        tr.EntityTemplReportTemplId, null, task.Status,
                        destinationStatus, task.TaskAllocId);
                    if (reports != null && reports.Any()) tmpReport = reports[0];
                }

             
                // Example: one mandatory, single-copy template, no fulfilled report on file, no
                // trip-to-home, no appointment flags and AllowPurchaseMaterial false make every
                // term false, so that report opens directly below. A second template (Count 2 > 1)
                // or AllowPurchaseMaterial set to true sends the user to the chooser instead.
                if (
                    taskreports.Count > 1
                    ||
                    (tr != null &&
                     (
                         tr.MultiCopies || tr.Mandatory == false))
                    ||
                    (tmpReport != null && tmpReport.Status == (int)MReport.ReportStatus.Fullfilled) ||
                    IsTripToHomeEnabled(task, (TaskStatus)destinationStatus) || IsSetAppointment || IsSetAppointmentSlot ||
                    AllowPurchaseMaterial)
                {
                    //// открываем поп-ап для выбоа отчёта
                    var clonedCtx = context.Clone();

                    MLApplication.MLInstance.PostponeExecuteInUI(() => OpenReportChooser(task, destinationStatus, clonedCtx, taskreports), null);
                    // и отменяем переход
                    throw new Exceptions.FSMActionException("Multiple reports to choose");
                }
                else
                {
                    // A new report bound to the template, task and allocation is created only when
                    // no saved one was found.
                    if (tmpReport == null)
                    {
                        tmpReport = new MTaskReport(tr, task.Id, task.TaskAllocId);
                    }

                }


                // единственный возможный отчет - просто открываем его. 
                var fsmCtz = new TaskFsmContext(context);
                // CurrentEvent is set to the same event object, so OnReportDone reads this event's
                // UserConfirmed flag.
                fsmCtz.CurrentEvent = context.CurrentEvent;
                var reportContext = new ReportContext(task, tr, tmpReport, 0, task.Status, destinationStatus, task.TaskAllocId);
                MLApplication.MLInstance.ReportManager.ShowReportView(reportContext,
                    (sender, args) =>
                    {
                        // Same close rule as the packet path: status 0 returns to the back marker
                        // and leaves the transition cancelled.
                        if (tmpReport.Status == 0)
                        {
                            XApplication.Instance.BackToPreviousMarker(BackScreenLogic(context), true);
                            return;
                        }
                        OnReportDone(fsmCtz);
                    }
                );

                // отменяем переход
                throw new Exceptions.FSMActionException("taskReport to be confirmed");
            }

            // подтверждениие от пользователя
            if (ShowConfirmMessage && !context.CurrentEvent.UserConfirmed)
            {
                // If an override of OpenConfirmMessage returns instead of throwing, the statement
                // after it still cancels the transition.
                OpenConfirmMessage(context, ConfirmationMessage, OnTransitionConfirmedBack, OnTransitionConfirmedPost, ((TaskStatus)destinationStatus).AsString());
                //отменяем переход
                throw new Exceptions.FSMActionException(
                    String.Format("User must confirm transition to status {0}", ((TaskStatus)destinationStatus).AsString()));
            }
        }

        /// <summary>
        /// Copies the HoldEvent's IntoWorkbasket value into the template as additional info.
        /// Callers invoke it only when the current event is a HoldEvent, because the cast requires
        /// one.
        /// </summary>
        protected virtual void SetAddInfoInworkBasket(TaskFsmContext context, MReportTemplate tr)
        {
            tr.SetAdditionalInfo("IntoWorkbasket", ((HoldEvent)context.CurrentEvent).IntoWorkbasket);
        }

        protected virtual void CustomizeReportTemplate(TaskFsmContext context, List<MReportTemplate> taskreports)
        {
            //no implementation by default;    
        }
        /// <summary>
        /// Virtual so subclasses can change the template lookup; the base delegates to TaskUtils
        /// with ReportTypeFilter.
        /// </summary>
        public virtual List<MReportTemplate> GetTaskReports(Communication.Datatypes.Task.MTask task, TaskStatus destinationStatus)
        {
            return TaskUtils.GetTaskReports(task, destinationStatus, ReportTypeFilter);
        }

        public virtual ChangeTaskStatusReportListViewModel CreateChangeTaskStatusReportListViewModel(TaskFsmContext context, Communication.Datatypes.Task.MTask task, List<MReportTemplate> reports, int srcStatus, int dstStatus)
        {
            // The base passes task.Status as the source status and ignores the context and
            // srcStatus arguments.
            return MLApplication.MLInstance.MLViewModelFactory.CreateChangeTaskStatusReportListViewModel(task, reports, task.Status, dstStatus);
        }

        /// <summary>
        /// Single-task chooser. It builds the view model from the templates, mirrors the
        /// appointment flags, resets navigation to the TaskOverview marker and shows the list view.
        /// </summary>
        protected virtual void OpenReportChooser(Communication.Datatypes.Task.MTask task, int destinationStatus, TaskFsmContext context, List<MReportTemplate> taskreports)
        {
            ChangeTaskStatusReportListViewModel changeTaskStatusReportListVM = CreateChangeTaskStatusReportListViewModel(context, task, taskreports, task.Status, destinationStatus);

            changeTaskStatusReportListVM.IsSetAppointmentVisible = IsSetAppointment;
            changeTaskStatusReportListVM.IsSetAppointmentSlotVisible = IsSetAppointmentSlot;

            var psetTaskStatus = MLApplication.MLInstance.XViewFatory.CreateChangeTaskStatusReportListView(changeTaskStatusReportListVM);

            XApplication.Instance.BackToPreviousMarker("TaskOverview", true);
            XApplication.Instance.NavigateTo(psetTaskStatus, NavigationType.Back);

            TaskFsmEvent fsmEv = context.CurrentEvent;
            // When the user finishes the list, the handler throws ReportException if reports are
            // still unfulfilled. Otherwise it copies the chosen appointment interval or slot into
            // the HoldEvent, marks the event ReportsConfirmed and dispatches it again, so Execute
            // takes its early-return branch.
            changeTaskStatusReportListVM.OnReportListDone += () =>
            {
                if (!MLApplication.MLInstance.ReportManager.AreReportFulfilled(task, (TaskStatus)destinationStatus))
                {
                    throw new ReportException(MApplication.Translate("NotAllReportsFilled", "Not all reports has been fullfilled"));
                }

                HoldEvent holdEvent = fsmEv as HoldEvent;
                if (holdEvent!=null && holdEvent.IsSetAppointment)
                {
                    holdEvent.AppointmentInterval = changeTaskStatusReportListVM.AppointmentInterval;
                }
                
                if (holdEvent != null && holdEvent.IsSetAppointmentSlot)
                {
                    holdEvent.AppointmentSlot = changeTaskStatusReportListVM.AppointmentSlot;
                }

                fsmEv.ReportsConfirmed = true;

                // Dispatches with the cloned context received from ExecuteForTask; navigation back
                // happens only after the dispatch returns.
                context.FSM.DispatchEvent(fsmEv, task, context);


                XApplication.Instance.BackToPreviousMarker(BackScreenLogic(context), true);
            };
        }        

        protected virtual void OpenPacketReportChooser(Communication.Datatypes.Task.MTask task, int destinationStatus, TaskFsmContext context)
        {
            // Packet chooser. Its view model is built from the packet task, destination and event
            // name, and it is shown as a web view screen after returning to the TaskOverview
            // marker.
            var viewPackageCommitChange = MLApplication.MLInstance.MLViewModelFactory.CreateChangePacketStatusReportListViewModel(task, destinationStatus, context.CurrentEvent.Name);
            viewPackageCommitChange.IsSetAppointmentVisible = IsSetAppointment;
            viewPackageCommitChange.IsSetAppointmentSlotVisible = IsSetAppointmentSlot;

            var psetTaskStatus = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/report/ChangePacketStatusReportList.html", viewPackageCommitChange, null, "/task/report/ChangePacketStatusReportList.html");

            XApplication.Instance.BackToPreviousMarker("TaskOverview", true);
            XApplication.Instance.NavigateTo(psetTaskStatus, NavigationType.Back);

            // The done handler captures a fresh copy of the context. No fulfilment check runs
            // here; the only check on re-dispatch is the logged double check in Execute.
            var fsmCtx = new TaskFsmContext(context);
            var fsmEv = fsmCtx.CurrentEvent;

            viewPackageCommitChange.OnReportListDone += () =>
            {
                fsmEv.ReportsConfirmed = true;
                fsmCtx.FSM.DispatchEvent(fsmEv, task, fsmCtx);

                XApplication.Instance.BackToPreviousMarker(BackScreenLogic(fsmCtx), true);
            };
        }

        /// <summary>
        /// Called after a single report view closes with a non-zero status. When confirmation is
        /// required it shows the prompt with a confirm handler and an abort handler; otherwise it
        /// runs the confirm handlers directly through Platform.ExecuteEvent with the same context.
        /// </summary>
        protected void OnReportDone(TaskFsmContext fsmCtx)
        {
            var task = fsmCtx.Task;

            if (ShowConfirmMessage && !fsmCtx.CurrentEvent.UserConfirmed)
            {
                // подтверждениие от пользователя
                MEventHandler evenHandler = new MEventHandler(null, OnTransitionConfirmedBack, OnTransitionConfirmedPost);
                // Passed as the first handler of the abort MEventHandler; see
                // OnTransitionAbortPre.
                MEventHandler eventHandlerA = new MEventHandler(OnTransitionAbortPre, null, null);
                MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), ConfirmationMessage
                    , evenHandler, eventHandlerA,
                    fsmCtx);

                return;
            }

            var evenHandler2 = new MEventHandler(null, OnTransitionConfirmedBack,
                OnTransitionConfirmedPost);
            MApplication.Instance.Platform.ExecuteEvent(evenHandler2,fsmCtx );
        }

        /// <summary>
        /// Chooses the back marker. Example: a child task moving to Closed returns
        /// "/task/package/PackageOverview.html", while the same child moving to any other status
        /// returns "TaskOverview", since outside a close only a father goes to the package
        /// overview.
        /// </summary>
        private String DefaultBackScreenLogic(TaskFsmContext context)
        {
            if(context.CurrentTransition!= null)
            {
                var destinationStatus = context.CurrentTransition.NextState.Code;
                // Completed counts as a close only when the task has AutoCloseIfNoReports set.
                if(destinationStatus == TaskStatus.Closed.ToInt() || (destinationStatus == TaskStatus.Completed.ToInt() && context.Task.AutoCloseIfNoReports))
                {
                    var task = context.Task;
                    if (task.IsChild)
                    {
                        return "/task/package/PackageOverview.html";
                    }
                    else if (task.IsFather)
                    {
                        return "/task/package/PackageOverview.html";
                    }
                    return "TaskOverview";
                }
            }

            if (context.Task.IsFather)
            {
                return "/task/package/PackageOverview.html";
            }

            return "TaskOverview";
        }


        // 1. Транзакция подтверждена пользователем
        protected EventResult OnTransitionConfirmedBack(MEvent ev, EventResult param)
        {
            // ev.Additional must be a TaskFsmContext. Setting both flags and dispatching again
            // makes the re-entered Execute return early, so this action lets the transition
            // through.
            TaskFsmContext ctx = ev.Additional as TaskFsmContext;

            ctx.CurrentEvent.UserConfirmed = true;
            ctx.CurrentEvent.ReportsConfirmed = true;

            ctx.FSM.DispatchEvent(ctx.CurrentEvent, ctx.Task, ctx);


            return EventResult.OK();
        }

        // 1.5
        protected void OnTransitionConfirmedPost(MEvent ev, EventResult param)
        {
            // Navigates back to the marker that BackScreenLogic chooses for the carried context.
            TaskFsmContext ctx = ev.Additional as TaskFsmContext;
            XApplication.Instance.BackToPreviousMarker(BackScreenLogic(ctx), true);
        }

        /// <summary>
        /// On abort the flags are set on the event, but it is not dispatched, so the transition
        /// stays cancelled; the user is only navigated back, and null is returned.
        /// </summary>
        protected EventResult OnTransitionAbortPre(MEvent ev)
        {
            TaskFsmContext ctx = ev.Additional as TaskFsmContext;

            ctx.CurrentEvent.UserConfirmed = true;
            ctx.CurrentEvent.ReportsConfirmed = true;            

            XApplication.Instance.BackToPreviousMarker(BackScreenLogic(ctx), true);
            return null;
        }
    }
}
