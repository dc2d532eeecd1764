/*
 * Renders a label together with an input field. When FloatingLabel is on and a Label is present,
 * the label text becomes the input's placeholder. The label itself, marked floating, is then drawn
 * inside the field after the input through the field renderer's callback. Otherwise the label is
 * drawn before the field.
 */
using System.Text;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix
{
	public class UIXLabelInputRenderer : ElementRenderer
	{
		public UIXLabelInputRenderer()
		{
			LoElementClass += " inputWithLabel";
		}


        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			LabelInput li = (element as LabelInput);
			if (_isCustomLabel(li))
			{
				li.InputField.Input.PlaceHolder = li.Label.TextField.NlsText;
			} else
			{
				pageRenderer.Render(li.Label, sb);
			}
            (pageRenderer.GetElementRenerer(li.InputField) as UIXInputFieldRenderer).SomethingCustom = delegate(HtmlPageRenderer renderer, StringBuilder builder)
			{
				_floatingLabel(li, renderer, builder);
			};
			// The callback set just above is consumed and cleared during this call.
			pageRenderer.Render(li.InputField, sb);
		}

		protected void _floatingLabel(LabelInput li, HtmlPageRenderer pageRenderer, StringBuilder sb)
		{
			if (_isCustomLabel(li))
			{
				li.Label.CSS.Add("floating");
				pageRenderer.Render(li.Label, sb);
			}
		}

		/// <summary>
		/// Returns false for a null element.
		/// </summary>
		private static bool _isCustomLabel(LabelInput li)
		{
			if (li != null)
			{
				if (li.FloatingLabel)
				{
					return li.Label != null;
				}
			}
			return false;
		}
	}
}
