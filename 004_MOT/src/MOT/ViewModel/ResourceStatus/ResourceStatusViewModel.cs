/*
 * Shows the resource's status and calendars from the shared ResourceModel and offers the work-day
 * commands. Refresh copies both calendars into the bound CalendarInfos objects, raises change
 * notifications for the derived properties and then recomputes which commands are visible. It runs
 * on construction, on every activation and after a start, so changes made in the suspend, restart
 * or end dialogs appear when the user returns. Only the start command has a background step (a
 * service call); the other three just open their dialog.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Model;

namespace MOT.ViewModel.ResourceStatus
{
    /// <summary>
    /// Resource status screen (ResourceStatusView): the resource's status, today's time clock, the
    /// current and the planned calendar, and the menu commands that start, suspend, restart and end
    /// the work day. Starting makes the planned calendar the current one; the dialogs of the other
    /// three change the status (see ResourceWorkDialogViewModel).
    /// </summary>
    public class ResourceStatusViewModel : XViewModel
    {
        public MMenuCommand StartWorkCalendarCommand { get; }
        public MMenuCommand SuspendWorkCalendarCommand { get; }
        public MMenuCommand RestartWorkCalendarCommand { get; }
        public MMenuCommand EndWorkCalendarCommand { get; }

        /// <summary>
        /// Created once and refilled through Assign, so the view stays bound to the same two
        /// instances.
        /// </summary>
        public CalendarInfos CurrentResourceCalendar { get; } = new CalendarInfos();
        public CalendarInfos PlannedResourceCalendar { get; } = new CalendarInfos();

        public ResourceStatusViewModel()
        {
            StartWorkCalendarCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceStatus_StartWork", "Start work"), OnStartWorkPre, OnStartWorkBackround, OnStartWorkPost);
            // The pre step opens the dialog and returns Canceled; with no background or post step,
            // the command does nothing else here.
            SuspendWorkCalendarCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceStatus_SuspendWork", "Suspend work"), ev =>
            {
                Navigate(MLApplication.MLInstance.XViewFatory.CreateSuspendWorkView(new ResourceSuspendWorkViewModel()));
                return EventResult.Canceled();
            }, null, null);
            RestartWorkCalendarCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceStatus_RestartWork", "Restart work"), ev =>
            {
                Navigate(MLApplication.MLInstance.XViewFatory.CreateRestartWorkDialog(new ResourceRestartWorkViewModel()));
                return EventResult.Canceled();
            }, null, null);
            EndWorkCalendarCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceStatus_EndWork", "End work"), ev =>
            {
                Navigate(MLApplication.MLInstance.XViewFatory.CreateEndWorkDialog(new ResourceEndWorkViewModel()));
                return EventResult.Canceled();
            }, null, null);

            // Fills the calendars and sets the menu so the first display matches the model.
            Refresh();
        }

        /// <summary>
        /// Read anew on each access, so every property reflects the model's current state rather
        /// than a copy.
        /// </summary>
        protected ResourceModel ResourceModel => MLApplication.MLInstance.ResourceModel;

        public string ResourceStatus => ResourceModel.StatusString;

        /// <summary>Minutes worked and paused on the current calendar.</summary>
        public int? TimeClockWorkTime => ResourceModel.CurrentResourceCalendar?.WorkTime;
        public int? TimeClockPauseTime => ResourceModel.CurrentResourceCalendar?.PauseTime;

        /// <summary>
        /// These flags are recomputed from the model, not stored; StartWork's pre step and the
        /// start command's visibility depend on the planned one.
        /// </summary>
        public bool CurrentResourceCalendarValid => ResourceModel.CurrentResourceCalendar != null;
        public bool PlannedResourceCalendarValid => ResourceModel.PlannedResourceCalendar != null;

        protected void Navigate(XScreen screen)
        {
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>Reloads the shown calendars and the menu from the resource model.</summary>
        public virtual void Refresh()
        {
            CurrentResourceCalendar.Assign(ResourceModel.CurrentResourceCalendar);
            PlannedResourceCalendar.Assign(ResourceModel.PlannedResourceCalendar);
            OnPropertyChanged(nameof(ResourceStatus));
            OnPropertyChanged(nameof(TimeClockWorkTime));
            OnPropertyChanged(nameof(TimeClockPauseTime));
            OnPropertyChanged(nameof(CurrentResourceCalendarValid));
            OnPropertyChanged(nameof(PlannedResourceCalendarValid));
            RefreshMenuVisibilities();
        }

        /// <summary>
        /// Start is offered while idle with a planned calendar; suspend and end while working;
        /// restart while suspended.
        /// </summary>
        public virtual void RefreshMenuVisibilities()
        {
            int status = ResourceModel.Status;
            // Busy counts as working: with status Busy, suspend and end are shown while start and
            // restart are hidden.
            bool working = status == (int)ResourceStatusEnum.Working || status == (int)ResourceStatusEnum.Busy;
            // Idle without a planned calendar leaves all four commands hidden.
            StartWorkCalendarCommand.IsVisible = status == (int)ResourceStatusEnum.Idle && PlannedResourceCalendarValid;
            SuspendWorkCalendarCommand.IsVisible = working;
            SuspendWorkCalendarCommand.IsEnabled = IsSuspendCommandEnabled();
            RestartWorkCalendarCommand.IsVisible = status == (int)ResourceStatusEnum.Suspended;
            EndWorkCalendarCommand.IsVisible = working || status == (int)ResourceStatusEnum.Suspended;
        }

        /// <summary>
        /// Subclasses can disable suspend while it stays visible; the base class always allows it.
        /// </summary>
        protected virtual bool IsSuspendCommandEnabled()
        {
            return true;
        }

        protected virtual EventResult OnStartWorkPre(MEvent ev)
        {
            // Stops the command before the background step when there is no planned calendar to
            // start.
            return PlannedResourceCalendarValid ? EventResult.OK(null) : EventResult.Canceled();
        }

        /// <summary>
        /// The server starts the planned calendar (MResourceCalendarAction.START); it becomes the
        /// current one with the status the server answers, then the status is synchronised where
        /// the server changed it.
        /// </summary>
        protected virtual EventResult OnStartWorkBackround(MEvent ev, EventResult preResult)
        {
            MResourceCalendar planned = ResourceModel.PlannedResourceCalendar;
            var now = DateTime.Now;
            // The same timestamp goes to the server and to FirstWorkStart, so both record the same
            // moment.
            var result = MLApplication.MLInstance.MonoService.ResourceCalendarAction(new MResourceCalendarAction { Action = MResourceCalendarAction.START, ResourceCalendarId1 = planned.Id, TimeStamp = now });
            // Only the first start sets FirstWorkStart; a later start keeps the earlier time.
            if (planned.FirstWorkStart == null)
                planned.FirstWorkStart = now;
            planned.Started = true;
            // The planned calendar becomes the current one before the changed status is
            // synchronised with the hash the server returned.
            ResourceModel.UpdateCurrentResourceCalendar(planned, result.NewResourceStatus);
            ResourceModel.SynchronizeChangedStatus(result.NewHash);
            return EventResult.OK(null);
        }

        protected virtual void OnStartWorkPost(MEvent ev, EventResult backResult)
        {
            // Reloads the calendars, time clock and menu after the status change.
            Refresh();
        }

        public override void Activated(XScreen screen, ActivationDirection direction)
        {
            base.Activated(screen, direction);
            // Catches changes made while another screen was shown, such as in the work dialogs.
            Refresh();
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            // Adds all four commands; RefreshMenuVisibilities decides which ones are shown.
            screen.AddMenuElement(StartWorkCalendarCommand);
            screen.AddMenuElement(SuspendWorkCalendarCommand);
            screen.AddMenuElement(RestartWorkCalendarCommand);
            screen.AddMenuElement(EndWorkCalendarCommand);
        }
    }
}
