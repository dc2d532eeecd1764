/*
 * The split variant of the forward/split resource picker. After the user confirms a target
 * resource, it asks the server to split the task to that user's workbasket and reports the
 * outcome. The title and confirm texts come from overrides the base class uses.
 */
namespace MOT.ViewModel.Task
{
    using EvviRel.AppBase;
    using EvviRel.AppBase.Communication.Exceptions;
    using EvviRel.AppBase.Gui.Command;
    using EvviRel.AppBase.X;
    using MOT.Communication.Datatypes.Task;

    public class SplitTaskViewModel : ForwardSplitTaskBaseViewModel
    {
        public static readonly string StackMarker = "SplitTask";
        public SplitTaskViewModel(MTask t) : base(t)
        {
        }

        /// <summary>
        /// SplitToWb runs synchronously here. Only the success message is posted to the UI thread.
        /// A CommunicationException is shown as an error, and any other exception propagates after
        /// the finally block.
        /// </summary>
        public override EventResult SelectResourceConfirmed(MEvent _event)
        {
            try
            {
                MLApplication.MLInstance.MonoService.SplitToWb(this.Task.Id, Username, this.Task.Hid);
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    MLApplication.MLInstance.ShowMessage(GetConfirmMessageTitle(),
                        MApplication.Translate("SplitTaskSuccessfully", "Task successfully split to {0} ({1})", FullName,
                            Username), MessageType.Info);
                });

            }
            catch (CommunicationException e)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                    e.Message, MessageType.Error);
            }
            finally
            {
                // Runs in the finally block, so it also runs after a failed split.
                AfterSuccessfulSplit();
            }
            return EventResult.Canceled();
        }

        /// <summary>
        /// A virtual hook; by default it returns to the previous screen.
        /// </summary>
        protected virtual void AfterSuccessfulSplit()
        {
            XApplication.Instance.BackToPreviousScreen();
        }

        protected override string GetConfirmMessageTitle()
        {
            return MApplication.Translate("SplitTaskTitle", "Split Task");
        }

        protected override string GetConfirmMessageBody()
        {
            return MApplication.Translate("SplitTaskTo", "Split task to {0} ({1})", FullName, Username);
        }

        protected override string SetViewTitle()
        {
            return MApplication.Translate("SplitTask_Title", "Split Task");
        }
    }
}
