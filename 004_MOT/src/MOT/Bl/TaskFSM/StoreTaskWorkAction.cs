/*
 * Records task work time on a transition. It updates remaining durations for task families,
 * adjusts the resource trip status, and passes the phase flags with a timestamp to the task model.
 */
using System;
using System.Threading.Tasks;
using MOT.Communication.Datatypes;
using MOT.Storage;
using MOT.ViewModel;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.ContextMap;
using MOT.Managers;

namespace MOT.Bl.TaskFSM
{
    public class StoreTaskWorkAction : TaskFsmAction
    {
        #region Action

        protected virtual DateTime GetProcessedDateTime(TaskFsmContext context)
        {
            return DateTime.Now;
        }


        public override void Execute(TaskFsmContext context)
        {
            MTask task = context.Task;

            // Forwarding counts only for child tasks; a forwarded simple or father task is
            // recorded as not forwarded.
            bool forwarded = task.IsChild && context.Forwarded;

            // Only one time in parent task
            if (context.Forwarded == false)
            {
                // The rest duration is updated once, in the non-forwarded run, and only for
                // fathers or children.
                if (task.IsChild || task.IsFather)
                {
                    MLApplication.MLInstance.MOTModel.TaskModel.UpdateRestDuration(task);
                }
            }

            if (Trip != null)
            {
                MLApplication.MLInstance.ResourceModel.SetTripStatus(0);
            }

            // This runs after the Trip reset, so a set ResourceTripStatus wins; for example, Trip
            // false with a null status leaves the trip status at 0.
            if(ResourceTripStatus != null)
            {
                MLApplication.MLInstance.ResourceModel.SetTripStatus((int)ResourceTripStatus.Value);
            }

            // This is virtual so derived actions can supply another time; the default is the local
            // current time.
            DateTime processedDateTime = GetProcessedDateTime(context);

            MLApplication.MLInstance.MOTModel.TaskModel.RecordTaskWorkInternal(task, processedDateTime, Field, Preparation, Trip, Work, Remote, PostWork, forwarded, RoundingType);
        }

        public void Execute(TaskFsm fsm, MTask task, bool forwarded)
        {
        }

        #endregion

        #region Properties

        public bool? Field { get; set; }

        public bool? Preparation { get; set; }

        public bool? Trip { get; set; }

        public bool? Work { get; set; }

        public bool? PostWork { get; set; }

        public bool Remote { get; set; }

        public ResourceTripStatusEnum? ResourceTripStatus { get; set; }

        public MTaskTimeInfo.TimeRoundingType RoundingType { get; set; }

        #endregion
    }
}
