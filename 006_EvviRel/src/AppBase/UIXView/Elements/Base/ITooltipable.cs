/*
 * Marks an element that exposes a Tooltip that callers can read or replace.
 */
namespace AppBase.UIXView.Elements.Base;

public interface ITooltipable
{
	Tooltip Tooltip { get; set; }
}
