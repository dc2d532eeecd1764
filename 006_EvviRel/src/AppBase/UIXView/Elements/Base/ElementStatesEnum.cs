/*
 * Lists visual states for an element: none, critical, warning or success.
 */
namespace AppBase.UIXView.Elements.Base;

public enum ElementStatesEnum
{
	none,
	critical,
	warning,
	success
}
