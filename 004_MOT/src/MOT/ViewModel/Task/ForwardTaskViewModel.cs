/*
 * Forwards a task to the engineer chosen on the shared forward/split page, and supplies the
 * forward-specific confirm texts and title. After the user confirms, the task is sent to the
 * service. It is then dropped from the local task model, and navigation returns to the task list.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;


namespace MOT.ViewModel.Task
{
    public class ForwardTaskViewModel : ForwardSplitTaskBaseViewModel
    {
        public static readonly string StackMarker = "ForwardTask";

        public ForwardTaskViewModel(MTask t) : base(t)
        {
        }


        #region ViewModel overrides
        /// <summary>
        /// Runs after the user confirms the chosen engineer. Both the success and the error path
        /// return Canceled.
        /// </summary>
        public override EventResult SelectResourceConfirmed(MEvent _event)
        {
            try
            {
                // This is first because a CommunicationException skips the next two lines: the
                // task then stays in the local list and the screen stays open.
                ForwardTask();
                MLApplication.MLInstance.MOTModel.TaskModel.RemoveTaskById(Task.Id);
                XApplication.Instance.BackToPreviousMarker(
                    "MLTaskList", true);
            }
            catch (CommunicationException ex)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                                                     ex.Message, MessageType.Error);
            }

            return EventResult.Canceled();
        }

        #endregion

        protected virtual void ForwardTask()
        {
            // Sends the task id, the chosen Username and the task's Hid to the service; subclasses
            // may override this to send a different request.
            MLApplication.MLInstance.MonoService.ForwardToWb(
                Task.Id, Username, Task.Hid);
        }

        protected override string GetConfirmMessageTitle()
        {
            return MApplication.Translate("ForwardTaskTitle", "Forward Task");
        }

        protected override string GetConfirmMessageBody()
        {
            // {0} is filled with FullName and {1} with Username.
            return MApplication.Translate("ForwardTaskTo", "Forward task to {0} ({1})", FullName, Username);
        }

        protected override string SetViewTitle()
        {
            return MApplication.Translate("ForwardTask_Title", "Forward Task");
        }
    }
}
