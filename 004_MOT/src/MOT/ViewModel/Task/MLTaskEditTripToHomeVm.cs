/*
 * Lets the user set the duration of the trip home for the active task. The constructor fills the
 * fields from the active task through OnRefreshPre and then wires the Confirm, Cancel and Refresh
 * menu commands. Confirm hands Duration to OnTripTimeConfirm and goes back, and Cancel only goes
 * back. The Duration setter keeps Confirm enabled only for positive values.
 */
using System;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
    public class MLTaskEditTripToHomeVm : XViewModel
    {
        public static readonly string STACKMARK = "MLTaskEditTripToHomeVm";
        private const string _viewHtmlName = @"/task/EditTripToHome.html";

        public string ViewHtmlName => _viewHtmlName;

        public string Stackmark => STACKMARK;

        public Action<int> OnTripTimeConfirm { get; set; }

        public MLTaskEditTripToHomeVm()
        {
            // OnRefreshPre runs before the commands are wired. If the active task has not started
            // its trip home, the constructor itself throws IllegalStateException.
            OnRefreshPre(null);

            MiConfirmCommand.OnEvent.OnEventPre = OnConfirmPre;
            MiCancelCommand.OnEvent.OnEventPre = OnCommandCancelPre;
            MiRefreshCommand.OnEvent.OnEventPre = OnRefreshPre;
        }

        private int _duration;
        public int Duration
        {
            get => _duration;
            // Assigning through the setter also switches MiConfirmCommand on or off and notifies
            // IsDurationValid. For example, 0 disables Confirm.
            set
            {
                SetProperty(ref _duration, value);
                MiConfirmCommand.IsEnabled = IsDurationValid;
                OnPropertyChanged(nameof(IsDurationValid));
            }
        }
        public int ComputedDuration { get; set; }
        public int SuspendMin { get; set; }
        public DateTime StartTrip { get; set; }

        public bool IsDurationValid => Duration > 0;

        public MMenuCommand MiConfirmCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskEditTripToHomeVm_Confirm", "Confirm"));
        public MMenuCommand MiCancelCommand  = new MMenuCommand(MApplication.GuiTranslate("MLTaskEditTripToHomeVm_Cancel", "Cancel"));
        public MMenuCommand MiRefreshCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskEditTripToHomeVm_Refresh", "Refresh"));

        private EventResult OnConfirmPre(MEvent ev)
        {
            // Without a callback, Confirm does nothing and the screen stays open.
            if (OnTripTimeConfirm != null)
            {
                OnTripTimeConfirm(Duration);
                MApplication.Instance.Platform.BackToPreviousScreen();
            }
            return null;
        }
        private EventResult OnRefreshPre(MEvent ev)
        {
            var t = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;

            if (!t.TimeInfo.HomeTrip)
            {
                // Before throwing, a forced synchronisation is queued in the background so that
                // the task's trip state can be fetched again.
                MLApplication.MLInstance.PostponeExecuteBack(() => {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager?.ForceNow();
                }, true
                );
                Logger.error("Task has not started trip to home!");
                throw new MOT.Model.IllegalStateException(MApplication.Translate("MLTaskEditTripToHome.TripToHomeNotStarted", "Task has not started trip to home!"));
            }

            StartTrip = t.TimeInfo.HomeTripStarted.Value;
            // SuspendMin is the negated home travel time.
            SuspendMin = -t.TimeInfo.HomeTravelTime;
            // Duration is the minutes elapsed since the trip started plus HomeTravelTime,
            // truncated by the cast. For example, 30.9 elapsed minutes plus 15 gives 45.
            Duration = (int)((DateTime.Now - t.TimeInfo.HomeTripStarted.Value).TotalMinutes + t.TimeInfo.HomeTravelTime);

            // diagnose for #2220
            var diff = DateTime.Now - t.TimeInfo.HomeTripStarted.Value;
            // ComputedDuration keeps only the elapsed minutes, 30 in the example above, and is
            // logged for comparison.
            ComputedDuration = (int)diff.TotalMinutes;
            Logger.info($"Old calculated duration: {diff}");
            return null;
        }

        private EventResult OnCommandCancelPre(MEvent ev)
        {
            MApplication.Instance.Platform.BackToPreviousScreen();
            // Cancel goes back and returns a Canceled result.
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen screen)
        {
            screen.AddMenuElement(MiConfirmCommand);
            screen.AddMenuElement(MiCancelCommand);
            screen.AddMenuElement(MiRefreshCommand);
        }
    }
}
