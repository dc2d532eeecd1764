/*
 * Task state-machine event with fixed name "InWork" and no payload.
 */
namespace MOT.Bl.TaskFSM
{
	public class InWorkEvent : TaskFsmEvent
	{
		public const string NAME = "InWork";

		public InWorkEvent() : base(NAME)
		{
		}
	}
}
