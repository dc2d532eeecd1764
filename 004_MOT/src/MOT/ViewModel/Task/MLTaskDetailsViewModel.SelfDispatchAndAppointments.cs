/*
 * Handles the task-details actions that change a task's state or open follow-up screens: closing,
 * resending pending reports, the self-dispatch variants, trip and work transitions, appointments,
 * and workbasket put/remove/forward. Most self-dispatch actions use a three-stage pattern. A Pre
 * method validates and either shows a confirmation or, when _hideTaskConfirmMessages is set,
 * executes an MEventHandler directly. The Back method makes the server call and returns its result
 * wrapped in EventResult.OK, and the Post method reads ResultValue and applies it to the local
 * task model. Trip, work, pending and close actions are sent as events to the shared TaskFSM with
 * OnTransitionDone as the completion callback, while appointment and report actions navigate
 * between screens using stack markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM;
using MOT.Communication;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Model;
using MOT.Synchronization;
using MOT.ViewModel.Report;
using MOT.ViewModel.ResourceCalendar;
using MOT.ViewModel.TaskAppointment;
using MOT.ViewModel.TaskList;
using MOT.Sql.calendar;
using X = EvviRel.AppBase.X;

namespace MOT.ViewModel.Task
{
    public partial class MLTaskDetailsViewModel: X.XViewModel, IDebugReport
    {
        #region Task close
        /// <summary>
        /// Sends a CloseEvent for MTask to the task state machine and returns OK rather than
        /// Canceled, unlike the trip and work handlers further down.
        /// </summary>
        private EventResult OnTaskClosePre(MEvent ev)
        {
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CloseEvent(), MTask, OnTransitionDone);
            return EventResult.OK(null);
        }

        /// <summary>
        /// Returns to the previous screen and raises a change notification for Status, so bound
        /// views read the status again after the close.
        /// </summary>
        private void OnTaskClosePost(MEvent ev, EventResult param)
        {
            // Switch back to the previous screen
            X.XApplication.Instance.BackToPreviousScreen();
            OnPropertyChanged("Status");
        }
        #endregion
        #region Edit pending report
        /// <summary>
        /// Opens the pending-report list for MTask in a web view. It first unwinds the navigation
        /// stack to STACKMARK_OVERVIEW, so the list sits above the overview. It returns Canceled
        /// because the remaining work runs in the OnReportListDone callback.
        /// </summary>
        protected virtual EventResult OnEditPendingReportPre( MEvent ev)
        {
            // switch to the edit view
            PendingReportListViewModel model = MLApplication.MLInstance.MLViewModelFactory.CreatePendingReportListViewModel(MTask);
            XScreen pendingReportScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/report/PendingReportList.html", model);
            X.XApplication.Instance.BackToPreviousMarker(STACKMARK_OVERVIEW, true, null, true);
            X.XApplication.Instance.NavigateTo(pendingReportScreen, NavigationType.Back);
            // When the list is closed, we proceed with the synchronization
            model.OnReportListDone += delegate() {
                SendPendingReports();
                X.XApplication.Instance.BackToPreviousScreen();
            };
            return EventResult.Canceled();
        }

        /// <summary>
        /// Looks up every stored report for this task and allocation, with the other filters left
        /// null, and sends each one with the current time and a new result handler per report. Menu
        /// visibility is refreshed even when no report is found.
        /// </summary>
        protected virtual void SendPendingReports()
        {
            foreach (MTaskReport taskReport in MLApplication.MLInstance.ReportManager.FindAll(MTask.Id, null, null, null, null, null, MTask.TaskAllocId))
            {
                MLApplication.MLInstance.MonoService.UpdateTaskReport(new UpdateTaskReportResultHandler(), taskReport, DateTime.Now);
            }
            SetMenusVisibilities();
        }
        #endregion

        #region Self dispatch project task
        /// <summary>
        /// The base implementation asks for no end-time confirmation on project self-dispatch;
        /// derived view models can override it to return true.
        /// </summary>
        protected virtual bool SelfDispatchProjectTaskRequireEndTimeConfirmation()
        {
            return false;
        }

        #endregion

        #region Self dispatch scheduled task
        #region Pre
        /// <summary>
        /// Refuses to start when the calendar parameter FUNC_ALLOW_STARTFUTURETASK for MOT is not
        /// allowed. Otherwise it asks for confirmation, or runs the handler at once when
        /// confirmations are hidden. Both paths return Canceled; the promotion itself happens in
        /// OnSelfDispatchScheduledTaskBack.
        /// </summary>
        protected virtual EventResult OnSelfDispatchScheduledTaskPre(MEvent ev)
        {
            if (!CheckSchedPartAllowParam("MOT", "FUNC_ALLOW_STARTFUTURETASK"))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("CurrentResourseCalendar_NotAllowedToStartFutureTask", "Calendar entry does not allow to start future task"));
                return EventResult.Canceled();
            }

            // are you sure
            MEventHandler confirmPressed = new MEventHandler(null, OnSelfDispatchScheduledTaskBack, null);
            // With confirmations hidden, the handler runs exactly as if the user had pressed
            // confirm.
            if (_hideTaskConfirmMessages)
            {
                MLApplication.MLInstance.ExecuteEvent(confirmPressed, null);
            }
            else
            {
                string title = MApplication.Translate("Confirm", "Confirm");
                string text = MApplication.Translate("TaskDetails_ConfirmStart", "Are you sure to start the task?");
                MApplication.Instance.ShowConfirmMessage(title, text, confirmPressed);
            }

            return EventResult.Canceled();
        }
        #endregion

        #region Back
        protected virtual EventResult OnSelfDispatchScheduledTaskBack(MEvent ev, EventResult param)
        {
            // Promotes the task to current through the state machine with no completion callback,
            // and returns null instead of a wrapped result.
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new PromoteToCurrentEvent(), MTask, null);
            return null;
        }
        #endregion
        #endregion

        #region Self dispatch work basket task
        #region Pre
        /// <summary>
        /// The base implementation skips the WorkbasketTaskStart dialog and goes straight to the
        /// plain start confirmation.
        /// </summary>
        protected virtual bool SelfDispatchRequireEndTimeConfirmation()
        {
            return false;
        }
        protected virtual EventResult OnSelfDispatchWorkBasketTaskPre(MEvent ev)
        {
          // The calendar-end check applies only to non-support tasks when a current resource
          // calendar with a period exists; without a calendar or period, the check is skipped.
          if (!MTask.Support && MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar != null && MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.Period != null)
          {
            var endTimeOfTask = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.Period.EndTime;
            //add Calendar Off Set end to allow start task before end calendar
            int timeOffSetEnd = 0;
            // Only a positive OffsetEnd extends the window. For example, a period ending at 17:00
            // with OffsetEnd 30 allows starting until 17:30, while OffsetEnd 0 or -10 leaves the
            // limit at 17:00.
            if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.OffsetEnd > 0)
            {
              timeOffSetEnd = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.OffsetEnd;
            }
            // A period with no end time is treated as already ended, so the task cannot be
            // started.
            if (!endTimeOfTask.HasValue || endTimeOfTask.Value.AddMinutes(timeOffSetEnd) < DateTime.Now)
            {
              MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("CurrentResourseCalendar_ended", "Sorry current resource calendar is ended, task not startable"));
              return EventResult.Canceled();
            }

          }

          // Even when the calendar is still open, starting from the workbasket also needs the
          // FUNC_ALLOW_WORKBASKET calendar parameter.
          if (!CheckSchedPartAllowParam("MOT", "FUNC_ALLOW_WORKBASKET"))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("CurrentResourseCalendar_NotAllowedStartWorkBasket", "Calendar entry does not allow to start from workbasket"));
                return EventResult.Canceled();
            }

            // Chooses between the simple confirmation and the WorkbasketTaskStart web dialog,
            // which receives this view model so it can continue the start itself.
            if (!SelfDispatchRequireEndTimeConfirmation())
            {
                ShowSelfDispatchStartDialog();
            }
            else
            {
                var model = MLApplication.MLInstance.MLViewModelFactory.CreateWorkbasketTaskStartViewModel(MTask, this);
                var handler = new WebViewHandler(model);
                var proxy = MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/WorkbasketTaskStart.html", model, handler);
                var dialog = new X.XDialog(proxy, model);
                X.XApplication.Instance.NavigateToDialog(dialog, model);
            }

            // Every path ends with Canceled; the actual start is carried by the confirmation
            // handler or the dialog.
            return EventResult.Canceled();
        }

        protected virtual void ShowSelfDispatchStartDialog()
        {
            // Pairs the workbasket acknowledge step with OnSelfDispatchTaskPost, which applies the
            // returned AcknowledgeTaskResult to the local model.
            MEventHandler confirmPressed = new MEventHandler(OnSelfDispatchWorkBasketTaskBack, OnSelfDispatchTaskPost);

            if (_hideTaskConfirmMessages)
            {
                MLApplication.MLInstance.ExecuteEvent(confirmPressed, null);
            }
            else
            {
                string title = MApplication.Translate("Confirm", "Confirm");
                string text = MApplication.Translate("TaskDetails_ConfirmStart", "Are you sure to start the task?");
                MApplication.Instance.ShowConfirmMessage(title, text, confirmPressed);
            }
        }

        #endregion
        /// <summary>
        /// Picks the status, as an int, that a task self-dispatched from the workbasket should
        /// reach. A task with GeolocationNotRelevant goes to InWork. When a trip time was computed,
        /// it goes to Accepted. Otherwise it goes to TripStarted.
        /// </summary>
        protected virtual int GetDestinationAfterSelfDispatchFromWb(bool computedTripTime)
        {
            if (MTask.GeolocationNotRelevant)
            {
                // Can't compute trip time without geolocation, then we have a work record and so we skip the TripStarted state
                return TaskStatus.InWork.ToInt();
            }
            else
            {
                if (computedTripTime)
                {
                    // Server start the trip and wait for last report to set the task IN_WORK
                    return TaskStatus.Accepted.ToInt();
                }
                else
                {
                    // Has escaped from server check of Geolocation, then we have to start trip client side
                    return TaskStatus.TripStarted.ToInt();
                }
            }
        }
        #region Back
        /// <summary>
        /// Do the back
        /// This implemented so that it can be overridden.
        /// </summary>
        /// <param name="param"></param>
        public virtual EventResult OnSelfDispatchWorkBasketTaskBack(MEvent ev, EventResult param)
        {
            // The planned duration defaults to 60 when the task has none. Trip time is computed
            // unless the task type's GEOLOCATION_NOT_RELEVANT parameter is true; a missing
            // parameter counts as false, so computeTripTime is true.
            AcknowledgeTaskResult atr = AcknowledgeTaskInWorkBasket(MTask,  (MTask.Duration == null) ? 60 : MTask.Duration.Value, !MTask.TaskType.IsParameterTrue("GEOLOCATION_NOT_RELEVANT", false), DateTime.Now);
            if(atr != null)
            {
                // When the server reports a new task id without a local task and that id equals
                // the current task's, the current MTask object is reused as the local task. For a
                // father task, each child is also marked Acknowledged.
                if(atr.NewTaskId.HasValue && atr.NewTaskLocal == null)
                {
                    if(atr.NewTaskId.Value == MTask.Id)
                    {
                        atr.NewTaskLocal = MTask;
                        if (MTask.IsFather){
                        	foreach(MTask child in MTask.Children.OrEmptyIfNull()){
                        		child.Status = TaskStatus.Acknowledged.ToInt();
                        	}
                        }
                        // Sets the local hash to -1, the same value the offline branch and the
                        // sync-query branch of AcknowledgeTaskInWorkBasket use.
                        atr.NewHashLocal = -1L;
                    }
                }
            }
            // The current task ends up Acknowledged whatever the server returned, even when atr is
            // null. In the offline branch this overwrites the Accepted status set there.
            MTask.Status = TaskStatus.Acknowledged.ToInt();
            return EventResult.OK(atr);
        }

        /// <summary>
        /// Offline, it updates the view model's MTask to Accepted, records the work locally with
        /// the current time, and returns a result pointing at MTask with hash -1. Online, it asks
        /// the server to acknowledge, passing the planned duration, the trip-time flag and motTime.
        /// </summary>
        public virtual AcknowledgeTaskResult AcknowledgeTaskInWorkBasket(MTask task, int plannedDuration, bool computeTripTime, DateTime? motTime)
        {
            if(MLApplication.MLInstance.OfflineManager.IsOffline())
            {
                MTask.Status = TaskStatus.Accepted.ToInt();
                MLApplication.MLInstance.MOTModel.TaskModel.RecordTaskWorkInternal(task, DateTime.Now,true, true, null, null, null, null, false);
                return new AcknowledgeTaskResult()
                {
                    NewTaskLocal = MTask,
                    NewHashLocal = -1L
                };
            }
            else
            {
                AcknowledgeTaskResult atr = MLApplication.MLInstance.MonoService.AcknowledgeTaskInWorkbasket(task.Id, plannedDuration, computeTripTime, motTime);
                // With SyncQuery enabled, a returned task id is cleared along with the local task,
                // so the id check in OnSelfDispatchWorkBasketTaskBack no longer matches and the
                // task details come from synchronization.
                if (MLApplication.MLInstance.MOTModel.SynchronizationManager.SyncQuery && atr != null)
                {
                    long? i = atr.NewTaskId;
                    if (i.HasValue)
                    {
                        // Need task detail
                        atr.NewTaskLocal = null;
                        atr.NewTaskId = null;
                        atr.NewHashLocal = -1L;
                    }
                }
                return atr;
            }
        }

        /// <summary>
        /// Do the post
        /// This implemented so that it can be overridden.
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="result"></param>
        protected virtual void OnSelfDispatchTaskPost(MEvent ev, EventResult result)
        {
            // A result value that is not an AcknowledgeTaskResult, or is null, leaves the local
            // model unchanged.
            AcknowledgeTaskResult atr = result.ResultValue as AcknowledgeTaskResult;
            if (atr != null)
            {
                // We have performed the change in local db, we don't have to push it in the offlinemanager again
                MLApplication.MLInstance.MOTModel.TaskModel.AcknowledgeTask(atr, true, false);
            }
        }
        #endregion
        #endregion

        #region Self dispatch pull task
        /// <summary>
        /// Pairs the pull-acknowledge server call with OnSelfDispatchPullTaskPost, and returns
        /// Canceled so the start happens only through the confirmation handler.
        /// </summary>
        private EventResult OnSelfDispatchPullTaskPre(MEvent ev)
        {
            MEventHandler confirmPressed = new MEventHandler(null, OnSelfDispatchPullTaskBack, OnSelfDispatchPullTaskPost);

            if (_hideTaskConfirmMessages)
            {
                MLApplication.MLInstance.ExecuteEvent(confirmPressed, null);
            }
            else
            {
                string title = MApplication.Translate("Confirm", "Confirm");
                string text = MApplication.Translate("TaskDetails_ConfirmStart", "Are you sure to start the task?");
                MApplication.Instance.ShowConfirmMessage(title, text, confirmPressed);
            }
            return EventResult.Canceled();
        }

        /// <summary>
        /// Do the back
        /// This implemented so that it can be overridden.
        /// </summary>
        /// <param name="param"></param>
        protected virtual EventResult OnSelfDispatchPullTaskBack(MEvent ev, EventResult param)
        {
            // First response me back confirming my request
            return EventResult.OK(MLApplication.MLInstance.MonoService.TaskRequestAcknowledgePull(MTask.Id));
        }

        /// <summary>
        /// Do the post
        /// This implemented so that it can be overridden.
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="result"></param>
        protected virtual void OnSelfDispatchPullTaskPost(MEvent ev, EventResult result)
        {
            // The as-cast gives null when the result value has another type; that value is handed
            // on to AcknowledgeTask without a check.
            AcknowledgeTaskResult atr = result.ResultValue as AcknowledgeTaskResult;

            // Simulate a synchro wiith the response
            MLApplication.MLInstance.MOTModel.TaskModel.AcknowledgeTask(atr, false, false);

            // Subscribers to OnSelfDispatchDone are told about the current task after the
            // acknowledgement has been applied.
            if (OnSelfDispatchDone != null)
            {
                OnSelfDispatchDone(MTask);
            }
        }

        #endregion

        #region Self dispatch first planned task
        /// <summary>
        /// Same confirmation flow as the other self-dispatch kinds, here wrapping the plain server
        /// acknowledge of MTask with the current time.
        /// </summary>
        protected virtual EventResult OnSelfDispatchFirstPlannedTaskPre(MEvent ev)
        {
            MEventHandler confirmPressed = new MEventHandler(null, OnSelfDispatchFirstPlannedTaskBack, OnSelfDispatchFirstPlannedTaskPost);

            if (_hideTaskConfirmMessages)
            {
                MLApplication.MLInstance.ExecuteEvent(confirmPressed, null);
            }
            else
            {
                string title = MApplication.Translate("Confirm", "Confirm");
                string text = MApplication.Translate("TaskDetails_ConfirmStart", "Are you sure to start the task?");
                MApplication.Instance.ShowConfirmMessage(title, text, confirmPressed);
            }
            return EventResult.Canceled();
        }

        /// <summary>
        /// Do the back
        /// This implemented so that it can be overridden.
        /// </summary>
        /// <param name="param"></param>
        protected virtual EventResult OnSelfDispatchFirstPlannedTaskBack(MEvent ev, EventResult param)
        {
            // First response me back confirming my request
            return EventResult.OK(MLApplication.MLInstance.MonoService.AcknowledgeTask(MTask.Id, DateTime.Now));
        }

        /// <summary>
        /// Do the post
        /// This implemented so that it can be overridden.
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="result"></param>
        protected virtual void OnSelfDispatchFirstPlannedTaskPost(MEvent ev, EventResult result)
        {
            AcknowledgeTaskResult atr = result.ResultValue as AcknowledgeTaskResult;

            // A missing new task id leads to a forced synchronization followed by opening the
            // active task, and the method returns before AcknowledgeTask is called.
            if (atr.NewTaskId == null)
            {
                // The first lambda runs the synchronization; the second opens the active task once
                // that step has finished, so the task list is current when it is shown.
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null,
                    (MEvent evv, EventResult preResult) =>
                    {
                        MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                        return EventResult.OK(null);
                    },
                    (MEvent evv, EventResult backResult) =>
                    {
                        // Go back to the already in progress task
                        MLApplication.MLInstance.OpenActiveTask(null);
                    }), null);
                return;

            }
            else if(atr.NewTaskId.Value == MTask.Id)
            {
                // When the server confirms the same id, the existing MTask object is used as the
                // local task instead of a separate copy.
                atr.NewTaskLocal = MTask;
            }

            // Simulate a synchro wiith the response
            MLApplication.MLInstance.MOTModel.TaskModel.AcknowledgeTask(atr, false, true);
        }

        #endregion

        #region Self dispatch shared task
        /// <summary>
        /// Starts a shared task after confirmation, or directly when confirmations are hidden,
        /// using OnSelfDispatchSharedTaskBack and OnSelfDispatchSharedTaskPost.
        /// </summary>
        protected virtual EventResult OnSelfDispatchSharedTaskPre(MEvent ev)
        {
            MEventHandler confirmPressed = new MEventHandler(null, OnSelfDispatchSharedTaskBack, OnSelfDispatchSharedTaskPost);
            if (_hideTaskConfirmMessages)
            {
                MLApplication.MLInstance.ExecuteEvent(confirmPressed, null);
            }
            else
            {
                string title = MApplication.Translate("Confirm", "Confirm");
                string text = MApplication.Translate("TaskDetails_ConfirmStart", "Are you sure to start the task?");
                MApplication.Instance.ShowConfirmMessage(title, text, confirmPressed);
            }
            return EventResult.Canceled();
        }

        public virtual EventResult OnSelfDispatchSharedTaskBack(MEvent ev, EventResult param)
        {
            // Asks the server to promote the task to current with the Acknowledged status and the
            // current time.
            PromoteToCurrentTaskResult atr = MLApplication.MLInstance.MonoService.PromoteToCurrentTask(MTask.Id, TaskStatus.Acknowledged.ToInt(), DateTime.Now);
            // Do a synchro now to switch the planned to current
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            return EventResult.OK(atr);
        }

        public virtual void OnSelfDispatchSharedTaskPost(MEvent ev, EventResult result)
        {
            // The hard cast expects the Back step to have produced a PromoteToCurrentTaskResult.
            // ActiveTask is read after the forced synchronization in OnSelfDispatchSharedTaskBack,
            // and the task is opened only when its id matches the promoted one.
            PromoteToCurrentTaskResult atr = (PromoteToCurrentTaskResult)result.ResultValue;
            MTask st = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            // If the promotion succeed, start the task
            if (atr.NewTaskId != null && st != null)
            {
                if (st.Id == atr.NewTaskId.Value)
                {
                    // If the promoted id is mapping with the active tasks, let's open the details
                    MLApplication.MLInstance.OpenActiveTask(null);
                }
            }

        }
        #endregion

        #region Task Start Trip

        /// <summary>
        /// Sends a StartTripEvent to the state machine, which reports back through
        /// OnTransitionDone. Returning Canceled stops any further event processing here.
        /// </summary>
        protected virtual EventResult OnTaskStartTripPre(MEvent ev)
        {
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new StartTripEvent(), MTask, OnTransitionDone);
            return EventResult.Canceled();
        }

        #endregion

        #region Task Resume Trip

        /// <summary>
        /// Sends a ResumeTripEvent to the state machine, with OnTransitionDone as the completion
        /// callback.
        /// </summary>
        protected virtual EventResult OnResumeTripTaskPre(MEvent ev)
        {
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new ResumeTripEvent(), MTask, OnTransitionDone);
            return EventResult.Canceled();
        }

        #endregion

        #region Task Resume Work

        /// <summary>
        /// Sends a ResumeWorkEvent to the state machine, with OnTransitionDone as the completion
        /// callback.
        /// </summary>
        protected virtual EventResult OnResumeWorkTaskPre(MEvent ev)
        {
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new ResumeWorkEvent(), MTask, OnTransitionDone);
            return EventResult.Canceled();
        }

        #endregion

        #region Task task customer pending

        /// <summary>
        /// Sends a CustomerPendingEvent to the state machine, with OnTransitionDone as the
        /// completion callback.
        /// </summary>
        protected virtual EventResult OnSetCustomerPendingPre(MEvent ev)
        {
          MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CustomerPendingEvent(), MTask, OnTransitionDone);
          return EventResult.Canceled();
       }

        #endregion

        #region Appointment booking
		/// <summary>
		/// Opens the appointment-booking web view for MTask. Booking happens only when the view
		/// invokes ConfirmCallBack, so this method itself returns Canceled.
		/// </summary>
		protected virtual EventResult OnAppointmentBooking(MEvent ev)
		{
			AppointmentBookingViewModel model = new AppointmentBookingViewModel(MTask);
			// The callback books the chosen slot for the given task. A CommunicationException is
			// shown to the user as an error message, and other exceptions are not caught here.
			model.ConfirmCallBack = delegate(MTask t, MAppointmentSlot slot) {
                try
                {
                    MLApplication.MLInstance.MOTModel.TaskModel.BookAppointment(t, slot);
                }
                catch (EvviRel.AppBase.Communication.Exceptions.CommunicationException ce)
                {
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), ce.Message, MessageType.Error);
                }
            };

			XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/AppointmentBooking.html", model);
			X.XApplication.Instance.NavigateTo(screen, NavigationType.Back);

			return EventResult.Canceled();
		}

        /// <summary>
        /// Opens the resource agenda for choosing an appointment date without assignment, because
        /// false is passed to the date-search model. The chosen date arrives in
        /// OnTaskAppointmentDateSelected.
        /// </summary>
        protected virtual EventResult OnSetTaskAppointmentPre(MEvent ev)
        {
            SetTaskAppointmentDateSearchViewModel model = MLApplication.MLInstance.MLViewModelFactory.CreateTaskAppointmentDateSearchViewModel(MTask, false);
            model.OnDateSelected = OnTaskAppointmentDateSelected;
            XScreen screen = MLApplication.MLInstance.XViewFatory.ResourceAgendaScreen(model);
            X.XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            return null;
        }

        protected virtual void OnTaskAppointmentDateSelected(DateTime? date, List<ICalendarItem> calendarItems)
        {
            // The calendar items are not passed on, since this is the non-assigning variant
            // (false, null).
            TaskAppointmentConfirmationViewModel model = MLApplication.MLInstance.MLViewModelFactory.CreateTaskAppointmentConfirmationViewModel(MTask, false, null);
            model.Init(OnTaskAppointmentConfirmed, date);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/TaskAppointment.html", model);
            // Unwinds to the calendar web view marker before pushing the confirmation screen, so
            // the agenda and confirmation do not pile up on the stack.
            X.XApplication.Instance.BackToPreviousMarker(CalendarViewModel.WebViewName, true, null, true);
            X.XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// After confirmation, unwinds first to the overview marker and then to the package
        /// overview marker.
        /// </summary>
        protected virtual void OnTaskAppointmentConfirmed(AppointmentConfirmed ac)
        {
            X.XApplication.Instance.BackToPreviousMarker(STACKMARK_OVERVIEW, true, null, true);
            X.XApplication.Instance.BackToPreviousMarker(STACKMARK_PACKAGE_OVERVIEW, true, null, true);
        }

        #endregion

        #region Set Task Appointment and Assign

        /// <summary>
        /// Same as OnSetTaskAppointmentPre but with assignment enabled, and the date arrives in
        /// OnTaskAppointmentAndAssignDateSelected.
        /// </summary>
        protected virtual EventResult OnSetTaskAppointmentAndAssignPre(MEvent ev)
        {
            SetTaskAppointmentDateSearchViewModel model = MLApplication.MLInstance.MLViewModelFactory.CreateTaskAppointmentDateSearchViewModel(MTask, true);
            model.OnDateSelected = OnTaskAppointmentAndAssignDateSelected;
            XScreen screen = MLApplication.MLInstance.XViewFatory.ResourceAgendaScreen(model);
            X.XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            return null;
        }

        protected virtual void OnTaskAppointmentAndAssignDateSelected(DateTime? date, List<ICalendarItem> calendars)
        {
            // Unlike the non-assigning variant, this passes the selected calendars to the
            // confirmation model along with the assign flag.
            TaskAppointmentConfirmationViewModel model = MLApplication.MLInstance.MLViewModelFactory.CreateTaskAppointmentConfirmationViewModel(MTask, true, calendars);
            model.Init(OnTaskAppointmentAndAssignConfirmed, date);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/TaskAppointment.html", model);
            X.XApplication.Instance.BackToPreviousMarker(CalendarViewModel.WebViewName, true, null, true);
            X.XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Returns to the task list marker, then starts an asynchronous synchronization of the
        /// TASKLIST set for other tasks. It also raises the synchronization notification when
        /// anyone is subscribed.
        /// </summary>
        protected virtual void OnTaskAppointmentAndAssignConfirmed(AppointmentConfirmed ac)
        {
            X.XApplication.Instance.BackToPreviousMarker("MLTaskList", true, null, true);
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null,
                SynchSetParameter.FromKeyAndParam("TASKLIST", TaskSyncType.OtherTasks));

            // ensure we go back from wb and force a new synch
            if (MLApplication.MLInstance.MOTModel.SynchronizationManager.SynchronizationNotificationEvt != null)
            {
                MLApplication.MLInstance.MOTModel.SynchronizationManager.SynchronizationNotificationEvt.Raise(this, null);
            }
        }

        #endregion

        /// <summary>
        /// Puts the task in the workbasket on the server, which returns a new task report id, and
        /// then replaces the local task with a workbasket entry. On a CommunicationException the
        /// error is shown, the local model is left as it was, and the result is Canceled.
        /// </summary>
        protected virtual EventResult OnPutInWbBack(MEvent ev, EventResult param)
        {
            try
            {
                long newTaskReportId = MLApplication.MLInstance.MonoService.PutTaskInWorkBasket(MTask.Id, MTask.Hid);
                // The task leaves the active task's place before it is stored as a workbasket task.
                MLApplication.MLInstance.MOTModel.TaskModel.RemoveTaskById(MTask.Id);
                // When the server has sent a fake task, we store it locally so that we can handle it localy when synchronizing
                MLApplication.MLInstance.MOTModel.TaskModel.PutNewTaskInWorkBasket(MTask, newTaskReportId);
            }
            catch (EvviRel.AppBase.Communication.Exceptions.CommunicationException ce)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), ce.Message, MessageType.Error);
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        /// <summary>
        /// Subtype used when building the task list opened after putting a task in the workbasket;
        /// the base implementation returns -1.
        /// </summary>
        protected virtual int BuildSubType {
            get {
                return -1;
            }
        }

        /// <summary>
        /// Builds a task list of type 1 with BuildSubType and shows it with Substitute navigation
        /// in place of the current screen.
        /// </summary>
        private void OnPutInWbPost(MEvent ev, EventResult param)
        {
            MLTasksListViewModel model = MLApplication.MLInstance.MLViewModelFactory.CreateTasksListViewModel(new MLTaskListType(1, BuildSubType));
            XScreen screen = MLApplication.MLInstance.XViewFatory.CrateTaskListView(model);
            X.XApplication.Instance.NavigateTo(screen, NavigationType.Substitute);
        }

        /// <summary>
        /// Asks the user to confirm returning the task; only a confirmation leads to
        /// OnRemoveFromWbConfirmed.
        /// </summary>
        protected virtual EventResult OnRemoveFromWb(MEvent ev)
        {
            MEventHandler eventHandler = new MEventHandler(OnRemoveFromWbConfirmed);
            MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("RemoveFromWb", "Return Task"), MApplication.Translate("Sure", "Are you sure?"), eventHandler);
            return EventResult.Canceled();
        }

        /// <summary>
        /// Removes the task from the workbasket on the server, then from the local model, and
        /// leaves the screen. A CommunicationException shows an error and stays on the screen, and
        /// both paths return Canceled.
        /// </summary>
        protected virtual EventResult OnRemoveFromWbConfirmed(MEvent _event)
        {
            try
            {
                MLApplication.MLInstance.MonoService.RemoveFromWb(MTask.Id, MTask.Hid);
                // Remove task will not refresh the resource status
                MLApplication.MLInstance.MOTModel.TaskModel.RemoveTaskById(MTask.Id);
                X.XApplication.Instance.BackToPreviousScreen();
            }
            catch (EvviRel.AppBase.Communication.Exceptions.CommunicationException ce)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), ce.Message, MessageType.Error);
            }
            return EventResult.Canceled();
        }

        /// <summary>
        /// Returns a new forward-task view model for MTask as the result value, for the forward
        /// action to use.
        /// </summary>
        protected virtual EventResult OnForwardSeBack(MEvent ev, EventResult param)
        {
            return EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateForwardTaskViewModel(MTask));
        }

    }
}
