using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a Row of a/an Head/Body
	/// </summary>
	public class TableRow : Panel {
		public TableRow() {
		}

		/// <summary>
		/// The binding is applied to the row element.
		/// </summary>
		public TableRow(KODataBind bind) {
			KOBind = bind;
		}
	}
}
