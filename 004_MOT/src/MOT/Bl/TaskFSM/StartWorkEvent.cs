/*
 * Task state-machine event whose constant name is "StartTask"; nothing else.
 */
namespace MOT.Bl.TaskFSM
{
    public class StartWorkEvent : TaskFsmEvent
    {
        public const string NAME = "StartTask";

        public StartWorkEvent() : base(NAME)
        {
        }
    }
}
