/*
 * Stops a transition with an FSMActionException while the material storage reports any missing
 * material for the task.
 */
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using System.Linq;

namespace MOT.Bl.TaskFSM
{
    public class CheckNoPurchaseOrder : TaskFsmAction
    {

        protected bool IsTripToHomeEnabled(MOT.ViewModel.TaskStatus destinationStatus)
        {
            // && binds tighter than ||, so OnHold returns true whatever the grant is, while Closed
            // also needs the TRIP_TO_HOME_ENABLED grant.
            return MLApplication.MLInstance.UserGrants.CanTRIP_TO_HOME_ENABLED(false) && destinationStatus == MOT.ViewModel.TaskStatus.Closed || destinationStatus == MOT.ViewModel.TaskStatus.OnHold;
        }


        public override void Execute(TaskFsmContext context)
        {
            var missingMaterial = TaskMaterialsStorage.Instance.GetMissingMaterials(context.Task.Id);
            if (missingMaterial.Any())
            {
                throw new FSMActionException(MApplication.Translate("CheckNoPurchaseOrder.MaterialFound", "There is some material to be ordered."), true, true);
            }
        }
    }
}
