/*
 * Task state-machine event with fixed name "unparkToAccepted" and no payload.
 */
namespace MOT.Bl.TaskFSM
{
    public class UnParkToAcceptedEvent : TaskFsmEvent
    {
        public const string NAME = "unparkToAccepted";

        public UnParkToAcceptedEvent() : base(NAME)
        {
        }
    }
}
