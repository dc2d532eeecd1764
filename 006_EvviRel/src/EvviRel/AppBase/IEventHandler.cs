/*
 * Executes events with handlers; suspending the current event returns its handler context.
 */
namespace EvviRel.AppBase;
public interface IEventHandler
{
	void ExecuteEvent(MEventHandler eh, MEvent ev);

	MEventHandlerContext SuspendCurrentEvent();
}
