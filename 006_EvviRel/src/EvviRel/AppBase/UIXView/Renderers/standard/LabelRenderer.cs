/*
 * Renders a Label as a div that keeps the inherited classes and adds lo-label, then places the
 * icon before or after the text field according to IconPosition; any other position renders the
 * text with no icon.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using System;
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class LabelRenderer : TextRenderer
    {
        public LabelRenderer()
        {
            Tag = "div";
            // Appends to whatever class the TextRenderer constructor set rather than replacing it;
            // the leading space keeps the two class names apart.
            LoElementClass = String.Concat(LoElementClass, " lo-label");
        }

        protected override void RenderCustomElement( HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
        {
            var label = element as Label;
            if( label.IconPosition == PositionEnum.leading)
                pageRenderer.Render( label?.Icon, sb);
            
            pageRenderer.Render( label?.TextField, sb);

            if( label.IconPosition == PositionEnum.trailing)
                pageRenderer.Render( label?.Icon, sb);

        }

    }
}
