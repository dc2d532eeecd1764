/*
 * Receives the server's answer to a next-visit note update and hands it to the UI thread through a
 * platform event. Only failures are acted on: the exception is logged and shown as an error
 * message. A successful response needs nothing further, because the dialog already stored the note
 * on the local task.
 */
using System;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Task;
using MOT;
using EvveTra.Sql.SE;

namespace LordaTia.ViewModel.Task
{
    public class LordaTiaAddNoteNextVisitAsyncHandler : BindableBase, IAsyncResultHandler<MUpdateNoTeSecondVisitResponse>
    {
        public void AsyncResultHandler(MRpcMessage msg, MUpdateNoTeSecondVisitResponse result, Exception exception)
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

        private void HandleResultInUI(MRpcMessage msg, MUpdateNoTeSecondVisitResponse result, Exception exception)
        {
            // A null exception means success and falls through with no action.
            if (exception != null)
            {
                EvviRel.AppBase.Log.Logger.error(exception);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error"), exception.Message, EvviRel.AppBase.MessageType.Error);
                return;
            }
        }
    }
}
