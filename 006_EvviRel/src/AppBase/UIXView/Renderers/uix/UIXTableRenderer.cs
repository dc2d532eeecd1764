/*
 * Renders a Table as a table element with the lo-table class. The head is rendered before the
 * body, both through the page renderer. Unless the table shows its rows as cards, the table also
 * gets the lo-table-row class.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using System.Runtime.CompilerServices;
using System.Text;

namespace AppBase.UIXView.Renderers.uix
{
    public class UIXTableRenderer : ElementRenderer
    {
        /// <summary>
        /// Public so that other code can refer to the same class name.
        /// </summary>
        public const string TableClass = "lo-table";
        public UIXTableRenderer()
        {
            this.LoElementClass = TableClass;
            this.Tag = "table";
        }

        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
        {
            Table htmlTable = element as Table;
            // The head goes first so that the header markup comes before the body rows in the
            // output.
            pageRenderer.Render(htmlTable.Head, sb);
            pageRenderer.Render(htmlTable.Body, sb);
        }

        protected override void AddCSS(IGraphicElement element)
        {
            Table htmlTable = element as Table;
            base.AddCSS(htmlTable);

            // The null check covers elements that are not a Table. For those, only the base
            // classes are added.
            if (htmlTable != null && !htmlTable.ShowRowsAsCards)
            {
                htmlTable.CSS.Add("lo-table-row");
            }
        }
	}
}
