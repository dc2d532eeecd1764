/*
 * Task state-machine event with the fixed name "CompleteTask" and no extra data.
 */
namespace MOT.Bl.TaskFSM
{
    public class CompleteEvent : TaskFsmEvent
    {
        public const string NAME = "CompleteTask";

        public CompleteEvent() : base(NAME)
        {
        }
    }
}
