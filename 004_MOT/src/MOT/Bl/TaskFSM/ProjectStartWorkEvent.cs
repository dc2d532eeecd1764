/*
 * Task state-machine event whose constant name is "ProjectStart"; no other fields.
 */
namespace MOT.Bl.TaskFSM
{
    public class ProjectStartWorkEvent : TaskFsmEvent
    {
        public const string NAME = "ProjectStart";

        public ProjectStartWorkEvent() : base(NAME)
        {
        }
    }
}
