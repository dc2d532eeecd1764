/*
 * Handles the asynchronous result of type MStartInventoryCountResult. On an error it shows and
 * logs the message, drops the active inventory task and queues navigation to the initial screen
 * after login in the UI. On success it hands the result's expected counts to
 * InventoryCountStorage.
 */
using System;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.InventoryCounting
{
    public class StartStockCountResultHandler : IAsyncResultHandler<MStartInventoryCountResult>
    {
        public void AsyncResultHandler(MRpcMessage msg, MStartInventoryCountResult result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                Log.Logger.error(exception);
                // Clearing the active task before navigating means the storage no longer holds a
                // task that the server did not start.
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
                });
                return;
            }
            InventoryCountStorage.Instance.SetExpectedInventoryCount(result.ExpectedInventoryCount);
        }
    }
}
