/*
 * Task state-machine event with the fixed name "PullTask" only.
 */
namespace MOT.Bl.TaskFSM
{
    public class PullEvent : TaskFsmEvent
    {
        public const string NAME = "PullTask";

        public PullEvent() : base(NAME)
        {
        }
    }
}
