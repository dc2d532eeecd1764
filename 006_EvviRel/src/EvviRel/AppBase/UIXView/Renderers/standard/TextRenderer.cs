/*
 * Renders text elements as span tags with class lo-text: the CSS combines base classes, a
 * typography class and optional nowrap and ellipsis styles, the content is the element's NLS text,
 * and a bound Text property becomes a text binding.
 */
using System.Text;

using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    //<span data-bind="text: value"></span>
    public class TextRenderer : ElementRenderer
    {
        public TextRenderer() {
            Tag = "span";
            LoElementClass = "lo-text";
        }

        /// <summary>
        /// Base CSS is added first, then typography; the optional nowrap and ellipsis rules are
        /// styles of the element.
        /// </summary>
        protected override void AddCSS(IGraphicElement element)
        {
            IText textItem = null;
            base.AddCSS(element);
            // Rendering returns null when the element isn't an ITypographyStyle and an empty
            // string for style None, and either value is added as is.
            element.CSS.Add(TypographyUtility.Rendering(element as ITypographyStyle));

            if (element is IText)
            {
                textItem = element as IText;
            }

            if (textItem is not null && element is BaseElement styled)
            {
                if (textItem.NoWrap)
                    styled.AddStyle(new HtmlStyle(HtmlStyle.HtmlStyleType.whiteSpace, "nowrap"));

                if (textItem.Ellipses)
                    styled.AddStyle(new HtmlStyle(HtmlStyle.HtmlStyleType.textOverflow, "ellipsis"));
            }
            
        }

        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
        {
            // Assumes a TextField, since any other element makes textElem null and the next line
            // throws; a null NlsText writes no content.
            var textElem = element as TextField;

            if (textElem.NlsText != null)
            {
                sb.AppendLine(textElem.NlsText.ToNLSFormat());
            }
        }

        protected override void CollectPropertyBinds(BaseElement element)
        {
            base.CollectPropertyBinds(element);
            // Adds a text binding only when TextProperty has a bind, after the base binds are
            // collected.
            global::AppBase.UIXView.DependecyProperty.LOUIXPropertyBind bind = element.GetPropertyBind(AppBase.UIXView.Elements.Base.TextField.TextProperty);
            if (bind != null)
            {
                element.KOBind.AddText(bind.GetPropertyValue());
            }
        }
    }
}
