/*
 * Task state-machine event named "customerPending"; the name is its only content.
 */
namespace MOT.Bl.TaskFSM
{
    public class CustomerPendingEvent : TaskFsmEvent
    {
        public const string NAME = "customerPending";

        public CustomerPendingEvent() : base(NAME)
        {
        }
    }
}
