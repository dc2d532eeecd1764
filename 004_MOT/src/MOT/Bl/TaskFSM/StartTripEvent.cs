/*
 * Task state-machine event named "StartTrip" with no fields besides it.
 */
namespace MOT.Bl.TaskFSM
{
    public class StartTripEvent : TaskFsmEvent
    {
        public const string NAME = "StartTrip";

        public StartTripEvent() : base(NAME)
        {
        }
    }
}
