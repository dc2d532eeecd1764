/*
 * Base for renderers that turn a UI element into HTML attribute text. A concrete renderer
 * implements Render and builds the opening tag from ComputeElementAttributes, which joins the id,
 * class, style and extra-attribute fragments. The class fragment is built by changing the
 * element's CSS collection: the renderer's LoElementClass, a hover class, a disable class and the
 * state's class are added before the collection is turned into a string. Knockout bindings are
 * written separately, through AddBinding or AddCustomElementBinding.
 */
using System;
using System.Linq;
using System.Text;

using EvviRel.AppBase.Log;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace EvviRel.AppBase.UIXView.Renderers
{
    public abstract class Renderer : IRenderer
    {
        /// <summary>
        /// assemble a HtmlElement object instance represented as HTML into a StringBuilder sb.
        /// </summary>
        /// <remarks>All the fields for a HtmlElementRenderer must be in the HtmlElement. 
        /// The method Render takes a HtmlElement as a parameter and transforms it into HTML with given CSS classes and styles.
        /// Usually, you should call methodsø AddStyle and AddClasses here. </remarks>
        /// <param name="element">HtmlElement to be rendred</param>
        /// <param name="sb">Destined StringBuilder to where write in the HTML-Code</param>
        public abstract void Render(HtmlPageRenderer pageRenderer, IElement element, StringBuilder sb);

        /// <summary>
        /// Extra class that AdditionalElementCSSConditions adds to the element's CSS; empty by
        /// default, so nothing renderer-specific is added unless a subclass or caller sets it.
        /// </summary>
        private string _LoElementClass = "";
        public virtual string LoElementClass { get => _LoElementClass; set => _LoElementClass = value; }

        protected virtual string AddBinding(IBindableElement e)
        {
            if (e?.KOBind == null) return "";
            // KODataBind renders the whole data-bind="..." attribute itself.
            return " " + e.KOBind;
        }

        /// <summary>
        /// Writes the values of all KO binding items, joined with ", ", into a customData-bind
        /// attribute instead of data-bind; for example, two items whose values print as x and y
        /// give ' customData-bind="x, y"'. With no element or no binding it returns an empty
        /// string.
        /// </summary>
        protected virtual string AddCustomElementBinding(IBindableElement e)
        {
            if (e?.KOBind == null) return "";
            return $@" customData-bind=""{string.Join(", ", e.KOBind.Items.Values)}""";
        }

        /// <summary>
        /// Adds the hover and disable classes from the element's flags. When a KO disable item is
        /// bound, it also registers a conditional CSS binding that ties the disable class to that
        /// item's value. Last, it appends the CSS of the element's state.
        /// </summary>
        protected virtual void AddCSS(IGraphicElement element)
        {
            AddHover(element);
            AddDisable(element);
            BaseElement _element = element as BaseElement;

            KODisable disabled = _element.KOBind?.GetKOItem(KODisable.KODisableKey) as KODisable;
            if (disabled != null) _element.KOBind.AddCSS(KODisable.DisableClass, disabled.Value.ToString());
            element.CSS.Add(element.State?.ToCSS());
        }
        protected virtual void AddAttributes(BaseElement element) { }

        void AddDisable(IGraphicElement element)
        {
            if (element.Disabled) element.CSS.Add(KODisable.DisableClass);
        }

        protected virtual void AddHover(IGraphicElement element)
        {
            if (element.Hoverable) element.CSS.Add("clickable");
        }

        /// <summary>
        /// Used by ComputeCSS. The order matters: every class must be added to element.CSS before
        /// CSSToString is read, and the given css is then appended after them with a space between.
        /// </summary>
        protected string AdditionalElementCSSConditions(IGraphicElement element, string css)
        {
            ComputeGraphicElem(element);

            element.CSS.Add(LoElementClass);
            AddCSS(element);
            css = string.Join(" ", element.CSSToString, css);
            return css;
        }
        /// <summary>
        /// Joining two empty strings with a space gives " ", which is mapped to an empty result so
        /// that no empty style attribute is written. For example, StylesToString "color:red;" and
        /// "width:5px; " give "color:red; width:5px; ".
        /// </summary>
        protected string AdditionalElementStyleConditions(IGraphicElement element, string style)
        {
            style = string.Join(" ", element.StylesToString, style);
            if (style == " ") { return string.Empty; }
            else { return style; }
        }

        protected void ComputeGraphicElem(IGraphicElement element)
        {
        }


        /// <summary>
        /// Reads the element's Attributes, runs the AddAttributes hook, then joins the attributes
        /// with spaces. The cast means the element has to be a BaseElement.
        /// </summary>
        protected string ComputeAttributes(IGraphicElement element)
        {
            var _element = element as BaseElement;
            var attributes = _element.Attributes;
            AddAttributes(_element);
            return String.Join(" ", attributes);
        }

        protected string ComputeId(IGraphicElement element)
        {
            var id = element.Id;
            if (string.IsNullOrEmpty(id)) id = "";
            if (string.IsNullOrEmpty(id)) return "";
            return " id=\"" + id + "\"";
        }

        protected string ComputeCSS(IGraphicElement element)
        {
            string css = "";
            css = AdditionalElementCSSConditions(element, css);
            if (string.IsNullOrEmpty(css)) return "";
            return " class=\"" + css + "\"";
        }

        /// <summary>
        /// Builds inline CSS from the visibility, size and layout properties in a fixed order, with
        /// a space after each. Padding and Flex are appended as they are, with no property name, so
        /// they must already be full declarations. For example, Visible false and Width "10px" give
        /// "display:none; width:10px; ", which is then combined with the element's own styles.
        /// </summary>
        protected string ComputeStyle(IGraphicElement element)
        {
            StringBuilder stSB = new StringBuilder();
            if (!element.Visible) { stSB.Append("display:none;"); stSB.Append(' '); }

            if (element.Width != null) { stSB.Append($"width:{element.Width};"); stSB.Append(' '); }
            if (element.MaxWidth != null) { stSB.Append($"max-width:{element.MaxWidth};"); stSB.Append(' '); }
            if (element.MinWidth != null) { stSB.Append($"min-width:{element.MinWidth};"); stSB.Append(' '); }

            if (element.Height != null) { stSB.Append($"height:{element.Height};"); stSB.Append(' '); }
            if (element.MaxHeight != null) { stSB.Append($"max-height:{element.MaxHeight};"); stSB.Append(' '); }
            if (element.MinHeight != null) { stSB.Append($"min-height:{element.MinHeight};"); stSB.Append(' '); }

            if (element.Padding != null) { stSB.Append($"{element.Padding}"); stSB.Append(' '); }

            if (element.Flex != null) { stSB.Append($"{element.Flex}"); stSB.Append(' '); }



            string style = stSB.ToString();
            style = AdditionalElementStyleConditions(element, style);
            if (string.IsNullOrEmpty(style)) return "";
            return " style=\"" + style + "\"";
        }

        /// <summary>
        /// Each fragment that is not empty already starts with a space. Joining them with another
        /// space therefore adds only extra whitespace between attributes, and an empty fragment
        /// leaves just a separator.
        /// </summary>
        protected string ComputeElementAttributes(IGraphicElement element)
        {
            return String.Join(" ", new string[] { ComputeId(element), ComputeCSS(element), ComputeStyle(element), ComputeAttributes(element) });
        }
    }
}
