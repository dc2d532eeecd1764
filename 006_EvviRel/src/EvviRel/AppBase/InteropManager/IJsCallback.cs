/*
 * Callable that takes any number of untyped arguments through params.
 */
namespace EvviRel.AppBase.InteropManager
{
	public interface IJsCallback
	{
		void Invoke(params object[] args);
	}
}
