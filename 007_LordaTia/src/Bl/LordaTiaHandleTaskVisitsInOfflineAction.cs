/*
 * Keeps a locally made task visit on the task so visits can be worked out offline. A visit with
 * TaskWorkId -1 marks an entry created here rather than by the server. On entering InWork, an
 * existing marker visit gets fresh start times. Otherwise, if the task has no open visit, a new
 * marker visit is added and the task is saved.
 */
using EvviRel.AppBase;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using MOT;
using MOT.ViewModel;
using System;
using System.Linq;
using EvveTra.Communication.Datatypes.Task;
using MOT.ViewModel.Task;

namespace LordaTia.Bl
{
    public class LordaTiaHandleTaskVisitsInOfflineAction : TaskFsmAction
    {
        public bool InWork { get; set; }
        public bool Complete { get; set; }
        public bool Field { get; set; }

        public override void Execute(TaskFsmContext context)
        {
            // A single marker id means at most one local visit is ever added per task by this
            // action.
            const int fakeTaskVisitId = -1;
            var task = context.Task as EvveTra.Communication.Datatypes.Task.MWCTaskSe;

            EvviRel.AppBase.Log.Logger.info($"Set TaskVisits in the task as MONOMOT can compute them. Later the Server will synch it if necessary: Task: {task.Id} TaskVisit count: {task.TaskVisits.Count}");

            var destinationStatus = context.CurrentTransition.NextState.Code;

            if (task.TaskVisits.Any(tv => tv.TaskWorkId == fakeTaskVisitId))
            {
                EvviRel.AppBase.Log.Logger.info("Do not add fake TaskVisit because already exists");

                // The marker visit is retimed only when entering InWork; on other transitions it
                // is left as it is, and no second one is added.
                if (destinationStatus == (int)TaskStatus.InWork)
                {
                    var tv = task.TaskVisits.First(v => v.TaskWorkId == fakeTaskVisitId);
                    tv.EnterField = DateTime.Now;
                    tv.StartWork = DateTime.Now;
                }

                return;
            }

            if (destinationStatus == (int)TaskStatus.InWork)
            {
                // A visit with no LeaveField counts as still open, and an open visit makes a new
                // one unnecessary.
                if (!task.TaskVisits.Any(t => t.LeaveField == null))
                {
                    EvviRel.AppBase.Log.Logger.info("Add fake TaskVisit before sending change task status to the server for task: " + task.Id);
                    // The new visit starts at the task's recorded work start, with no end, and
                    // carries the current resource's full name.
                    task.TaskVisits.Add(new MOT.Communication.Datatypes.Task.MTaskVisit
                    {
                        TaskWorkId = fakeTaskVisitId,
                        EnterField = task.TimeInfo.WorkStarted,
                        LeaveField = null,
                        StartWork = task.TimeInfo.WorkStarted,
                        EndWork = null,
                        User = MOT.MLApplication.MLInstance.ResourceModel.FullName
                    });
                    // The task is saved so the added visit persists before the status change is
                    // sent.
                    MOT.MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(task);
                }
            }

        }
    }
}
