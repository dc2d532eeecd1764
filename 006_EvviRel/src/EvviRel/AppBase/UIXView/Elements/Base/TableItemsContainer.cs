using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a Container of multiple TableRows
	/// </summary>
	public abstract class TableItemsContainer : Panel {

		/// <summary>
		/// Abstract, so it is built as a TableHead or a TableBody.
		/// </summary>
		public TableItemsContainer() {
		}

		/// <summary>
		/// The binding usually drives the rows, for example through a foreach.
		/// </summary>
		public TableItemsContainer(KODataBind bind) {
			KOBind = bind;
		}
	}

	/// <summary>
	/// Represents the Head of a Table
	/// </summary>
	public class TableHead : TableItemsContainer {
		public TableHead() {
		}

		public TableHead(KODataBind bind) : base(bind) {
		}
	}

	/// <summary>
	/// Represents the Body of a Table
	/// </summary>
	public class TableBody : TableItemsContainer {
		public TableBody() {
		}

		public TableBody(KODataBind bind) : base(bind) {
		}
	}
}
