/*
 * Task state-machine event whose only content is the fixed name "AcceptAndStartTask".
 */
namespace MOT.Bl.TaskFSM
{
    public class AcceptAndStartEvent : TaskFsmEvent
    {
        public const string NAME = "AcceptAndStartTask";

        public AcceptAndStartEvent()
			: base(NAME)
        {
        }
    }
}
