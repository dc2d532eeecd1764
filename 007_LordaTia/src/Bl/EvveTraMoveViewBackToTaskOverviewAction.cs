/*
 * Returns the screen stack to the page marked "TaskOverview" when run as a task state-machine
 * action. The navigation is handed to PostponeExecuteInUI, so it happens on the UI thread after
 * Execute has already returned.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Bl.TaskFSM;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;

namespace LordaTia.Bl
{
    public class EvveTraMoveViewBackToTaskOverviewAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                XApplication.Instance.BackToPreviousMarker("TaskOverview", true, null);
            });
        }
    }
}
