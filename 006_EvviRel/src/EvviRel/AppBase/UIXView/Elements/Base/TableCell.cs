using EvviRel.AppBase.UIXView.Panels;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a Cell of a Row
	/// </summary>
	public abstract class TableCell : Panel {

		/// <summary>
		/// Abstract, so a cell is built as a TableHeadCell or a TableBodyCell, which renderers can
		/// tell apart.
		/// </summary>
		public TableCell() {
		}

		public TableCell(IElement child) {
			Children.Add(child);
		}

		/// <summary>
		/// Adds the children in the order given.
		/// </summary>
		public TableCell(params IElement[] children) {
			Children.AddRange(children);
		}
	}

	/// <summary>
	/// Represents a head Cell of a Row
	/// </summary>
	public class TableHeadCell : TableCell {

		public TableHeadCell() {
		}
		public TableHeadCell(IElement child) : base(child) {
		}

		public TableHeadCell(params IElement[] children) : base(children) {
		}
	}

	/// <summary>
	/// Represents a body Cell of a Row
	/// </summary>
	public class TableBodyCell : TableCell {
		public TableBodyCell() {
		}

		public TableBodyCell(IElement child) : base(child) {
		}

		public TableBodyCell(params IElement[] children) : base(children) {
		}
	}
}
