/*
 * Describes a task overview category as an integer Type code plus an optional SubType, with one
 * shared instance per code. Implicit conversion to int yields only Type.
 */
using System;
using MOT.Communication.Datatypes;

namespace MOT.ViewModel.Task
{
    public class TaskOverviewType
    {
        /// <summary>
        /// These integer codes are stored in Type; as constants they can serve as switch case
        /// labels, which the static readonly instances cannot.
        /// </summary>
        public const int UndefinedVal = 0;
        public const int ActiveTaskVal = 1;
        public const int WorkbasketVal = 2;
        public const int ScheduledVal = 3;
        public const int PlannableVal = 4;
        public const int ProjectVal = 5;
        public const int OtherVal = 6;
        public const int ReadonlyVal = 7;
        public const int PulledVal = 8;
        public const int PendingVal = 9;

        public int Type { get; private set; }
        public int SubType { get; set; }

        /// <summary>
        /// Drops SubType, so two instances with equal Type but different SubType convert to the
        /// same int.
        /// </summary>
        public static implicit operator int(TaskOverviewType other)
        {
            return other.Type;
        }

        public TaskOverviewType(int type)
        {
            Type = type;
            // SubType -1 marks that no sub-code was given; e.g. new TaskOverviewType(3) gives Type
            // 3 and SubType -1.
            SubType = -1;
        }

        public TaskOverviewType(int type, int subType)
        {
            Type = type;
            SubType = subType;
        }

        /// <summary>
        /// These are shared instances, and SubType is settable, so writing it on one changes it for
        /// every holder.
        /// </summary>
        public static readonly TaskOverviewType Undefined = new TaskOverviewType(UndefinedVal);
        public static readonly TaskOverviewType ActiveTask = new TaskOverviewType(ActiveTaskVal);
        public static readonly TaskOverviewType Workbasket = new TaskOverviewType(WorkbasketVal);
        public static readonly TaskOverviewType Scheduled = new TaskOverviewType(ScheduledVal);
        public static readonly TaskOverviewType Plannable = new TaskOverviewType(PlannableVal);
        public static readonly TaskOverviewType Project = new TaskOverviewType(ProjectVal);
        public static readonly TaskOverviewType Other = new TaskOverviewType(OtherVal);
        public static readonly TaskOverviewType Readonly = new TaskOverviewType(ReadonlyVal);
        public static readonly TaskOverviewType Pulled = new TaskOverviewType(PulledVal);
        public static readonly TaskOverviewType Pending = new TaskOverviewType(PendingVal);

        protected bool CanRefuseTask()
        {
            return false;
        }
    }
}
