/*
 * Lets the user change a task's duration from a screen with Ok and Cancel menu commands. The
 * NewDuration setter turns Ok on only when the value differs from the task's current duration and
 * is not zero. On Ok, the background step writes the value into the task, sends it through
 * MonoService with a ChangeTaskDurationHandler and updates the local task model. The post step
 * then returns to the previous screen. When the reply arrives, the handler stores the returned
 * hash, or on an exception shows its message, sets the task's hash to -1 and queues a forced sync
 * of the task model in the UI.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using MOT.Communication.Datatypes.Task;
using MOT.Communication;
using MOT.Communication.Datatypes.Taskduration;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.Utils;

namespace MOT.ViewModel.Task
{
    public class ChangeTaskDurationViewModel : XViewModel
    {
        protected readonly MMenuCommand _miOk = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"));
        private readonly MMenuCommand _miCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"));

        public MTask MTask { get; private set; }
        
        private int _newDuration;
        public int NewDuration
        {
            get => _newDuration;
            set
            {
                SetProperty(ref _newDuration, value);

                // Example: with a task duration of 30, setting 30 or 0 disables Ok and setting 45
                // enables it. A task without a duration starts at 0, so Ok starts disabled.
                if (value == MTask.Duration || value == 0)
                {
                    _miOk.IsEnabled = false;
                    return;
                }

                _miOk.IsEnabled = true;
            }
        }


        public ChangeTaskDurationViewModel(MTask task)
        {
            _miCancel.OnEvent.OnEventPre = OnCancelPre;
            _miOk.OnEvent.OnEventBackground = OnOkBack;
            _miOk.OnEvent.OnEventPost = OnOkPost;

            // MTask must be assigned before NewDuration, because the NewDuration setter reads
            // MTask.Duration.
            MTask = task;
            NewDuration = task.Duration ?? 0;
        }


        protected virtual EventResult OnOkBack(MEvent ev, EventResult param)
        {
            // Repeats the setter's check, so an unchanged or zero duration returns OK without
            // calling the service or touching the model.
            if (NewDuration == MTask.Duration || NewDuration == 0)
            {
                return EventResult.OK(null);
            }

            // The local task takes the new value before the service call is made, so the model
            // update below does not wait on the handler.
            MTask.Duration = NewDuration;

            var hndlr = new ChangeTaskDurationHandler();
            MonoService.Instance.ChangeTaskDuration(hndlr, MTask.Id, NewDuration);

            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask);
            return EventResult.OK(null);
        }

        private void OnOkPost(MEvent ev, EventResult result)
        {
            XApplication.Instance.BackToPreviousScreen();
        }

        private EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return null;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_miOk);
            xcs.AddMenuElement(_miCancel);
        }
    }

    public class ChangeTaskDurationHandler : IAsyncResultHandler<ChangeTaskDurationResult>
    {
        public void AsyncResultHandler(MRpcMessage msg, ChangeTaskDurationResult result, System.Exception exception)
        {
            if (exception is System.Exception)
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    exception.Message,
                    MessageType.Info);

                // Relies on the task id being the first parameter of the message, matching the
                // order in which ChangeTaskDuration was given its arguments.
                var taskId = (int)msg.ParamList[0];
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(taskId, -1);

                MApplication.Instance.PostponeExecuteInUI(delegate 
                { 
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(MLApplication.MLInstance.MOTModel.TaskModel.GetKey());
                });
            }
            else
            {
                // On success the hash from the result is stored under the task id that the result
                // carries.
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash((int)result.TaskId, result.Hash);
            }
        }
    }
}
