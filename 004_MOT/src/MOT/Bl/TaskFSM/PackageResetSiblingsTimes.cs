/*
 * For a child task with a known father, resets the time tracking of every sibling that is not
 * closed. All start timestamps become the same current time, and the preparation, travel and work
 * durations become zero. The father is then saved through the task model, since it holds the
 * updated children.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using TaskStatus = MOT.ViewModel.TaskStatus;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class PackageResetSiblingsTimes : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            if (context.Task.IsChild && context.Task.Father != null)
            {
                var children = context.Task.Father.Children;
                // An empty sibling list returns before the father is saved.
                if (!children.Any()) return;

                // One timestamp is taken before the loop, so every sibling gets an identical
                // value.
                var now = DateTime.Now;
                foreach (var child in children)
                {
                    // The task running the transition and closed siblings keep their times.
                    if (child.Id == context.Task.Id || child.Status == TaskStatus.Closed.ToInt()) continue;
                    Log.Logger.info("Reset times for Task " + child.Id);
                    var taskTimeInfo = child.TimeInfo;
                    taskTimeInfo.EnterField = now;
                    taskTimeInfo.PreparationStarted = now;
                    taskTimeInfo.FirstPreparationStart = now;
                    taskTimeInfo.PreparationTime = 0;
                    taskTimeInfo.FirstTripStart = now;
                    taskTimeInfo.TripStarted = now;
                    taskTimeInfo.TravelTime = 0;
                    taskTimeInfo.FirstWorkStart = now;
                    taskTimeInfo.WorkStarted = now;
                    taskTimeInfo.WorkTime = 0;
                    taskTimeInfo.OnsiteWorkTime = 0;
                    taskTimeInfo.RemoteWorkTime = 0;
                }
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(context.Task.Father);
            }
        }
    }
}
