/*
 * Base for renderers that write one HTML tag with Knockout bindings. Render first turns the
 * element's state, visibility, marking-click and text-color property binds into KOBind entries. It
 * then lets subclasses adjust the tag and writes the opening tag inside ko if comment blocks.
 * Subclasses write the inner content, any tooltip follows, and the tag and the same comment blocks
 * are closed. Subclasses change the output by setting Tag and overriding these hooks.
 */
using System.Text;
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.Renderers.standard;

public abstract class ElementRenderer: Renderer
{
    /// <summary>
    /// Name used for both the opening and closing tag; it defaults to div and subclasses overwrite
    /// it in their constructors.
    /// </summary>
    public virtual string Tag { get; set; }
    /// <summary>
    /// When true, RenderOpenTag leaves the AddBinding text out of the opening tag.
    /// </summary>
    public bool SkipDefaultAddBinding { get; protected set; } = false;
    public ElementRenderer()
    {
        Tag = "div";
    }

    public override void Render(HtmlPageRenderer pageRenderer, IElement element, StringBuilder sb)
    {
        var be = element as IBindableElement;
        var toolEl = element as ITooltipable;


        CollectPropertyBinds(be as BaseElement);

        // The tooltip class is added before RenderOpenTag runs, so it is already on the element
        // when the opening tag is built.
        if (toolEl != null && toolEl.Tooltip != null)
        {
            if (element is IGraphicElement ge)
            {
                ge.CSS.Add("LOTooltipCorrector");
            }
        }
        ManageElementTag(element);
        RenderOpenTag(be, sb);
        RenderCustomElement(pageRenderer, be, sb);
        // The tooltip is rendered inside the element, after the custom content and before the
        // closing tag.
        if (toolEl != null && toolEl.Tooltip != null)
        {
            pageRenderer.Render(toolEl.Tooltip, sb);
        }
        RenderCloseTag(be, sb);
    }

    /// <summary>
    /// Each of the four property binds, when present, becomes a KOBind entry built from its
    /// property value; absent binds add nothing. Only the state bind also registers a bind mode,
    /// and only when one is given.
    /// </summary>
    protected virtual void CollectPropertyBinds(BaseElement element)
    {
        var stateBind = element.GetPropertyBind(BaseElement.StateProperty);
        if (stateBind != null)
        {
            string className = stateBind.GetPropertyValue();
            element.KOBind.AddClass(className);
            if (stateBind.BindMode != null)
            {
                element.KOBind.AddBindmode(stateBind.PropertyPath, stateBind.BindMode.ToKOBindMode(), true);
            }
        }

        var visibleBind = element.GetPropertyBind(BaseElement.VisibleProperty);
        if (visibleBind != null)
        {
            element.KOBind.AddVisible(visibleBind.GetPropertyValue());
        }

        var markingClickBind = element.GetPropertyBind(BaseElement.MarkingClickProperty);
        if (markingClickBind != null)
        {
            element.KOBind.AddMarkingClick(markingClickBind.GetPropertyValue());
        }

        var textColorBind = element.GetPropertyBind(BaseElement.TextColorProperty);
        if (textColorBind != null)
        {
            element.KOBind.AddStyle(KOStyleProperty.color, textColorBind.GetPropertyValue());
        }
    }
    protected virtual void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement be, StringBuilder sb)
    {

    }

    protected virtual void ManageElementTag(IElement element)
    {

    }

    /// <summary>
    /// Opens one ko if block for each entry in Conditions, then one for Condition and one for the
    /// Condition property bind, in that order. A null Conditions list counts as empty. For example,
    /// two Conditions plus a Condition give three openings.
    /// </summary>
    protected virtual void RenderOpenTag(IBindableElement element, StringBuilder sb)
    {
        var el = element as BaseElement;

        foreach (var cond in element.Conditions.OrEmptyIfNull())
        {
            sb.AppendLine($"<!-- ko if: {cond} -->");
        }

        if (element.Condition != null)
        {
            sb.AppendLine($"<!-- ko if: {element.Condition} -->");
        }

        var eleCondBind = element.GetPropertyBind(BaseElement.ConditionProperty);
        if (eleCondBind != null)
        {
            sb.AppendLine($"<!-- ko if: {eleCondBind.GetPropertyValue()} -->");
        }
        sb.AppendLine($"<{Tag} {ComputeElementAttributes(element as IGraphicElement)} {(SkipDefaultAddBinding ? string.Empty : AddBinding(el))}>");
    }
    /// <summary>
    /// Writes the closing tag, then one /ko for each block RenderOpenTag opened. The closing
    /// comments are identical, so only their count has to match the openings.
    /// </summary>
    protected virtual void RenderCloseTag(IBindableElement element, StringBuilder sb)
    {
        sb.AppendLine($"</{Tag}>");
        foreach (var cond in element.Conditions.OrEmptyIfNull())
        {
            sb.AppendLine($"<!-- /ko -->");
        }

        if (element.Condition != null)
        {
            sb.AppendLine($"<!-- /ko -->");
        }

        var eleCondBind = element.GetPropertyBind(BaseElement.ConditionProperty);
        if (eleCondBind != null)
        {
            sb.AppendLine($"<!-- /ko -->");
        }
    }

}
