/*
 * Task state-machine event with fixed name "unparkToTripStarted" and no payload.
 */
namespace MOT.Bl.TaskFSM
{
    public class UnParkToTripStartedEvent : TaskFsmEvent
    {
        public const string NAME = "unparkToTripStarted";

        public UnParkToTripStartedEvent() : base(NAME)
        {
        }
    }
}
