/*
 * Guards task closing against unreported materials. A task passes if it has no required materials,
 * or if every required MaterialMasterId appears among its used materials in TaskMaterialsStorage;
 * a parent task passes only if each child passes. On failure, Execute shows a confirmation bound
 * to OnOk with the context, then throws FSMActionException to abort the current run. On
 * confirmation, OnOk sets CHECK_USED_PARAM and dispatches a new CloseEvent, so the re-run skips
 * the check.
 */
using System.Linq;
using EvviRel.AppBase.Utils;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;

namespace MOT.Bl.TaskFSM
{
    public class CheckUsedMaterialsAction : TaskFsmAction
    {
        private const string CHECK_USED_PARAM = "CHECK_USED_PARAM";
        public override void Execute(TaskFsmContext context)
        {
            var task = context.Task;
            if (context.GetAttribute(CHECK_USED_PARAM) != null)
            {
                return;
            }
            // Starts false, so a parent task with no children counts as failing and triggers the
            // prompt.
            bool success = false;
            if (task.IsFather)
            {
                foreach (var child in task.Children.OrEmptyIfNull())
                {
                    success = _checkUsedFun(child);
                    if (!success) { break; }
                }
            }
            else
            {
                success = _checkUsedFun(task);
            }

            if (success) { return; }
            var evt = new EvviRel.AppBase.MEventHandler(OnOk);
            EvviRel.AppBase.MApplication.Instance.ShowConfirmMessage(
                EvviRel.AppBase.MApplication.Translate("Confirm", "Confirm"), EvviRel.AppBase.MApplication.Translate("CheckUsedMaterialsAction_UnusedMaterialMsg", "One or more required material are not reported! Do you really want close the task?"), evt, null, context);
            throw new FSMActionException("One or more required material are not reported! >> SE chooses to abort fsm..", false, true);
        }

        private bool _checkUsedFun(MTask task)
        {
            if (task.RequiredMaterials.Any())
            {
                var usedMaterials = TaskMaterialsStorage.Instance.GetUsedMaterials(task.Id);
                // An empty used list fails at once, before any ids are compared.
                if (!usedMaterials.Any()) { return false; }
                foreach (var rm in task.RequiredMaterials)
                {
                    if (!usedMaterials.Any(u => u.MaterialMasterId == rm.MaterialMasterId))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private EvviRel.AppBase.EventResult OnOk(EvviRel.AppBase.MEvent ev)
        {
            var context = ev.Additional as TaskFsmContext;
            context.SetAttribute(CHECK_USED_PARAM, true);
            // Carries ReportsConfirmed over from the event being handled, defaulting to false.
            var rev = new CloseEvent { ReportsConfirmed = context?.CurrentEvent?.ReportsConfirmed ?? false };
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchEvent(rev, context.Task, context);
            return null;
        }
    }
}
