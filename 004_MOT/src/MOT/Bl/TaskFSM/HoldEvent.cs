/*
 * Task state-machine event "HoldTask" that carries workbasket targets and optional appointment
 * data, given as an interval or a slot, each with a matching flag.
 */
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    public class HoldEvent : TaskFsmEvent
    {
        public const string INTOWORKBASKET = "IntoWorkbasket"; 
        public const string INTOSHAREDWORKBASKET = "IntoSharedWorkbasket";
        public const string NAME = "HoldTask";

		/// <summary>
		/// RemoveTaskAction keeps the task in the local list when this is set and the workbasket
		/// grant exists.
		/// </summary>
		public bool IntoWorkbasket { get; set; }
		public bool IntoSharedWorkbasket { get; set; }
		public bool IsSetAppointment { get; set; }
        public bool IsSetAppointmentSlot { get; set; }
        public MTimeInterval AppointmentInterval { get; set; }
        public MAppointmentSlot AppointmentSlot { get; set; }

        public HoldEvent() : base(NAME)
        {
        }
    }
}
