/*
 * Navigation modes; Back is the default type SetScreen uses.
 */
namespace EvviRel.AppBase.Gui
{
	public enum NavigationType
	{
		Set,
		Back,
		Substitute,
		Sub
	}
}
