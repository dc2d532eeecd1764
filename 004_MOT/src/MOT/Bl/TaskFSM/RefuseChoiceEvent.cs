/*
 * Task state-machine event named "RefuseChoiceEvent", with no data beyond the name.
 */
namespace MOT.Bl.TaskFSM
{
    public class RefuseChoiceEvent : TaskFsmEvent
    {
        public const string NAME = "RefuseChoiceEvent";

        public RefuseChoiceEvent() : base(NAME)
        {
        }
    }
}
