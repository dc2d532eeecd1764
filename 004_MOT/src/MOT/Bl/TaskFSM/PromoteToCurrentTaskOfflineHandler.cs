/*
 * Handles the reply to a promote-to-current-task call. A failure is shown to the user as a
 * translated error and logged. A reply without a new task id is logged as an error. Both cases
 * force an immediate synchronization run.
 */
using EvviRel.AppBase;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Model.Network;
using MOT.Storage;
using MOT.ViewModel;
using System;
using MOT.ContextMap;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Bl.TaskFSM;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class PromoteToCurrentTaskOfflineHandler : IAsyncResultHandler<PromoteToCurrentTaskResult>
    {
        public void AsyncResultHandler(MRpcMessage msg, PromoteToCurrentTaskResult result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                Log.Logger.error(exception);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                return;
            }

            Log.Logger.info("PromoteToCurrentTaskOfflineHandler.AsyncResultHandler returns: TaskId={0}");

            // A successful reply needs NewTaskId; when it has a value, nothing further is done
            // here.
            if (!result.NewTaskId.HasValue)
            {
                Log.Logger.error("PromoteToCurrentTaskOfflineHandler.AsyncResultHandler return null!");

                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                return;
            }
        }
    }
}
