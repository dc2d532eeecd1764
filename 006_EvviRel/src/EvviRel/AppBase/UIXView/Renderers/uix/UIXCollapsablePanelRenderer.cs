/*
 * Renders a collapsible panel as a details element that holds a header div with the title,
 * followed by the children in a fit vertical panel. Two steps set whether it starts open: a static
 * open attribute when the panel is not collapsed by default, and a KO attr binding that sets open
 * to the negated Collapsed bind. The header div can also get a KO css binding that toggles the
 * collapsed class.
 */
using System.Text;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

public class UIXCollapsablePanelRenderer : UIXVerticalPanelRenderer
{
    /// <summary>
    /// Derived on each read, so a subclass that changes LoElementClass also changes this, e.g.
    /// "lo-panel-collapsible-collapsed".
    /// </summary>
    private string collapsedCss => LoElementClass + "-collapsed";

    public UIXCollapsablePanelRenderer()
    {
        LoElementClass = "lo-panel-collapsible";
        Tag = "details";
    }

    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement be, StringBuilder sb)
    {
        var p = be as CollapsablePanel;
        
        var css = LoElementClass + " ";
        if (p.DoNotCollapse) 
        {
            // Appends the bool's text, so a true value gives the class string
            // "lo-panel-collapsible True".
            css += p.DoNotCollapse.ToString();
        }
        
        KODataBind classBind = null;
        if (p.CollapsingCondition != null) 
        {
            // The collapsed class is tied to the negated condition, so it applies while
            // CollapsingCondition is false.
            classBind = KOBuilder.Css(collapsedCss, p.CollapsingCondition.Negate().Evaluate(), KOBindmodeType.none);
        }

        // Without a condition, classBind stays null and interpolates as an empty string, giving
        // data-bind=''.
        sb.AppendLine($"<div class='{css}' data-bind='{classBind}'>");   
        pageRenderer.Render(p.Title, sb);
        sb.AppendLine("</div>");  					
        // A new fit VerticalPanel wraps the panel's own children list, so the children render
        // through the vertical panel renderer.
        pageRenderer.Render(new VerticalPanel() { Fit = true, Children = p.Children}, sb);   
    }

    protected override void CollectPropertyBinds(BaseElement element)
    {
        base.CollectPropertyBinds(element);
        var collapsed = element.GetPropertyBind(CollapsablePanel.CollapsedProperty);
        if (collapsed != null) {
            // Binds the HTML open attribute to the negated unwrapped Collapsed value, so a
            // collapsed value of true closes the details element.
            element.KOBind.AddAttr(HtmlAttribute.HtmlAttributeType.open.ToString(), PValue.from(collapsed.GetPropertyValue().KoUnwrap()).Negate().Evaluate());
        }
    }

    /// <summary>
    /// Runs the base attribute step first.
    /// </summary>
    protected override void AddAttributes(BaseElement element)
    {
        base.AddAttributes(element);
        var p = element as CollapsablePanel;
        // The open attribute takes an empty value because the attribute's presence alone expands a
        // details element.
        if (!p.DefaultCollapsed){
            element.Attributes.Add(new HtmlAttribute(HtmlAttribute.HtmlAttributeType.open, ""));
        }
    }
}
