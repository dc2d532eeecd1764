/*
 * Button styles; Primary comes first and is therefore the zero default.
 */
namespace EvviRel.AppBase.UIXView.Elements.Base
{
	public enum ButtonStyle
	{
		Primary,
		Secondary,
		Ghost,
	}
}
