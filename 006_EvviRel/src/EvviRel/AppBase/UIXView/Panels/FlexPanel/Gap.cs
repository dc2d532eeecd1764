/*
 * Gap size steps, with None first and therefore the zero default.
 */
namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
	public enum Gap
	{
		None,
		Smallest,
		Small,
		Normal,
		Large
	}
}
