/*
 * Task state-machine event with fixed name "unparkToInWork" and no payload.
 */
namespace MOT.Bl.TaskFSM
{
    public class UnParkToInWorkEvent : TaskFsmEvent
    {
        public const string NAME = "unparkToInWork";

        public UnParkToInWorkEvent() : base(NAME)
        {
        }
    }
}
