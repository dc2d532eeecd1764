/*
 * Declares four parameterless debug actions, each named for a state change.
 */
namespace EvviRel.AppBase;
public interface IDebugReport
{
	void DebugInWorkCompleteReport();

	void DebugInWorkOnHoldReport();

	void DebugCompleteToClose();

	void DebugInWorkInWork();
}
