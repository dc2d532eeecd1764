/*
 * Writes a self-closing img tag with a Knockout-bound src plus the shared attributes and binding;
 * no condition blocks or property binds are handled here.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace EvviRel.AppBase.UIXView.Renderers.standard;

public class ImageRenderer : Renderer
{
    public override void Render(HtmlPageRenderer pageRenderer, IElement element, StringBuilder sb)
    {
        var ele = element as EvviRel.AppBase.UIXView.Elements.Base.Image;

        sb.AppendLine($"<img data-bind=\"attr: {{src: '{ele.Src}'}}\"" +
            $" {ComputeElementAttributes(ele)} {AddBinding(ele)}/>");
    }
}
