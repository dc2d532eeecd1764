/*
 * Handles the reply to an asynchronous request. A success is ignored. An error is shown to the
 * user and logged, and then a synchronization is forced.
 */
using EvviRel.AppBase;
using MOT.Communication;
using MOT.Communication.Datatypes;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Vanstock.Old
{
    public class AbortInventoryMovementAsyncHandler : IAsyncResultHandler<object>
    {
        public void AsyncResultHandler(MRpcMessage msg, object result, System.Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Info);
                Log.Logger.error(exception);
                // The synchronization starts only after the message is shown and the error is
                // logged.
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            }
        }
    }
}
