/*
 * Task state machine action that moves the context's task to the pending list through the
 * application's task model. The model must be a WCTasksModel, or the cast throws.
 */
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using Task = MOT.Communication.Datatypes.Task.MTask;
using EvviRel.AppBase.X;
using XApplication = EvviRel.AppBase.X.XApplication;
using EvveTra.Model;

namespace EvveTra
{
    internal class EvveTraMoveToPendingListAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            ((WCTasksModel)EvveTraApplication.EvveTraInstance.MOTModel.TaskModel).MoveToPending(context.Task.Id);
        }
    }
}
