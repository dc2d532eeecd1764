/*
 * Task state-machine event with fixed name "RestoredTask"; it has no other members.
 */
using MOT.Communication.Datatypes;

namespace MOT.Bl.TaskFSM
{
    public class RestoredEvent : TaskFsmEvent
    {
        public const string NAME = "RestoredTask";

        public RestoredEvent() : base(NAME)
        {
        }
    }
}
