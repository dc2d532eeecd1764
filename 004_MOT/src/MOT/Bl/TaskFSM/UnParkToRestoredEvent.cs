/*
 * Task state-machine event with fixed name "unparkToRestored" and no payload.
 */
namespace MOT.Bl.TaskFSM
{
    public class UnParkToRestoredEvent : TaskFsmEvent
    {
        public const string NAME = "unparkToRestored";

        public UnParkToRestoredEvent() : base(NAME)
        {
        }
    }
}
