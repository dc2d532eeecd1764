/*
 * Task state-machine event named "ParkTask"; it holds nothing besides that name.
 */
namespace MOT.Bl.TaskFSM
{
    public class ParkEvent : TaskFsmEvent
    {
        public const string NAME = "ParkTask";

        public ParkEvent() : base(NAME)
        {
        }
    }
}
