/*
 * Task state-machine event "ForwardTask" that adds one settable IntoWorkbasket flag.
 */
namespace MOT.Bl.TaskFSM
{
    public class ForwardEvent : TaskFsmEvent
    {
        public const string NAME = "ForwardTask";

		public bool IntoWorkbasket { get; set; }


        public ForwardEvent() : base(NAME)
        {
        }
    }
}
