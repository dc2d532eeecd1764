/*
 * Exposes a settable TypographyUtility.TypographyStyle for text elements.
 */
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Elements.Styles
{
	public interface ITypographyStyle
	{
		TypographyUtility.TypographyStyle Style { set; get; }
	}
}
