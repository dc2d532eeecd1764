using System;
using System.Collections.Generic;
using System.Text;

using EvviRel.AppBase.Log;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers
{
    /// <summary>
    /// The HtmlPageRenderer is used to find the right HtmlElementRenderer for a HtmlElement and render it into a StringBuilder
    /// </summary>
    public abstract class HtmlPageRenderer
    {
        /// <summary>
        /// Dictionary stores IHtmlElementRenderer for HtmlPageElements by corresponding HtmlPageElementType to find corresponding IHtmlElementRenderer by HtmlPageElement type. 
        /// </summary>
        private Dictionary<Type, IRenderer> RendererMap = new Dictionary<Type, IRenderer>();
        /// <summary>
        /// Stays null until a concrete renderer assigns it.
        /// </summary>
        private HtmlPageHeadRenderer _HtmlPageHeadRenderer;

        // Constructor
        protected HtmlPageRenderer() { }

        /// <summary>
        /// Assemble all HtmlElementRenderer for the HtmlPageRenderer
        /// </summary>
        public abstract void Builder();

        /// <summary>
        /// Render a destined HTML page 
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public abstract StringBuilder RenderPage(StringBuilder sb, BasePage page);
        /// <summary>
        /// Concrete renderers fill the renderer map here through RegisterElementRenderer.
        /// </summary>
        public abstract void RegisterElements();

		/// <summary>
		/// gets or sets the HtmlPageHeadRenderer that is used in the RenderPage method to assembe the HTML page into a StringBuilder. 
		/// The HtmlPageHeadRenderer must be defined in a concrete HtmlPageRenderer, because 
		/// the logic is used in a MassMarket UI to add the \<Scripts\> and others
		/// </summary>
		protected HtmlPageHeadRenderer HtmlPageHeadRenderer { get => _HtmlPageHeadRenderer; set => _HtmlPageHeadRenderer = value; }

		/// <summary>
		/// Binds a type (class) of an UIX Html-Element ( IHtmlElement, e.g. Html.Row, Html.Column, Html.Label, Html.Tag, Html.Img etc.) 
		/// to a corresponding HtmlElementRenderer (IHtmlElementRenderer, e.g. HtmlRowRenderer)
		/// </summary>
		/// <param name="t">Type of an UIX Html-Element to be binded</param>
		/// <param name="el">IHtmlElementRenderer to be binded</param>
		public void RegisterElementRenderer(Type t, IRenderer el)
        {
            // Registering a type again replaces the earlier renderer, so the last registration
            // wins.
            if (RendererMap.ContainsKey(t)) RendererMap[t] = el;
            else RendererMap.Add(t, el);
        }

        /// <summary>
        /// Gets the HtmlElementRenderer for a HtmlPageElement by its type 
        /// </summary>
        /// <param name="htmlElement">The IHtmlElement instance, it can be of any IHtmlElement type (i.e. Html.Row, Html.Column, Html.Label, Html.Tag, Html.Img etc.)</param>
        /// <returns>Right HtmlElementRenderer for the IHtmlElement instance htmlElement</returns>
        public IRenderer GetElementRenerer(IElement htmlElement)
        {
            // A null element yields no renderer instead of an exception.
            if (htmlElement == null) return null;

            // Lookup uses the exact runtime type; a subclass of a registered element type is not
            // matched and throws.
            Type htmlElementType = htmlElement.GetType();
            return GetElementRenerer(htmlElementType);
        }

        /// <summary>
        /// Gets HtmlElementRenderer by type of IHtmlElement. IHtmlElement can be of following type:
        /// Html.Row, Html.Column, Html.Label, Html.Tag, Html.Img etc.
        /// </summary>
        /// <param name="htmlElementType">IHtmlElement instance type, can be Html.Row, Html.Column, Html.Label, Html.Tag, Html.Img etc.</param>
        /// <returns>Corresponding HtmlElement Renderer</returns>
        public IRenderer GetElementRenerer(Type htmlElementType)
        {
            IRenderer res = null;
            // An unregistered type throws here, so the null check in Render only catches renderers
            // registered as null.
            if (!RendererMap.TryGetValue(htmlElementType, out res)) throw new Exception("HtmlElement does not found: " + htmlElementType.FullName);
            return res;
        }

        /// <summary>
        /// Finds the right HtmlElementRenderer for the HtmlElement element by its HtmlElement type and uses this HtmlElementRenderer to render the element into a the StringBuilder sb.
        /// </summary>
        /// <param name="element">The IHtmlElement instance to be rendered</param>
        /// <param name="sb">The StringBuilder to be used to render the IHtmlElement into</param>
        public virtual void Render(IElement element, StringBuilder sb)
        {
            if (element == null)
            {
                return;
            }

            // Throws for an unregistered element type, so Render does not return quietly in that
            // case.
            var elementRenderer = GetElementRenerer(element);

            
            if (elementRenderer == null)
            {
                // Reached only when a null renderer was registered for the type.
                Logger.error($"Renderer not found: {element.GetType()}");
                return;
            }

            // Each element is preceded by an HTML comment with its type name. The cast means every
            // registered renderer must derive from Renderer, or an InvalidCastException follows.
            sb.AppendLine("<!-- " + element.GetType().Name + " -->");
            ((Renderer)elementRenderer).Render(this, element, sb);
        }
    }
}
