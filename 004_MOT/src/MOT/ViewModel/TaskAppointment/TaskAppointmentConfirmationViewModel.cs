/*
 * Gathers a day, a from time, a to time and a remark, then books the task for that span. Init must
 * be called first to set the handler and prefill the day and the start. OK runs in two steps:
 * OnOkPressedBack checks the fields, books and keeps the result in Booked, and OnOkPressedPost
 * then passes Booked to OnConfirmed. Cancel returns to the previous screen and ends the command as
 * canceled. Init, RemarkVisible and both OK steps are virtual, so a derived page can change them.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.calendar;

namespace MOT.ViewModel.TaskAppointment
{
    /// <summary>
    /// Confirmation page of a task appointment (TaskAppointmentConfirmationView): the day, the time
    /// from and to, and a remark. OK books the appointment for the task (TasksModel.BookAppointment)
    /// and hands it to OnConfirmed.
    /// </summary>
    public class TaskAppointmentConfirmationViewModel : XViewModel
    {
        private DateTime? _dateAppointment;
        private DateTime? _timeAppointmentFrom;
        private DateTime? _timeAppointmentTo;
        private string _remark;

        protected MTask Task { get; }

        /// <summary>True when the appointment also assigns the task (the calendars of the chosen day are given).</summary>
        protected bool WithAssignTask { get; }
        protected List<ICalendarItem> CalendarItems { get; }

        public Action<AppointmentConfirmed> OnConfirmed { get; set; }

        public MMenuCommand OkCommand { get; }
        public MMenuCommand CancelCommand { get; }

        public TaskAppointmentConfirmationViewModel(MTask task, bool withAssignTask, List<ICalendarItem> calendarItems)
        {
            Task = task;
            WithAssignTask = withAssignTask;
            CalendarItems = calendarItems ?? new List<ICalendarItem>();
            // OnOkPressedBack and OnOkPressedPost go in as the command's third and fourth
            // handlers; Booked is how the first hands its result to the second.
            OkCommand = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), null, OnOkPressedBack, OnOkPressedPost);
            CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), ev =>
            {
                XApplication.Instance.BackToPreviousScreen();
                return EventResult.Canceled();
            }, null, null);
        }

        public DateTime? DateAppointment { get => _dateAppointment; set => SetProperty(ref _dateAppointment, value); }
        public DateTime? TimeAppointmentFrom { get => _timeAppointmentFrom; set => SetProperty(ref _timeAppointmentFrom, value); }
        public DateTime? TimeAppointmentTo { get => _timeAppointmentTo; set => SetProperty(ref _timeAppointmentTo, value); }
        public string Remark { get => _remark; set => SetProperty(ref _remark, value); }
        public virtual bool RemarkVisible => false;

        /// <summary>Sets the handler of the booked appointment and the chosen day (also the start time).</summary>
        public virtual void Init(Action<AppointmentConfirmed> onConfirmed, DateTime? date)
        {
            OnConfirmed = onConfirmed;
            DateAppointment = date;
            // The start is prefilled with the whole chosen date, but only its hour and minute are
            // used later, so a date at midnight gives a 00:00 start.
            TimeAppointmentFrom = date;
        }

        protected AppointmentConfirmed Booked { get; private set; }

        /// <summary>Books the day from TimeAppointmentFrom to TimeAppointmentTo; the end must lie after the start.</summary>
        protected virtual EventResult OnOkPressedBack(MEvent ev, EventResult param)
        {
            // If any of the three fields is empty, OK is canceled without a message.
            if (DateAppointment == null || TimeAppointmentFrom == null || TimeAppointmentTo == null)
                return EventResult.Canceled();
            DateTime day = DateAppointment.Value;
            // Only the calendar day of DateAppointment is kept, combined with the hour and minute
            // of each time field, and seconds are zeroed.
            DateTime start = new DateTime(day.Year, day.Month, day.Day, TimeAppointmentFrom.Value.Hour, TimeAppointmentFrom.Value.Minute, 0);
            DateTime end = new DateTime(day.Year, day.Month, day.Day, TimeAppointmentTo.Value.Hour, TimeAppointmentTo.Value.Minute, 0);
            // The end must be strictly later, and both times fall on the same day: from 09:00 to
            // 09:00 is rejected, and from 23:00 to 01:00 is rejected too, because 01:00 is put on
            // the chosen day rather than the next.
            if (end <= start)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("TaskAppointment_EndConstraintError", "End must be after start"), MessageType.Error);
                return EventResult.Canceled();
            }

            MLApplication.MLInstance.MOTModel.TaskModel.BookAppointment(Task, new MAppointmentSlot() { StartDt = start, EndDt = end });
            // The result carries the task's Id, the remark as Text and the combined times; it is
            // also the value of the OK result.
            Booked = new AppointmentConfirmed() { Id = Task.Id, Text = Remark, Start = start, End = end };
            return EventResult.OK(Booked);
        }

        protected virtual void OnOkPressedPost(MEvent ev, EventResult param)
        {
            // Passes the last appointment set by OnOkPressedBack; Booked stays null until a
            // booking has gone through.
            OnConfirmed?.Invoke(Booked);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            // The menu shows OK first and Cancel second.
            screen.AddMenuElement(OkCommand);
            screen.AddMenuElement(CancelCommand);
        }
    }
}
