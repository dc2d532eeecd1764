/*
 * Leading or trailing placement; leading is the zero default.
 */
namespace EvviRel.AppBase.UIXView.Elements.Composed
{
	public enum PositionEnum
	{
		leading,
		trailing,
	}
}
