/*
 * Task state-machine event named "ResumeWork", carrying no data beyond that.
 */
namespace MOT.Bl.TaskFSM
{
    public class ResumeWorkEvent : TaskFsmEvent
    {
        public const string NAME = "ResumeWork";

        public ResumeWorkEvent() : base(NAME)
        {

        }
    }
}
