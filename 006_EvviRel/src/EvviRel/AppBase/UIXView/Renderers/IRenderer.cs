using System.Text;

using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers
{
	/// <summary>
	/// Renders one kind of UIX element into HTML; registered per element type in the HtmlPageRenderer.
	/// </summary>
	public interface IRenderer
	{
		void Render(HtmlPageRenderer pageRenderer, IElement element, StringBuilder sb);
	}
}
