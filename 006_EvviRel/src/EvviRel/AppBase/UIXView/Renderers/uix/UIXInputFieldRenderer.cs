/*
 * Renders an input field in a fixed order: the leading icon and badge, then the inner input tagged
 * with the InputField class, then an optional callback set by another renderer, then the trailing
 * icon and badge. Before any of that, an icon with a click binding makes Enter in the input fire a
 * delayed script call. CollectPropertyBinds wires the element's Text property into the inner
 * input's binding, which updates on each input event.
 */
using System.Runtime.CompilerServices;
using System;
using System.Linq;
using System.Text;
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix
{
	public class UIXInputFieldRenderer : ElementRenderer
	{
		/// <summary>
		/// A one-shot hook that runs between the input and the trailing parts. It is cleared after
		/// every render, so it affects only the next element this shared instance draws.
		/// </summary>
		public Action<HtmlPageRenderer, StringBuilder> SomethingCustom { get; set; }

        public UIXInputFieldRenderer()
		{
			LoElementClass = "co514288c";
		}


        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			InputField inputField = (element as InputField);
			_addIconEnterHandler(inputField);
			_addIcon(inputField, PositionEnum.leading, pageRenderer, sb);
			_addBadge(inputField, PositionEnum.leading, pageRenderer, sb);
			if (inputField.Input != null)
			{
				inputField.Input.CSS.Add("InputField");
				pageRenderer.Render(inputField.Input, sb);
			}
            // The hook is copied to a local before the null check, and the field is reset
            // afterwards whether or not it was set.
            Action<HtmlPageRenderer, StringBuilder> somethingCustom = SomethingCustom;
			if (somethingCustom != null)
			{
				somethingCustom(pageRenderer, sb);
			}
			SomethingCustom = null;
			_addIcon(inputField, PositionEnum.trailing, pageRenderer, sb);
			_addBadge(inputField, PositionEnum.trailing, pageRenderer, sb);
		}


        private void _addIconEnterHandler(InputField inputField)
		{
			if (inputField.Icon != null)
			{
				bool hasClickBind = (from x in inputField.Icon.KOBind.Items.Values
					where x is IClickableBind
					select x).Any();
				if (hasClickBind)
				{
					// Key code 13 is Enter. The handler schedules keepIcon for a trailing icon, or
					// dropIcon otherwise, after 100 ms, and returns false to cancel the key's
					// default action.
					inputField.Input.Attributes.Add(new HtmlAttribute(HtmlAttribute.HtmlAttributeType.onkeypress, "if (event.keyCode == 13) { " + ((inputField.IconPosition == PositionEnum.trailing) ? "window.setTimeout(keepIcon, 100);" : "window.setTimeout(dropIcon, 100);")
						+ " return false; }"));
				}
			}
		}


        private static void _addIcon(InputField inputField, PositionEnum position, HtmlPageRenderer pageRenderer, StringBuilder sb)
		{
			if (inputField.Icon != null && inputField.IconPosition == position)
			{
				pageRenderer.Render(inputField.Icon, sb);
			}
		}



        protected static void _addBadge(InputField li, PositionEnum shortTextPosition, HtmlPageRenderer pageRenderer, StringBuilder sb)
		{
			if (li.Badge != null && li.BadgePosition == shortTextPosition)
			{
				pageRenderer.Render(li.Badge, sb);
			}
		}


        protected override void CollectPropertyBinds(BaseElement element)
		{
			base.CollectPropertyBinds(element);
			LOUIXPropertyBind text = element.GetPropertyBind(InputField.TextProperty);
			if (text != null)
			{
				InputField inputField = element as InputField;
				inputField.Input.KOBind.AddInput(text.GetPropertyValue(), text.BindMode.ToKOBindMode(), KOValueUpdateType.input);
			}
		}
	}
}
