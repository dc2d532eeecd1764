using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// A dialog for starting a workbasket task with a chosen end time. The time can be snapped to
    /// the end of the user's resource calendar, and trip time can be computed. Time and
    /// ToEndOfCalendar keep each other in step. OK runs three steps: Pre checks the time, closes
    /// the dialog and passes the start time on. Background acknowledges the task through
    /// TaskDetailsVm, then syncs and reloads it. Post applies the acknowledgement and opens the
    /// active task.
    /// </summary>
    public class WorkbasketTaskStartViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        private DateTime _time = DateTime.Now;

        /// <summary>
        /// Holds the last value set through Time, so that clearing ToEndOfCalendar can restore it.
        /// </summary>
        private DateTime _currentSettedTime = DateTime.Now;

        public MTask MTask { get; }

        protected MLTaskDetailsViewModel TaskDetailsVm { get; }
        private readonly MMenuCommand _miCancel;

        private readonly MMenuCommand _miOk;

        #region TIME

        public DateTime Time
        {
            get
            {
                return _time;
            }

            set
            {
                SetProperty(ref _time, value);
                
                if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar == null)
                {
                    Logger.warn("no current resource calendar, end of calendar not set");
                }
                else
                {
                    // Writes the backing field under the name "ToEndOfCalendar" so that property's
                    // setter logic does not run. The flag is true only for an exact match with the
                    // calendar's end time.
                    SetProperty(ref _toEndOfCalendar, MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.Period.EndTime == _time, "ToEndOfCalendar");
                }
                

                _currentSettedTime = _time;
            }
        }

        #endregion

        #region TO_END_OF_CALENDAR

        private bool _toEndOfCalendar;

        public bool ToEndOfCalendar
        {
            get
            {
                return _toEndOfCalendar;
            }

            set
            {
                SetProperty(ref _toEndOfCalendar, value);

                MOT.Communication.Datatypes.Resourcecalendar.MResourceCalendar calendar = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar;

                if (_toEndOfCalendar && calendar != null)
                {
                    // Writes _time directly, bypassing the Time setter, so _currentSettedTime
                    // keeps the user's own choice. This reads EndTime.Value, which throws if the
                    // calendar has no end time.
                    SetProperty(ref _time, calendar.Period.EndTime.Value, "Time");
                }
                else
                {
                    // Restores the last time set through Time; that is the construction time if
                    // Time was never set.
                    SetProperty(ref _time, _currentSettedTime != DateTime.Now ? _currentSettedTime : DateTime.Now, "Time");
                }
            }
        }

        #endregion

        #region COMPUTE_TRIP_TIME
        private bool _computeTripTime;
        public bool ComputeTripTime
        {
            get
            {
                return _computeTripTime;
            }
            set
            {
                SetProperty(ref _computeTripTime, value);
            }
        }
        #endregion

        #region DURATION
        private int? _duration;

        public int? Duration
        {
            get { return _duration; }
            set { SetProperty(ref _duration, value); }
        }
        #endregion

        public WorkbasketTaskStartViewModel(MTask task, MLTaskDetailsViewModel taskDetailsVm) : base()
        {
            this.TaskDetailsVm = taskDetailsVm;
            this.MTask = task;

            // The default end is now plus the task duration in minutes. Setting it through Time
            // also updates the calendar flag and the remembered time.
            if (task.Duration != null)
            {
                this.Time = DateTime.Now.AddMinutes((int)task.Duration);
            }

            MMenuCommand miCancel = new MMenuCommand(
                MApplication.GuiTranslate("Cancel", "Cancel"));

            miCancel.OnEvent.OnEventPre = (ev) =>
            {
                XApplication.Instance.CloseDialog(this);
                return null;
            };

            this._miCancel = miCancel;

            // OK runs as a pipeline: Pre's result value is passed to Background, and Background's
            // result to Post.
            this._miOk = new MMenuCommand(
                MApplication.GuiTranslate("Ok", "Ok"),
                this.Pre,
                this.Background,
                this.Post);

            // Trip time is computed unless the task type's GEOLOCATION_NOT_RELEVANT parameter is
            // true; it defaults to false.
            ComputeTripTime = !task.TaskType.IsParameterTrue("GEOLOCATION_NOT_RELEVANT", false);
            Duration = task.Duration;
            
        }
        /// <summary>
        /// The active task is opened even when no acknowledgement came back.
        /// </summary>
        private void Post(MEvent ev, EventResult result)
        {
            AcknowledgeTaskResult atr = result.ResultValue as AcknowledgeTaskResult;
            if (atr != null)
            {
                MLApplication.MLInstance.MOTModel.TaskModel.AcknowledgeTask(atr, true);
            }

            MLApplication.MLInstance.OpenActiveTask(null);
        }

        private EventResult Background(MEvent ev, EventResult result)
        {
            // ResultValue is the time Pre returned. For example, Time 16:00 and a trip start at
            // 14:30 give 90 minutes. If Pre moved Time to tomorrow, the span is 1440.
            DateTime tripStartTime = (DateTime)result.ResultValue;
            long maxTaskDurationInMins = (long)(Time - tripStartTime).TotalMinutes;

            AcknowledgeTaskResult atr = TaskDetailsVm.AcknowledgeTaskInWorkBasket(this.MTask, (int)maxTaskDurationInMins, this.ComputeTripTime, tripStartTime);

            // With no acknowledgement, Post only opens the active task.
            if (atr == null)
            {
                return EventResult.OK(null);
            }

            if (MLApplication.MLInstance.MOTModel.SynchronizationManager.SyncQuery)
            {
                if (atr.NewTaskId != null && MTask.Id == atr.NewTaskId)
                {
                    // Remove the OLD task - has been split and acknowledged
                    MLApplication.MLInstance.MOTModel.TaskModel.RemoveTaskById(MTask.Id);

                    // Prepare the NEW task for return
                    MTask aptmp = MLApplication.MLInstance.MOTModel.TaskModel.RetrieveCompleteTask(MTask.Id, MTask.Hid);
                    // Any NewTaskLocal set here is replaced by the reload after the Sync below.
                    if (aptmp != null)
                    {
                        atr.NewTaskLocal = aptmp;
                    }
                }
            }

            // Check for new tasks - from split
            MLApplication.MLInstance.MOTModel.TaskModel.Sync(true);

            // Refresh tasks from DB
            atr.NewTaskLocal = MLApplication.MLInstance.MOTModel.TaskModel.RetrieveCompleteTask(this.TaskDetailsVm.MTask.Id, this.TaskDetailsVm.MTask.Hid);

            return EventResult.OK(atr);
        }

        protected virtual EventResult Pre(MEvent ev)
        {
            DateTime now = DateTime.Now;

            // A past time becomes the same moment tomorrow, measured from now: at 10:00 a chosen
            // 09:00 becomes 10:00 the next day. It goes through the setter, so the flag and the
            // remembered time follow.
            if (this.Time < now)
            {
                this.Time = now.AddDays(1);
            }

            // Without a current resource calendar there is no end time to check against.
            if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar != null && MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.Period.EndTime != null && this.Time > MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.Period.EndTime)
            {
                // Returning Canceled leaves the dialog open so the user can pick an earlier time.
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("Time_not_available_in_calendar", "Sorry time not available in your calendar, please reduce it"), MessageType.Info);

                return EventResult.Canceled();
            }

            // The dialog closes before the background work starts. The returned time becomes the
            // trip start time in Background.
            XApplication.Instance.CloseDialog(this);

            return EventResult.OK(now);
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(this._miOk);
            xcs.AddMenuElement(this._miCancel);
        }
    }
}
