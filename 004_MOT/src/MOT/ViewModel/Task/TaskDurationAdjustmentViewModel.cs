/*
 * A screen for changing the remaining duration of a task, with a reason. The constructor computes
 * the minutes left until the scheduled end and loads the reason list. Confirm checks the reason
 * and asks for confirmation. The back step then sends the new end time through MonoService. The
 * post step writes that time into the local task, updates the model and returns to TaskOverview.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Task
{
    public class TaskDurationAdjustmentViewModel : XViewModel
    {
        protected MMenuCommand MiConfirm = new MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"));

        public MTask MTask { get; private set; }

        public int RemainingMinutes { get; set; }

        public List<MLOVEntry> AdjustmentReasons { get; set; }

        private string _adjustmentReasonCode;

        public string AdjustmentReasonCode
        {
            get { return _adjustmentReasonCode; }
            set
            {
                SetProperty(ref _adjustmentReasonCode, value);
                // Each selected reason code appends its text on a new line, or becomes the text if
                // it is empty. For example, "late" then "Traffic" gives "late", a newline, then
                // "Traffic".
                if (!string.IsNullOrEmpty(value))
                {
                    string selectedReasonCodeText = MOT.Helpers.LovHelper.GetSelectedText(AdjustmentReasons, AdjustmentReasonCode);
                    AdjustmentText = 
                        !string.IsNullOrEmpty(_adjustmentText)
                            ? AdjustmentText = $"{AdjustmentText}{Environment.NewLine}{selectedReasonCodeText}"
                            : selectedReasonCodeText;
                }
            }
        }

        private string _adjustmentText;

        public string AdjustmentText
        {
            get { return _adjustmentText; }
            set { SetProperty(ref _adjustmentText, value); }
        }

        public TaskDurationAdjustmentViewModel(MTask t) : base()
        {
            this.MTask = t;
            RemainingMinutes = 0;

            try
            {
                // A missing end time (.Value) or a missing schedule throws. The error is caught
                // and logged, and RemainingMinutes stays 0.
                TimeSpan remaining = MTask.ScheduleInfo.ScheduledInterval.EndTime.Value - DateTime.Now;
                // Minutes are truncated and floored at 0. For example, an end at 10:45 and now at
                // 10:00:30 give 44.5, which becomes 44. A past end gives 0.
                RemainingMinutes = Math.Max(0, (int) remaining.TotalMinutes);
            }
            catch (Exception ex)
            {
                Logger.error(ex);
            }


            AdjustmentReasons = MLApplication.MLInstance.LOVManager.GetLov("SE_CHANGE_DURATION", "REASON", new Managers.LovParameters()
            {
                defaultFirstValue = false
            });

            MiConfirm.OnEvent.OnEventPre = OnConfirmPre;
        }

        private EventResult OnConfirmPre(MEvent ev)
        {
            // A reason text is required only when there are reasons to choose from.
            if (!AdjustmentReasons.IsNullOrEmpty() && string.IsNullOrEmpty(AdjustmentText))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"), 
                    MApplication.Translate("TaskDurationAdjustmentViewModel.MissingReasonText", "Please insert a reason!"), 
                    MessageType.Error);

                return EventResult.Canceled();
            }

            string header = MApplication.Translate("Confirm", "Confirm");
            string text = MApplication.Translate("SaveTheChangesConfirmMessage", "Do you want to save the changes?");

            // There is no pre step. OnConfirmBack runs when the user confirms, and its result goes
            // on to OnConfirmPost.
            MApplication.Instance.ShowConfirmMessage(header, text, new MEventHandler(null,
                OnConfirmBack, OnConfirmPost));

            return EventResult.Canceled();
        }

        private EventResult OnConfirmBack(MEvent ev, EventResult param)
        {
            // The new end is relative to confirm time, not to the old end. For example, 30 minutes
            // at 14:00 gives 14:30.
            DateTime newTaskEndTime = DateTime.Now.AddMinutes(RemainingMinutes);

            MLApplication.MLInstance.MonoService.TaskDurationAdjustment(new TaskDurationAdjustmentHandler(), MTask.Id, AdjustmentText,
                newTaskEndTime);

            return EventResult.OK(newTaskEndTime);
        }

        private void OnConfirmPost(MEvent ev, EventResult result)
        {
            // This cast relies on OnConfirmBack returning OK with the DateTime.
            DateTime dt = (DateTime)result.ResultValue;
            MTask.ScheduleInfo.ScheduledInterval.EndTime = dt;
            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask);

            XApplication.Instance.BackToPreviousMarker("TaskOverview", true, null, true);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(this.MiConfirm);
        }
    }
}
