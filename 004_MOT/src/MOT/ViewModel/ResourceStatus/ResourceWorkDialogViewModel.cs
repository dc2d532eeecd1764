using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Model;

namespace MOT.ViewModel.ResourceStatus
{
    /// <summary>
    /// Base of the suspend, restart and end work dialogs: a comment and a confirm command that sets
    /// the resource's new status, synchronises it where the server changed it, and goes back to the
    /// resource status screen.
    /// </summary>
    public abstract class ResourceWorkDialogViewModel : XViewModel
    {
        private string _comment;
        private long _newHash;

        public string Comment { get => _comment; set => SetProperty(ref _comment, value); }

        public MMenuCommand ConfirmCommand { get; }
        public MMenuCommand CancelCommand { get; }

        protected ResourceWorkDialogViewModel(Tuple<string, string> confirmText)
        {
            ConfirmCommand = new MMenuCommand(confirmText, null, (ev, pre) =>
            {
                Apply(MLApplication.MLInstance.ResourceModel);
                MLApplication.MLInstance.ResourceModel.SynchronizeChangedStatus(_newHash);
                return EventResult.OK(null);
            }, (ev, back) => XApplication.Instance.BackToPreviousScreen());
            CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), ev =>
            {
                XApplication.Instance.BackToPreviousScreen();
                return EventResult.Canceled();
            }, null, null);
        }

        /// <summary>Changes the resource's state; runs in the background.</summary>
        protected abstract void Apply(ResourceModel resourceModel);

        /// <summary>
        /// Sends the time clock's action on the current calendar with the comment; answers the
        /// resource's new status and keeps the server's new status hash.
        /// </summary>
        protected int Send(ResourceModel resourceModel, int action, DateTime time)
        {
            var result = MLApplication.MLInstance.MonoService.ResourceCalendarAction(new MResourceCalendarAction
            {
                Action = action,
                ResourceCalendarId1 = resourceModel.CurrentResourceCalendarId ?? 0,
                Notice = Comment,
                TimeStamp = time
            });
            _newHash = result.NewHash;
            return result.NewResourceStatus;
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(ConfirmCommand);
            screen.AddMenuElement(CancelCommand);
        }
    }

    public class ResourceSuspendWorkViewModel : ResourceWorkDialogViewModel
    {
        public ResourceSuspendWorkViewModel() : base(MApplication.GuiTranslate("ResourceStatus_SuspendWork", "Suspend work")) { }

        protected override void Apply(ResourceModel resourceModel)
        {
            resourceModel.UpdateCurrentResourceCalendar(resourceModel.CurrentResourceCalendar, Send(resourceModel, MResourceCalendarAction.SUSPEND, DateTime.Now));
        }
    }

    public class ResourceRestartWorkViewModel : ResourceWorkDialogViewModel
    {
        public ResourceRestartWorkViewModel() : base(MApplication.GuiTranslate("ResourceStatus_RestartWork", "Restart work")) { }

        protected override void Apply(ResourceModel resourceModel)
        {
            resourceModel.UpdateCurrentResourceCalendar(resourceModel.CurrentResourceCalendar, Send(resourceModel, MResourceCalendarAction.RESUME, DateTime.Now));
        }
    }

    /// <summary>Ending the day closes the current calendar and leaves the resource idle.</summary>
    public class ResourceEndWorkViewModel : ResourceWorkDialogViewModel
    {
        public ResourceEndWorkViewModel() : base(MApplication.GuiTranslate("ResourceStatus_EndWork", "End work")) { }

        protected override void Apply(ResourceModel resourceModel)
        {
            var current = resourceModel.CurrentResourceCalendar;
            var now = DateTime.Now;
            var status = Send(resourceModel, MResourceCalendarAction.END, now);
            if (current != null)
                current.LastWorkEnd = now;
            resourceModel.RemoveCurrentResourceCalendar();
            resourceModel.UpdateCurrentResourceCalendar(null, status);
        }
    }
}
