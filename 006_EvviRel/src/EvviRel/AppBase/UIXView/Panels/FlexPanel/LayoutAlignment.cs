/*
 * Flex alignment choices; None is zero and SpaceBetween is last.
 */
namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
	public enum LayoutAlignment
	{
		None,
		Start,
		Center,
		End,
		SpaceBetween
	}
}
