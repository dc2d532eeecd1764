/*
 * Handles the asynchronous result of sending stock counts and ignores the result value. On an
 * error it shows and logs the message and keeps the stored counts. On success it clears
 * InventoryCountStorage.
 */
using System;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Storage;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.InventoryCounting
{
    public class StockCountResponseHandler : IAsyncResultHandler<object>
    {
        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                Log.Logger.error(exception);
            }
            else
            {
                InventoryCountStorage.Instance.Clear();
            }
        }
    }
}
