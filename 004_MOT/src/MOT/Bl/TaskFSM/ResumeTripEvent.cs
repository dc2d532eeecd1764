/*
 * Task state-machine event whose only content is the name "ResumeTrip".
 */
namespace MOT.Bl.TaskFSM
{
    public class ResumeTripEvent : TaskFsmEvent
    {
        public const string NAME = "ResumeTrip";

        public ResumeTripEvent() : base(NAME)
        {
        }
    }
}
