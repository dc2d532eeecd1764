/*
 * Handles the asynchronous result of a task duration adjustment. On success it stores the task's
 * new hash in the task model. On error it logs the error and shows it, removes the active task
 * from the local model, and forces an immediate sync of the task model's key.
 */
using System;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Taskduration;
using EvviRel.AppBase.Log;
using EvviRel.AppBase;

namespace MOT.ViewModel.Task
{
    public class TaskDurationAdjustmentHandler : IAsyncResultHandler<TaskDurationAdjustmentResult>
    {
        public void AsyncResultHandler(MRpcMessage msg, TaskDurationAdjustmentResult result, Exception exception)
        {
            if (exception != null)
            {
                Logger.error(exception.Message + ":" + exception.StackTrace);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),exception.Message, MessageType.Error);

                // The active task is removed, not the task in the result, because the result is
                // not read on error.
                if(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
                {
                    MLApplication.MLInstance.MOTModel.TaskModel.RemoveTaskById(
                        MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id);
                }

                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(new string[]
                    {MLApplication.MLInstance.MOTModel.TaskModel.GetKey()});

                return;
            }

            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(result.TaskId, result.Hash);
        }
    }
}
