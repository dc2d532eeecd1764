/*
 * Extends the resource status screen with an "Early start work" menu command. The constructor
 * wires the command's pre, background and post phases to the OnStartWork handlers.
 * RefreshMenuVisibilities sets its visibility and enabled state from a user grant, the resource
 * model and the planned calendar. AssignMenuCommands puts it on the screen after the base
 * commands. The suspend-enabled check is also replaced with one based on the active task's status.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.ViewModel;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.Task;


namespace LordaTia.ViewModel.ResourceStatus
{
    public class EvveTraResourceStatusViewModel : ResourceStatusViewModel
    {
        private MMenuCommand earlystartWorkCalendarCommand;
        
        public MMenuCommand EarlyStartWorkCalendarCommand
        {
            get => earlystartWorkCalendarCommand;
            private set => earlystartWorkCalendarCommand = value;
        }

        /// <summary>
        /// The command's three event phases reuse the OnStartWork handlers, so an early start runs
        /// through those same handlers.
        /// </summary>
        public EvveTraResourceStatusViewModel() 
        {
            MMenuCommand earlymStartWorkCalendarCommand = new MMenuCommand(
                    MApplication.GuiTranslate("ResourceStatus_EarlyStartWork", "Early start work"), null);
            earlymStartWorkCalendarCommand.OnEvent.OnEventPre = OnStartWorkPre;
            earlymStartWorkCalendarCommand.OnEvent.OnEventBackground = OnStartWorkBackround;
            earlymStartWorkCalendarCommand.OnEvent.OnEventPost = OnStartWorkPost;
            
            EarlyStartWorkCalendarCommand = earlymStartWorkCalendarCommand;
        }

        /// <summary>
        /// Returns true when there is no active task, its status is null, or its status falls
        /// outside the inclusive integer range from InWork to OnHold. It returns false only for a
        /// status inside that range.
        /// </summary>
        protected override bool IsSuspendCommandEnabled()
        {
            MTask tx = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            
            if (tx?.Status == null ||
                tx.Status < TaskStatus.InWork.ToInt() ||
                tx.Status > TaskStatus.OnHold.ToInt())
            {
                return true;
            }

            return false;
        }

        public override void RefreshMenuVisibilities()
        {
            base.RefreshMenuVisibilities();

            // Guards against a call made before the constructor has assigned the command.
            if (EarlyStartWorkCalendarCommand == null)
            {
                return;
            }

            // Shown only if the user holds the early-start grant, the resource has no current
            // calendar id, and its status is Idle.
            EarlyStartWorkCalendarCommand.IsVisible =
                MLUserGrants.hasGrant("MonoMOT.EARLY_START_WORK_ALLOWED") &&
                !ResourceModel.CurrentResourceCalendarId.HasValue && 
                ResourceModel.Status == (int)ResourceStatusEnum.Idle;

            // Enabled only if the planned calendar is valid, the regular start-work command is
            // hidden, and the planned start falls on today's date. A null Start disables it.
            EarlyStartWorkCalendarCommand.IsEnabled =
                PlannedResourceCalendarValid &&
                !StartWorkCalendarCommand.IsVisible &&
                (PlannedResourceCalendar.Start != null &&
                PlannedResourceCalendar.Start.Value.Date == DateTime.Now.Date);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            base.AssignMenuCommands(screen);
            screen.AddMenuElement(EarlyStartWorkCalendarCommand);
        }
    }
}
