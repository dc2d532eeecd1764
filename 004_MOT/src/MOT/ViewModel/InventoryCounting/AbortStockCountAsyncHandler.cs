/*
 * Handles the server's reply to aborting a stock count. On failure it shows and logs the error and
 * forces an immediate synchronization. On success it aborts the locally stored task, clears the
 * active task and drops the task from the current resource calendar.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using static EvviRel.AppBase.Utils.Extentions;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;
using System;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.InventoryCounting
{
  public class AbortStockCountAsyncHandler : IAsyncResultHandler<object>
  {
    public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
    {
      if (exception != null)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
        Log.Logger.error(exception);
        MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
      }
      else
      {
        InventoryCountStorage.Instance.AbortInventoryTask();
        InventoryCountStorage.Instance.ActiveInventoryTask = null;
        // The first message parameter is the aborted task's id and must be an int; every calendar
        // task with that id is removed.
        MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.InventoryTasks.RemoveAll((MInventoryTask x) => x.TaskId == (int) msg.ParamList.ElementAt<object>(0));
      }
    }
  }
}
