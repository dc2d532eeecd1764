/*
 * Refuses a transition while the task still has missing materials. If storage holds at least one
 * for the task, a translated error is shown and FSMActionException is thrown.
 */
using EvviRel.AppBase;
using MOT;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage.OM;
using MOT.Storage;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using System.Linq;
using System.Threading.Tasks;

namespace LordaTia.Bl
{
    public class LordaTiaCheckMissingMaterialAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            TaskFsmEvent evt = context.CurrentEvent;
            MTask task = context.Task;

            // Every missing entry is converted and collected before counting, so the test is just
            // whether that list is non-empty.
            if (TaskMaterialsStorage.Instance.GetMissingMaterials(task.Id).Select(material => material.ToMTaskMissingMateriall()).ToList().Count > 0)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("WCCheckMissingMaterialAction_MirrinMaterial_Present", "Missing material present. Cannot go to COMPLETED"));
                throw new FSMActionException("Missing material presents. Cannot go to Completed", false, true);
            }
        }
    }
}
