/*
 * Renders a Select as a custom dropdown built from four parts, written in this order: a wrapped
 * native select carrying the element's bindings, a Knockout foreach list of option buttons, and a
 * relatively positioned wrapper panel. Clicking a button calls GLOBAL.selectOption, which receives
 * the parent's value observable and the option's value. Clicking the wrapper calls
 * GLOBAL.showSelectOptions. The option list and each button's text come from the element's
 * KOOptions binding, and the target value comes from its KOValue binding.
 */
using AppBase.UIXView.KOBinding.JS;
using AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using System.Linq;
using System.Text;

namespace AppBase.UIXView.Renderers.uix
{
	public class UIXSelectRenderer : SelectRenderer
    {
        public UIXSelectRenderer()
        {
            this.Tag = "select";
            // The default binding is skipped because RenderCustomElement places the bindings on
            // the inner select through AddCustomElementBinding.
            this.SkipDefaultAddBinding = true;
            this.LoElementClass = "lo-select";
        }

        protected override void CollectPropertyBinds(BaseElement element)
        {
            base.CollectPropertyBinds(element);
            // Stops a click on the element from reaching other handlers on the page.
            element.Attributes.Add(new HtmlAttribute(HtmlAttribute.HtmlAttributeType.onclick, "event.stopImmediatePropagation()"));
        }

        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
        {
            Select uSelect = element as Select;

            sb.AppendLine("<div class='lo-select-field'>");
            sb.AppendLine($"<select {AddCustomElementBinding(uSelect)}></select>");
            sb.AppendLine("</div>");

            // Found by type: their keys are hidden strings, which the plain key names don't match.
            KOOptions options = uSelect.KOBind.Items.Values.OfType<KOOptions>().FirstOrDefault();
            // Both an options binding and a value binding are required, because options and value
            // are dereferenced below without a null check.
            KOValue value = uSelect.KOBind.Items.Values.OfType<KOValue>().FirstOrDefault();
            // An empty OptionsValue falls back to $data.text. For example, OptionsValue "id" gives
            // "$data.id", which is then unwrapped for the click call.
            string selectedOption = (options.OptionsValue.IsNullOrEmpty() ? "$data.text" : "$data." + options.OptionsValue);
            string optionText = (options.OptionsText.IsNullOrEmpty() ? "$data.text" : "$data." + options.OptionsText);

            VerticalPanel optionsList = new VerticalPanel()
            {
                CSS = { "lo-select-menu" },
                KOBind = KOBuilder.Foreach(options.Value.ToString(), KOBindmodeType.none),
                Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.position, "absolute") },
                Gap = Gap.Smallest
            };
            optionsList.Children.Add(new Button()
            {
                Style = ButtonStyle.Ghost,
                KOBind = KOBuilder.Click($"GLOBAL.selectOption($parent.{value.Value}, {KOHelpers.KoUnwrap(selectedOption)}, this, event)"),
                Padding = new ElementPadding(ElementLength.SpacingUnit.none, ElementLength.SpacingUnit.large),
                Label = new Label() { LabelKOBind = KOBuilder.Text(optionText, KOBindmodeType.none) },
            });

            pageRenderer.Render(optionsList, sb);

            Panel panel = new Panel()
            {
                CSS = { "lo-select-wrapper" },
                Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.position, "relative") },
                Attributes = { new HtmlAttribute(HtmlAttribute.HtmlAttributeType.onclick, ("GLOBAL.showSelectOptions(this, event)"))}
            };

            pageRenderer.Render(panel, sb);
        }
	}
}
