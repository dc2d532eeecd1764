/*
 * Applies the server's answer to an appliance info change to the local task, on the UI thread. On
 * success it copies the returned sub article, model and model number onto the task found by taskId
 * and saves it. It then warns when the server does not know the appliance master and runs the
 * optional callbacks. On failure it logs and shows the error and stops, so neither callback runs.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication;
using MOT.Communication.Datatypes;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;

namespace LordaTia.ViewModel.Task
{
    class LordaTiaChangeApplianceInfoAsyncHandler : BindableBase, IAsyncResultHandler<MChangeApplianceInfoResponse>
    {
        /// <summary>
        /// Must be set before the response arrives. If no task with this id is found locally, the
        /// task update is skipped, but the warning and callbacks still run.
        /// </summary>
        public int taskId;
        private Action onPurchaseDateChange;
        private Action onCompleteDoRefresh;

        /// <summary>
        /// Leaves both callbacks null, so only the task update and the warning happen.
        /// </summary>
        public LordaTiaChangeApplianceInfoAsyncHandler() { }

        public LordaTiaChangeApplianceInfoAsyncHandler(Action onPurchaseDateChange, Action onCompleteDoRefresh)
        {
            this.onPurchaseDateChange = onPurchaseDateChange;
            this.onCompleteDoRefresh = onCompleteDoRefresh;
        }

        public void AsyncResultHandler(MRpcMessage msg, MChangeApplianceInfoResponse result, Exception exception)
        {
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(
                
                      ev =>
                    {
                        // UI thread
                        HandleResultInUI(msg, result, exception);
                        return EventResult.Canceled();
                    }
                ));
        }

        private void HandleResultInUI(MRpcMessage msg, MChangeApplianceInfoResponse result, Exception exception)
        {
            if (exception != null)
            {
                EvviRel.AppBase.Log.Logger.error(exception);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error"), exception.Message, MessageType.Error);
                return;
            }
            // The as-cast yields null for a task of another type, which skips the update just as a
            // missing id does.
            var wcTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId) as EvveTra.Communication.Datatypes.Task.MWCTaskSe;
            if (wcTask != null)
            {
                wcTask.ApplianceSubArtGroup = result.SubArticle;
                wcTask.ApplianceCommercialCode = result.Model;
                wcTask.ApplianceModelNumber = result.ModelNumber;
                // save in database
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(wcTask);
            }
            if (!result.ApplianceMasterknown)
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Warning"),
                    MApplication.Translate("ChangeApplianceNotPossible", "The entered Model is not present or enabled from CRM. Data are reverted: if necessary, please reffer to the Dummy List "),
                    EvviRel.AppBase.MessageType.Warn);
            }
            // The purchase date callback always runs before the refresh callback.
            if (onPurchaseDateChange != null)
            {
                onPurchaseDateChange();
            }

            if (onCompleteDoRefresh != null)
            {
                onCompleteDoRefresh();
            }
        }
    }
}
