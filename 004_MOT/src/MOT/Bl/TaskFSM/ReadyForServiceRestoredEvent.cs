/*
 * Task state-machine event "readyForServiceRestored", defined only by this constant name.
 */
namespace MOT.Bl.TaskFSM
{
    public class ReadyForServiceRestoredEvent : TaskFsmEvent
    {
        public const string NAME = "readyForServiceRestored";

        public ReadyForServiceRestoredEvent() : base(NAME)
        {
        }
    }
}
