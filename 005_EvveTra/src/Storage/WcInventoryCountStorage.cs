/*
 * Allows an inventory task only when there is no active task, or no model loaded, or the active
 * task is still in Assigned status; any other status disables it.
 */
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel;
using static MOT.MLApplication;

namespace EvveTra.Storage
{
    public class WcInventoryCountStorage : InventoryCountStorage
    {
        public override bool InventoryTaskEnabled()
        {
            if ((MLInstance.MOTModel != null) && (MLInstance.MOTModel.TaskModel != null) && (MLInstance.MOTModel.TaskModel.ActiveTask != null) && MLInstance.MOTModel.TaskModel.ActiveTask.Status != TaskStatus.Assigned.ToInt())
            {
                return false;
            }
            return true;
        }
    }
}
