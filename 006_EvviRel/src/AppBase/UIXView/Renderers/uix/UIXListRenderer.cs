/*
 * Renders List panels as ul elements and renders each child through the page renderer. The list's
 * CSS is built from its style, border, lazy-loading and hover flags.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Renderers.uix;

namespace AppBase.UIXView.Renderers.uix
{
	public class UIXListRenderer : UIXVerticalPanelRenderer
	{
		public const string ListClass = "lo-list";
		public UIXListRenderer()
		{
			LoElementClass = "lo-ul";
			Tag = "ul";
		}

		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			List list = (List) element;
			// The foreach casts each child to ListItem, so any other child type throws
			// InvalidCastException here.
			foreach (ListItem uixElement in list.Children)
			{
				pageRenderer.Render(uixElement, sb);
			}
		}
		protected override void AddCSS(IGraphicElement element)
		{
			List list = (List) element;
			base.AddCSS(list);
			// GetStyle maps ListStyle to one class; an unmapped style returns an empty string,
			// which is still added.
			list.CSS.Add(GetStyle(list));
			if (!list.WithBorder)
				list.CSS.Add("lo-list__no-border");
			if (list.LazyLoading)
				list.CSS.Add("lo-list__lazy");
		}

		private string GetStyle(List l)
		{
			switch (l.ListStyle)
			{
				case ListStyle.SearchResult:
					return "lo-clickable";
				case ListStyle.RoundedSearchResult:
					return "lo-rounded-clickable";
				case ListStyle.Order:
					return "lo-list__order";
				case ListStyle.Editable:
					return "lo-list__editable";
				case ListStyle.EditableInline:
					return "lo-list__editable-inline";
				case ListStyle.Navigation:
					return "lo-list__navigation";
				case ListStyle.None:
					return "lo-list__none";
				default:
					return "";
			}
		}

		/// <summary>
		/// Adds the hover class only when Hoverable is set, and does not call the base AddHover.
		/// </summary>
		protected override void AddHover(IGraphicElement element)
		{
			List l = (List) element;
			if (l.Hoverable)
			{
				l.CSS.Add("lo-panel__hoverable");
			}
		}

	}
}
