/*
 * Lists four corner positions: top or bottom, each left or right.
 */
namespace AppBase.UIXView.Elements.Base;

public enum FABPosition
{
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}
