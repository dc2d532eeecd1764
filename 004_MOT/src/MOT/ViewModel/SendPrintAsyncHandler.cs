/*
 * Handles the server reply to a print, fax or e-mail request. On failure it shows an error with
 * the exception message and forces a task model synchronization; on success it forces one only
 * when reSynchNeeded is set.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Synchronization;
using System;

namespace MOT.ViewModel
{
    /// <summary>
    /// <see cref="SendPrintAsyncHandler"/>   
    ///<seealso cref="IAsyncResultHandler{T}"/>   
    ///<seealso cref="IAsyncResultHandler"/>
    /// </summary>
    public class SendPrintAsyncHandler : IAsyncResultHandler<object>
    {
        /// <summary>
        /// Set by ExecutePrintToServer when a task report entry was selected; it is read only on
        /// success, because failure always resynchronizes.
        /// </summary>
        public bool reSynchNeeded = false;
        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error"),
                    MApplication.Translate("MLPrintAttachmentViewModel_SendPrintFailed", "Send Print Attachment.")
                    + "\n" + exception.Message,
                    MessageType.Error);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(MLApplication.MLInstance.MOTModel.TaskModel.GetKey()));
            }
             else if (reSynchNeeded)
            {
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(MLApplication.MLInstance.MOTModel.TaskModel.GetKey()));
            }
        }
    }
}
