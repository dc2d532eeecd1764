/*
 * Renders a label-text element whose only content is its Panel, passed to the page renderer when
 * present; a null Panel leaves the element's body empty.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
  public class UIXLabelTextRenderer : ElementRenderer
  {
    public UIXLabelTextRenderer()
    {
      Tag = "label-text";
      LoElementClass = "label-text";
    }
    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
      LabelText label = (LabelText) element;
      if (label.Panel != null)
        pageRenderer.Render(label.Panel, sb);
    }
  }
}
