/*
 * Renders a floating action button. AddCSS adds the base classes plus a corner class built from
 * LoElementClass and the button's Position, and the body holds only the optional icon.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;
using AppBase.UIXView.Elements.Base;

namespace AppBase.UIXView.Renderers.uix
{
	internal class UIXFABRenderer : ElementRenderer
	{
		public UIXFABRenderer()
		{
			Tag = "fab";
			LoElementClass = "lo-fab";
		}

		protected override void AddCSS(IGraphicElement element)
		{
			base.AddCSS(element);
			FABPosition position = ((FAB) element).Position;
			// TopRight, for example, adds "lo-fab-TR"; a position outside these four cases adds no
			// corner class.
			switch (position)
			{
				case FABPosition.TopLeft:
					element.CSS.Add(LoElementClass + "-TL");
					break;
				case FABPosition.TopRight:
					element.CSS.Add(LoElementClass + "-TR");
					break;
				case FABPosition.BottomLeft:
					element.CSS.Add(LoElementClass + "-BL");
					break;
				case FABPosition.BottomRight:
					element.CSS.Add(LoElementClass + "-BR");
					break;
			}
		}
		
		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			FAB fab = (FAB) element;
			if (fab.Icon != null)
			{
				pageRenderer.Render(fab.Icon, sb);
			}
		}

	}
}
