/*
 * Handles the completion of an asynchronous conversation call. A successful result is ignored. On
 * failure it shows the exception message as an error, logs the exception and forces an immediate
 * synchronization.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;

namespace MOT.Messaging
{
    public class ConversationAsyncResultHandler : IAsyncResultHandler<object>
	{
        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                Logger.error(exception);


                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                return;
            }
        }
	}
}
