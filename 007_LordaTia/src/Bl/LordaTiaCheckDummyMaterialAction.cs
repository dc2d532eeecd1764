/*
 * Blocks a task transition when a dummy material was booked without a description. Each used
 * material of the task is checked in turn. The first dummy with a positive quantity and a blank
 * Cat1 logs a warning, shows a translated error and throws FSMActionException, which also ends the
 * loop.
 */
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Task;
using MOT;
using System.Threading.Tasks;
using MOT.Storage;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Helpers;
using MOT.Communication.Datatypes.Report;

namespace LordaTia.Bl
{
    public class LordaTiaCheckDummyMaterialAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            TaskFsmEvent evt = context.CurrentEvent;
            MTask task = context.Task;

            var materials = TaskMaterialsStorage.Instance.GetUsedMaterials(task.Id);
            foreach (var material in materials)
            {
                if (EvveTraMaterialHelper.IsDummyMaterial(material.MaterialKey))
                {
                    // A dummy with a zero or negative quantity passes even without a description,
                    // so only materials actually booked need one; a Cat1 of only spaces counts as
                    // blank.
                    if (material.Quantity > 0 && string.IsNullOrWhiteSpace(material.Cat1))
                    {
                        EvviRel.AppBase.Log.Logger.warn($"LordaTiaCheckDummyMaterialAction.Execute: Cannot save a dummy material without a valid description");
                        MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                            MApplication.Translate("LordaTiaCheckDummyMaterialAction_CannotAddDummyWithoutDescription", "You have added a dummy material without a valid description, please check materials."));
                        throw new FSMActionException("You have added a dummy material without a valid description, please check.", false, true);
                    }
                }
            }
        }
    }
}
