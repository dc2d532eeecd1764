/*
 * Task state-machine event identified by the fixed name "RemoteStartTask".
 */
namespace MOT.Bl.TaskFSM
{
    public class StartRemoteWorkEvent : TaskFsmEvent
    {
        public const string NAME = "RemoteStartTask";

        public StartRemoteWorkEvent() : base(NAME)
        {
        }
    }
}
