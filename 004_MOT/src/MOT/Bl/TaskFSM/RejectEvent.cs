/*
 * Task state-machine event with the fixed name "RejectTask" and nothing else.
 */
namespace MOT.Bl.TaskFSM
{
    public class RejectEvent : TaskFsmEvent
    {
        public const string NAME = "RejectTask";

        public RejectEvent() : base(NAME)
        {
        }
    }
}
