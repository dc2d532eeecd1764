/*
 * Maps a fixed set of milestone names to task statuses. Each milestone is one shared static
 * instance, found by exact name and convertible to and from strings implicitly.
 */
using MOT.ViewModel;

namespace MOT.Model.Network
{
    public class MilestoneType
    {
        public static readonly MilestoneType STARTTRIP = new MilestoneType("StartTrip",TaskStatus.TripStarted);
        public static readonly MilestoneType ONHOLD = new MilestoneType("OnHold", TaskStatus.OnHold);
        public static readonly MilestoneType COMPLETE = new MilestoneType("Complete",TaskStatus.Completed);
        public static readonly MilestoneType REJECT = new MilestoneType("Reject", TaskStatus.Rejected);
        public static readonly MilestoneType CLOSE = new MilestoneType("Close", TaskStatus.Closed);
        public static readonly MilestoneType INWORK = new MilestoneType("In Work", TaskStatus.InWork);
        public static readonly MilestoneType RESTORED = new MilestoneType("Restored", TaskStatus.Restored);
        /// <summary>
        /// ValueOf searches in this array's order. STARTTRIP is listed last here, though it is
        /// declared first.
        /// </summary>
        public static readonly MilestoneType[] values = new[]
            {ONHOLD, COMPLETE, REJECT, CLOSE, INWORK, RESTORED,STARTTRIP};

        public string Name { get; private set; }
        public TaskStatus State { get; private set; }

        private MilestoneType(string name, TaskStatus state)
        {
            Name = name;
            State = state;
        }

        /// <summary>
        /// Matches by case-sensitive Equals on Name. For example, "In Work" returns INWORK, while
        /// "InWork" throws. A null state throws NullReferenceException at the first Equals call.
        /// </summary>
        public static MilestoneType ValueOf(string state)
        {
            foreach (MilestoneType ns in values)
            {
                if (state.Equals(ns.Name)) return ns;
            }
            throw new System.Exception("Unknow NodeState: " + state);
        }

        /// <summary>
        /// Assigning a string to a MilestoneType runs ValueOf, so an unknown name throws at the
        /// assignment itself.
        /// </summary>
        public static implicit operator MilestoneType(string state)
        {
            return ValueOf(state);
        }

        /// <summary>
        /// Reads Name directly, so converting a null MilestoneType to string throws.
        /// </summary>
        public static implicit operator string(MilestoneType state)
        {
            return state.Name;
        }
    }

}
