/*
 * Prepares the data for the task deliveries page: before the task's deliveries go into the bound
 * collection, each delivery line gets its MaterialMaster looked up by MaterialMasterId, so the
 * view's material key, description and unit bindings find it already set.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Delivery;

namespace MOT.ViewModel.Task
{
	public class MLTaskDeliveriesViewModel : XViewModel
	{
        public const string STACKMARK = "TaskDeliveries.html";

        public ObservableRangeCollection<MDelivery> TaskDeliveriesList { get; set; }

        public MLTaskDeliveriesViewModel(MTask task)
        {
            TaskDeliveriesList = new ObservableRangeCollection<MDelivery>();

            // A task without MaterialDeliveries leaves the list empty; DeliveryLines is enumerated
            // with no null check, so each delivery must carry a line collection.
            if (task.MaterialDeliveries != null)
            {
                foreach (var delivery in task.MaterialDeliveries)
                {
                    foreach (var item in delivery.DeliveryLines)
                    {
                        // The result is assigned onto the task's own line objects, so the MTask
                        // passed in keeps the resolved material afterwards.
                        item.MaterialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(item.MaterialMasterId).Value;
                    }
                }
                    

                TaskDeliveriesList.AddRange(task.MaterialDeliveries);
            }
            
        }
	}
}
