/*
 * Dialog model for starting a project task with a chosen end time. It opens at the current
 * resource calendar's end with AllDay set. Time and AllDay keep each other in step: AllDay true
 * snaps Time to the calendar end, and any Time sets AllDay to whether it equals that end. OK turns
 * Time into minutes from now and starts the allocation in the background, then opens the active
 * task and closes the dialog.
 */
using System;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;

using MOT.Storage.OM;


namespace MOT.ViewModel.ProjectTaskList
{
    public class ProjectTaskStartViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        public RelayCommand miCancel { get; private set; }
        public RelayCommand miOk { get; private set; }

        public ProjectTaskAlloc ProjectTask { get; private set; }

        private DateTime _time = DateTime.Now;
        public DateTime Time
        {
            get => _time;

            set
            {
                this.SetProperty(ref _time, value);

                var tstCalendar = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar;
                if (tstCalendar != null)
                {
                    // Written through the field so the AllDay setter doesn't run and move Time
                    // back. For example, picking 16:00 with a 17:30 end clears AllDay.
                    this.SetProperty(ref _allDay, (tstCalendar.Period.EndTime == _time ? true : false), nameof(AllDay));
                }
            }
        }

        private int? _duration = null;
        public int? Duration
        {
            get => _duration;

            set
            {
                this.SetProperty(ref _duration, value);
            }
        }

        private bool _allDay = false;
        public bool AllDay
        {
            get => _allDay;

            set
            {
                this.SetProperty(ref _allDay, value);

                var tstCalendar = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar;
                // Only true moves Time; clearing AllDay leaves Time as it is.
                if (_allDay && tstCalendar != null)
                {
                    if (tstCalendar.Period.EndTime != null)
                    {
                        this.SetProperty(ref _time, tstCalendar.Period.EndTime.Value, nameof(Time));
                    }
                }
            }
        }

        public ProjectTaskStartViewModel(ProjectTaskAlloc pta)
        {
            miCancel = new RelayCommand(OnCancel);
            miOk = new RelayCommand(OnOk);

            ProjectTask = pta;


            // Needs a current calendar; OnStartProjectTask checks for one before it opens this
            // dialog.
            var tstCalendar = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar;
            if (tstCalendar.Period.EndTime != null)
            {
                _time = tstCalendar.Period.EndTime.Value;
                _allDay = true;
            }

            // Remaining planned time; for example, 120 planned and 45 consumed gives 75.
            this.Duration = pta.PlannedDurationMin - pta.ConsumedDurationInt;
        }

        void OnOk(object userData)
        {

            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler()
            {
                OnEventPre = ev =>
                {
                    // Computed in the pre step and carried to the background step as the result
                    // value; for example, Time 17:30 at 16:00 gives 90.
                    int allocMinutes = (int)(Time - DateTime.Now).TotalMinutes;
                    return EventResult.OK(allocMinutes);
                },
                OnEventBackground = (ev, result) =>
                {
                    int allocMinutes = (int)result.ResultValue;

                    MLApplication.MLInstance.ProjectTaskAllocManager.StartProjectTask(ProjectTask.Id, allocMinutes);

                    return EventResult.OK(null);
                },
                OnEventPost = (ev, result) =>
               {
                   // Runs only after the background start has returned, then closes this dialog.
                   MLApplication.MLInstance.OpenActiveTask(null);
                   XApplication.Instance.CloseDialog(this, false);
               }
            }, null);


        }

        void OnCancel(object userData)
        {
            XApplication.Instance.CloseDialog(this, false);
        }

        public void AssignMenuCommands(XDialog xcs)
        {
        }

    }
}
