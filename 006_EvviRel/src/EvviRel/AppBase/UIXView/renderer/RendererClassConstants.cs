/*
 * CSS class names for flex panels: a base class plus vertical and fit modifiers.
 */
namespace EvviRel.AppBase.UIXView.renderer;

public class RendererClassConstants
{
	public const string P_FLEX             = "panel-flex";
	public const string P_FLEX_VERTICAL    = "panel-flex--vertical";
	public const string P_FLEX_FIT         = "panel-flex--fit";
}
