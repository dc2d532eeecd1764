/*
 * Handles the server's reply to saving, finishing or postponing a delivery. AsyncResultHandler
 * moves handling into a platform event. There the delivery id is read from the second RPC
 * parameter. On failure, the local delivery, when found, is marked UpdatedByPDA, a sync is forced
 * and the error is shown. On success, the base handler removes the delivery from DeliveryLinesLog
 * and runs the optional cleanup action. The finish variant defers its sync and message and runs
 * cleanup after errors too. The postpone variant reuses the base behaviour.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.ViewModel.Delivery;
using System;

namespace MOT.Managers
{
    public class SaveDeliveryResultHandler : IAsyncResultHandler<object>
    {

        public Action cleanDataOnSaveToServer;

        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            MApplication.Instance.Platform.ExecuteEvent(
                new MEventHandler(ev =>
                {
                    HandleResultInUI(msg, result, exception);
                    return EventResult.Canceled();
                }));
        }

        virtual protected void HandleResultInUI(MRpcMessage msg, object result, Exception exception)
        {
            // ParamList[1] must hold a boxed int, or the cast throws.
            int DeliveryId = (int)msg.ParamList[1];
            Delivery delivery = MLApplication.MLInstance.DeliveryManager.FindDelivery(DeliveryId);
            if (exception != null)
            {
                if (delivery != null)
                {
                    delivery.StatusOnMOT = (int)MOT.Communication.Datatypes.Warehousing.Delivery.DeliveryStatus.UpdatedByPDA;
                    MLApplication.MLInstance.DeliveryManager.Update(delivery);
                }
                // Only the VANSTOCK set is forced. The returned task is not awaited, so the
                // message shows without waiting for it.
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey("VANSTOCK"));

                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                // Returning here means cleanDataOnSaveToServer never runs after a failed save.
                return;
            }
            else
                DeliveryLinesLog.RemoveDelivery(DeliveryId);
            if (cleanDataOnSaveToServer != null)
                cleanDataOnSaveToServer();
        }
    }

    public class FinishDeliveryResultHandler : SaveDeliveryResultHandler
    {
        protected override void HandleResultInUI(MRpcMessage msg, object result, Exception exception)
        {
            int DeliveryId = (int)msg.ParamList[1];
            Delivery delivery = MLApplication.MLInstance.DeliveryManager.FindDelivery(DeliveryId);
            if (exception != null)
            {
                if (delivery != null)
                {
                    delivery.StatusOnMOT = (int)MOT.Communication.Datatypes.Warehousing.Delivery.DeliveryStatus.UpdatedByPDA;
                    MLApplication.MLInstance.DeliveryManager.Update(delivery);
                }
                // A full sync, with no key set, and the error message are both deferred through
                // PostponeExecuteBack.
                Action action = delegate ()
                {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                };
                MApplication.Instance.PostponeExecuteBack(action, true);
            }
            else
                AllOkFunc();

            // Cleanup is posted in both the error and success cases, unlike in the base handler.
            Action mainAction = delegate ()
            {
                cleanDataOnSaveToServer?.Invoke();
            };
            MApplication.Instance.PostponeExecuteBack(mainAction, true);
        }
        virtual protected void AllOkFunc()
        { }
    }

    public class PostponeDeliveryResultHandler : SaveDeliveryResultHandler
    {
        //nothing to do, generic SaveDeliveryResultHandler is ok
    }
}
