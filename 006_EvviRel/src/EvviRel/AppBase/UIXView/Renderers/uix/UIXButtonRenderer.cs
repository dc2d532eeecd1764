/*
 * Supplies the CSS class lists for the three button styles and renders a button's inner content,
 * the icon first and then the label, each through the page renderer. After the base binds are
 * collected, a command property bind on the element, if there is one, is registered as a KO
 * command on that element's binding.
 */
using System.Collections.Generic;
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

/// <summary>
/// Each style list pairs the shared "btn" class with one variant class, so a primary button gets
/// "btn btn-primary".
/// </summary>
public class UIXButtonRenderer : ButtonRenderer
{
    public override List<string> ButtonStylePrimaryCss { get; set; }
    public override List<string> ButtonStyleSecondaryCss { get; set; }
    public override List<string> ButtonStyleGhostCss { get; set; }
    
    public UIXButtonRenderer() 
    {
        ButtonStylePrimaryCss =
        [
            "btn",
            "btn-primary"
        ];
        ButtonStyleSecondaryCss =
        [
            "btn",
            "btn-secondary"
        ];
        ButtonStyleGhostCss =
        [
            "btn",
            "btn-outline-secondary"
        ];
    }
    
    protected override void CollectPropertyBinds(BaseElement element)
    {
        base.CollectPropertyBinds(element);
        var commandProp = element.GetPropertyBind(Button.CommandProperty);
        if (commandProp != null) {
            // Only the bound value is passed; the two further arguments are left null.
            element.KOBind.AddCommand(commandProp.GetPropertyValue(), null, null);
        }
    }

    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
        // The element must be a Button: any other type leaves b null, and reading b.Icon then
        // throws.
        var b = element as Button;
        if (b.Icon != null) 
        {
            pageRenderer.Render(b.Icon, sb);
        }
        if (b.Label != null) 
        {
            LabelRendering(pageRenderer, sb, b);
        }
    }

    /// <summary>
    /// Hook for subclasses to change how the label is written without touching the icon step.
    /// </summary>
    protected virtual void LabelRendering(HtmlPageRenderer pageRenderer, StringBuilder sb, Button b)
    {
        pageRenderer.Render(b.Label, sb);
    }
}
