/*
 * Lets the user reserve a quantity of one available material for a task, and records that
 * reservation on the task straight away. The Ok menu command gets three handlers. The pre handler
 * checks the quantity against the stock on offer. The back handler sends the reservation request
 * without waiting for it, then updates the task's required materials and material demands in
 * place. The post handler returns to the task materials screen and announces both changed lists.
 * When the request completes, AsyncReservationHandler shows any error and then forces the task
 * model to synchronize.
 */
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT.Managers;
using MOT.ViewModel.Task;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.AvailabilityCheck
{
    public class MLReserveMaterialViewModel : XViewModel
    {
        public IMaterialMaster MaterialMaster { get; private set; }

        /// <summary>
        /// Supplies the upper limit for the quantity, along with the serial, storage location and
        /// stock type sent with the reservation.
        /// </summary>
        protected MAvailableMaterial AvailableMaterial;
        protected MTask Task;

        private int _quantity;
        public int Quantity
        {
            get { return _quantity; }
            set
            {
                SetProperty(ref _quantity, value);
            }
        }

        /// <summary>
        /// The command's handlers are attached in the constructor, and the command is placed on the
        /// screen in AssignMenuCommands.
        /// </summary>
        protected MMenuCommand SendReservation = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"));

        public MLReserveMaterialViewModel(MTask task, IMaterialMaster matMaster, MAvailableMaterial availableMaterial, int initialQuantity = 1)
        {
            Task = task;
            MaterialMaster = matMaster;
            AvailableMaterial = availableMaterial;
            Quantity = initialQuantity;
            SendReservation.OnEvent = new MEventHandler(OnReservePre, OnReserveBack, OnReservePost);
        }

        protected virtual EventResult OnReservePre(MEvent ev)
        {
            // Both bounds are checked here, and cancelling keeps the screen open so the user
            // can correct the value.
            if (Quantity <= 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                    MApplication.Translate("ReserveMaterial_QuantityPositive", "The quantity must be greater than 0."), MessageType.Info);
                return EventResult.Canceled();
            }
            // For example, with 5 in stock, entering 6 shows the limit message filled with 5,
            // while entering 5 passes through to the OK result.
            if (Quantity > AvailableMaterial.Quantity)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                    MApplication.Translate("ReserveMaterial_QuantityLimit", "You cannot reserve more than {0}.", AvailableMaterial.Quantity), MessageType.Info);
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        protected virtual EventResult OnReserveBack(MEvent ev, EventResult param)
        {
            // The request is not awaited, so the local changes below are made before the server
            // answers. A missing stock type is sent as an empty MStockType instead of null.
            MLApplication.MLInstance.MonoService.ReserveMaterial(new AsyncReservationHandler(), MaterialMaster.Id, AvailableMaterial.Serial, Quantity, AvailableMaterial.StorageLocationId, AvailableMaterial.Stocktype ?? new MStockType(), Task.Id);

            var taskLines = Task.RequiredMaterials;
            // A task may hold no list yet, so a new one is created and stored back on the task so
            // that later additions are kept.
            if (taskLines == null)
            {
                taskLines = new List<MTaskRequiredMaterial>();
                Task.RequiredMaterials = taskLines;
            }

            // Lines are matched by material master id only. A later reservation of the same
            // material adds to the existing line, so 2 and then 3 gives 5, and the line keeps the
            // first serial and pickup location.
            var taskLine = taskLines.FirstOrDefault(x => x.MaterialMasterId == MaterialMaster.Id);
            if (taskLine == null)
            {
                taskLine = new MTaskRequiredMaterial
                {
                    MaterialMasterId = MaterialMaster.Id,
                    MaterialMaster = MaterialMaster,
                    Quantity = Quantity,
                    SerialNumber = AvailableMaterial.Serial,
                    TaskId = Task.Id,
                    PickupLocationId = AvailableMaterial.StorageLocationId,
                    PickupLocationName = AvailableMaterial.StorageLocationName,
                };
                taskLines.Add(taskLine);
            }
            else
            {
                taskLine.Quantity += Quantity;
            }

            var demandLines = Task.MaterialDemands;
            if (demandLines == null)
            {
                demandLines = new List<IMaterialDemand>();
                Task.MaterialDemands = demandLines;
            }

            // Demands are grouped by destination name, taken from the van stock's Name1 and
            // compared with ordinal string equality.
            var destSlName = VanstockManager.Instance.Vanstock.Name1;
            var demand = demandLines.FirstOrDefault(x => string.Equals(x.DestinationName, destSlName));
            if (demand == null)
            {
                demand = new MDemand
                {
                    DemandLines = new List<IMaterialDemandLine>(),
                    DestinationName = destSlName,
                    TaskInfo = new MDeliveryLineTaskInfo { TaskId = Task.Id }
                };
                demandLines.Add(demand);
            }
            // A demand line is added on every reservation, even when the material is already
            // listed. So demands keep one line per reservation, while required materials sum into
            // one line.
            demand.DemandLines.Add(new MDemandLine { MaterialMasterId = MaterialMaster.Id, MaterialMaster = MaterialMaster, Quantity = Quantity, SerialNumber = AvailableMaterial.Serial });

            return EventResult.OK(null);
        }

        protected virtual void OnReservePost(MEvent ev, EventResult param)
        {
            XApplication.Instance.BackToPreviousMarker(MLAbstractTaskMaterialsViewModel.StackMark, true, null, true);
            // Both lists were changed in place rather than replaced, so the change notifications
            // are raised by hand.
            Task.OnPropertyChanged("RequiredMaterials");
            Task.OnPropertyChanged("MaterialDemands");
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(SendReservation);
        }
    }

    public class AsyncReservationHandler : IAsyncResultHandler<object>
    {
        public void AsyncResultHandler(MRpcMessage msg, object result, System.Exception exception)
        {
            if (exception != null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
            }

            // Synchronization is forced after both success and failure, so the task data is
            // refreshed either way.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(MLApplication.MLInstance.MOTModel.TaskModel.GetKey());
        }
    }
}
