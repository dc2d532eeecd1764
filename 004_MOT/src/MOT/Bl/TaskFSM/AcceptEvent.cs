/*
 * Task state-machine event identified solely by the constant name "AcceptTask".
 */
namespace MOT.Bl.TaskFSM
{
    public class AcceptEvent : TaskFsmEvent
    {
        public const string NAME = "AcceptTask";

        public AcceptEvent() : base(NAME)
        {
        }
    }
}
