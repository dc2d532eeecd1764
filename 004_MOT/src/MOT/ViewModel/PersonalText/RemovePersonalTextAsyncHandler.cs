/*
 * Handles the server's answer to a personal text removal: on failure it shows the error and forces
 * an asynchronous SmallStuff synchronization; on success it does nothing.
 */
using EvviRel.AppBase;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Synchronization;
using System;

namespace MOT.ViewModel.PersonalText
{
    public class RemovePersonalTextAsyncHandler : IAsyncResultHandler<Object>
    {
        public void AsyncResultHandler(MRpcMessage msg, Object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[] { }), MApplication.Translate("MLPersonalTextListViewModel_RemovePersonalTextFailed", "Send Personal Text failed.", new object[] { }) + "\n" + exception.Message, MessageType.Error);                
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(SmallStuffStorage.Instance.GetKey()));
                return;
            }
            return;
        }
    }
}
