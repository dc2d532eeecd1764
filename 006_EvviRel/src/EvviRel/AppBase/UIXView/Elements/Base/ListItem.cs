/*
 * A Panel that holds one or more child elements and carries a horizontal alignment taken from
 * FlexPanel's layout options.
 */
using System.Collections.Generic;
using FlexPanel = EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Panels;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a List
	/// </summary>
	public class ListItem : Panel {
		/// <summary>
		/// Children start aligned to the start edge unless XAlignment is set.
		/// </summary>
		private FlexPanel.LayoutAlignment xAlignment = FlexPanel.LayoutAlignment.Start;
		public FlexPanel.LayoutAlignment XAlignment { get => xAlignment; set => xAlignment = value; }

		public ListItem() {
		}

		public ListItem(IElement child) {
			Children.Add(child);
		}

		public ListItem(params IElement[] children) {
			Children.AddRange(children);
		}
	}
}
