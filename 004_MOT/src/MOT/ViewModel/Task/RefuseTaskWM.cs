/*
 * A dialog model for refusing a task. It shows the user's credits and the task's refusal cost, and
 * takes an optional notice. The constructor wires both menu commands to their pre-event handlers
 * and reads the current credits. Refuse queues a job through PostponeExecuteBack: it sends the
 * refusal with the notice, forces a sync and lowers the local credits. Both buttons close the
 * dialog at once.
 */
namespace MOT.ViewModel.Task
{
    using EvviRel.AppBase.Gui;
    using EvviRel.AppBase.Gui.Command;
    using EvviRel.AppBase.X;
    using MOT.Communication.Datatypes.Task;
    using MOT.Model;
    using EvviRel.AppBase;

    public class RefuseTaskWM : XViewModel, IXDialogMenuCommandProvider
    {
        private int taskId;

        public static readonly string StackMark = "/task/RefuseTaskWithCredits.html";

        /// <summary>
        /// Both commands are created without a handler. The constructor sets their OnEventPre.
        /// </summary>
        protected MMenuCommand continueMi = new MMenuCommand(MApplication.GuiTranslate("RefuseTaskWM.Refuse", "Refuse", new object[0]), null);

        protected MMenuCommand cancelMi = new MMenuCommand(MApplication.GuiTranslate("RefuseTaskWM.Cancel", "Cancel", new object[0]), null);

        public int? Credits { get; set; }

        public int? TaskCredits { get; set; }

        private string _Notice;

        public string Notice
        {
            get
            {
                return _Notice;
            }

            set
            {
                SetProperty<string>(ref _Notice, value);
            }
        }

        private bool _ShowNotice;
        public bool ShowNotice
        {
            get
            {
                return _ShowNotice;
            }

            set
            {
                SetProperty<bool>(ref _ShowNotice, value);
            }
        }

        /// <summary>
        /// ShowNotice is passed in by the caller. TaskCredits and Credits are read once here, not
        /// refreshed later.
        /// </summary>
        public RefuseTaskWM(MTask task, bool showNotice)
        {
            this.taskId = task.Id;

            this.cancelMi.OnEvent.OnEventPre = OnClose;
            this.continueMi.OnEvent.OnEventPre = OnProceed;

            ShowNotice = showNotice;
            TaskCredits = task.CreditForRefuse;
            Credits = MLApplication.MLInstance.ResourceModel.Credits;
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(this.continueMi);
            xcs.AddMenuElement(this.cancelMi);
        }

        protected EventResult OnClose(MEvent ev)
        {
            XApplication.Instance.CloseDialog(this);
            return EventResult.Canceled();
        }

        protected EventResult OnProceed(MEvent ev)
        {
            MLApplication.MLInstance.PostponeExecuteBack(() => {
                // The lambda reads taskId, Notice and the credit values when it runs, not when it
                // is queued.
                MOT.Communication.MonoService.Instance.RefuseTask(new NullResultHandler(), taskId, Notice);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                // The int? subtraction yields null if either value is null. For example, Credits
                // 10 and TaskCredits 3 give 7. The deduction does not wait on the refuse result.
                MLApplication.MLInstance.ResourceModel.SetCredits(Credits - TaskCredits);
            }, true);
            XApplication.Instance.CloseDialog(this);
            return EventResult.Canceled();
        }
    }
}
