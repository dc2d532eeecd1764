/*
 * Shows the resource agenda calendar so the user can pick a start time for a task appointment.
 * While it is alive, it reloads its data whenever the task model reports a storage change. Picking
 * a future slot navigates back to the calendar web view marker and works out the appointment end
 * from the task duration. When created with withAssignTask, it refuses a slot that no calendar
 * item fully covers. Otherwise it passes the time and the loaded calendar items to OnDateSelected.
 * Dispose removes the storage subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Sql.calendar;
using MOT.ViewModel.ResourceCalendar;

namespace MOT.ViewModel.TaskAppointment
{
    public class SetTaskAppointmentDateSearchViewModel : MOT.ViewModel.ResourceCalendar.ResourceAgendaViewModel
    {
        private MTask _task;
        /// <summary>
        /// When true, a picked range must lie entirely inside one calendar item.
        /// </summary>
        private bool _isWithAssignTask;
        /// <summary>
        /// Gets the picked start time and the currently loaded calendar items. If it is unset,
        /// selecting a slot does nothing.
        /// </summary>
        public Action<DateTime?, List<ICalendarItem>> OnDateSelected { get; set; }

        public bool IsSetAppointment
        {
            get { return true; }
        }
        
        public SetTaskAppointmentDateSearchViewModel(MTask task, bool suppressDataLoading = false, bool withAssignTask = false)
            : base(suppressDataLoading)
        {
            _task = task;
            _isWithAssignTask = withAssignTask;
            // The task model keeps a reference to this view model until Dispose removes the
            // handler.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageEventNotification;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnStorageEventNotification;
            // Resets the reload flag so a later instance does not start with a forced reload.
            ForceReLoadingData = false;
        }

        private void OnStorageEventNotification(object sender, TaskStorageEvent ev)
        {
            ForceReLoadingData = true;
            // Any task storage change marks the data stale and re-renders the current view mode
            // and date, which triggers a reload.
            base.OnViewChanged(ViewMode, ViewDate);
        }

        public override void OnCalendarSlotSelected(DateTime time)
        {
            // Past times are ignored; the comparison uses local time.
            if (time < DateTime.Now)
            {
                return;
            }
            
            if (OnDateSelected != null)
            {
                // Navigation happens before the range check, so the screen returns even when the
                // message below is then shown.
                XApplication.Instance.BackToPreviousMarker(CalendarViewModel.WebViewName, true, null, true);
                // A missing or non-positive duration counts as 60 minutes. For example, a duration
                // of 90 puts the end 90 minutes after the picked time.
                var duration = _task.Duration != null && _task.Duration.Value > 0 ? _task.Duration.Value : 60;
                var startDate = time;
                var endDate = time.AddMinutes(duration);
                if (_isWithAssignTask && !ExistCalendarInSelectedRange(this.CalendarItems, startDate, endDate))
                {
                    // The message is posted to the UI thread instead of being shown inline.
                    MApplication.Instance.PostponeExecuteInUI(() => {
                        MApplication.Instance.ShowMessage(
                                        MApplication.Translate("Error", "Error"),
                                        MApplication.Translate("NoCalendarInSlotSelected", "In the selected slot no calendar is present, please choose another one and try again."),
                                        MessageType.Info);                        
                    }, null);

                    return;
                }
                OnDateSelected(time, this.CalendarItems);
            }            
        }

        public static bool ExistCalendarInSelectedRange(List<ICalendarItem> calendarItems, DateTime start, DateTime end)
        {
            // True only if at least one item starts at or before start and ends at or after end.
            // For example, with an item from 9:00 to 12:00, a 10:00 to 11:00 range passes and an
            // 11:30 to 12:30 range fails. An empty list gives false.
            return calendarItems.Any() && calendarItems.Exists(c => c.Begin <= start && c.End >= end);
        }

        /// <summary>
        /// Left empty, so this screen adds no menu commands.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}
