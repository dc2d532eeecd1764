/*
 * Holds one row of a form table: its column fields, its display state and its link to the owning
 * UITable, which supplies the edit, delete and collapse rights. SetRowHandler binds the row and
 * each of its column fields to a row handler. Validate and SubmitInsert pass the call on to every
 * column field, and Dirty reports whether the row needs saving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Managers.Form;
using Newtonsoft.Json;

namespace MOT.ViewModel.Forms.Components {
	public class UITableRow : BindableBase {
		private long _seq = -1;
		private string _Summary;
		private bool _Hidden;
		private string _Background = "#ffffff";
		private bool _collapsedRow;

		[JsonIgnore]
		[Transient]
		public FormTableRowHandler RowFormHandler { get; private set; }

		[Transient]
		public FormTableRow HandledRow { get; private set; }

		[JsonIgnore]
		[Transient]
		public UITable UITable { get; set; }
		
		[JsonIgnore]
		[Transient]
		public bool CanEdit => UITable.MTableForm.CanEditRow;

		public bool CanEditInplace => UITable.MTableForm.MotInlineEdit;

		public string Summary {
			get => _Summary;
			set => SetProperty(ref _Summary, value);
		}


		public List<string> SummaryRows { get; } = new List<string>();

		/// <summary>
		/// A new row can be deleted even when the table forbids deleting rows.
		/// </summary>
		public bool CanDeleteRow => UITable.MTableForm.CanDeleteRow || IsNew;

		public long Seq {
			// The handled row's sequence is used unless there is no handled row or its sequence is
			// -1; in that case the number drawn from the table at construction is used.
			get => (HandledRow == null || HandledRow.Sequence == -1) ? _seq : HandledRow.Sequence;
			set => _seq = value;
		}

		public bool Hidden {
			get => _Hidden;
			set => SetProperty(ref _Hidden, value);
		}

		public string Background {
			get => _Background;
			set => SetProperty(ref _Background, value);
		}

		public UITableRow(UITable uiTbl) {
			UITable = uiTbl;
			_seq = uiTbl.GetNextSeq();
		}
		
		public void SetRowHandler(FormTableRowHandler rh, FormTableRow hRow) {
			RowFormHandler = rh;
			HandledRow = hRow;
			// Each column field gets the same handler; a null ColumnValues counts as empty, so the
			// columns must be set before this call for them to be bound.
			foreach (UIFieldBase cv in ColumnValues.OrEmptyIfNull()) {
				cv.SetHandler(rh);
			}
		}

		public UIFieldBase this[string colName] {
			// Returns the first column field with that name, or null if there is none.
			get { return ColumnValues.OrEmptyIfNull().FirstOrDefault(x => x.Name == colName); }
		}

		public bool IsNew { get; set; }

		/// <summary>Position of the row in its table; -1 while it is not in it.</summary>
		public int Index => UITable.Rows.IndexOf(this);

		public bool JustAdded { get; set; }

		public bool IsReadOnly => !UITable.CanAddRow;

		public bool IsTableReadOnly => UITable.ReadOnly;

		public List<UIFieldBase> ColumnValues { get; set; }

		[Transient]
		[JsonIgnore]
		public UITableRowFieldProperyChangedHandler RowChangeHnd { get; set; }
		
		/// <summary>
		/// ColumnValues must be set before this runs, because it is iterated here without a null
		/// check.
		/// </summary>
		internal void Validate() {
			foreach (var fld in ColumnValues) {
				fld.ValidateInUI();
			}
		}

		public void SubmitInsert() {
			foreach (var field in ColumnValues) {
				field.Submit();
			}
		}

		#region html produce

		/// <summary>
		/// Label and value are HTML-encoded before they are placed in the markup.
		/// </summary>
		protected virtual string ReadonlyFieldHtml(UIFieldBase fld) {
			return $@"<div class='entryContainer'>
		            <span class='entryLabel' style='white-space: pre-wrap;'>{WebUtility.HtmlEncode(fld.Label)}</span>
	           </div>
	           <div class='fullWidth' style='display: inline-block;word-wrap: wrap;  word-break: break-word;'>
		            <span class='entryValue' style='resize: vertical;white-space: pre-wrap;'>{WebUtility.HtmlEncode(fld.ValueStr)}</span >
               </div>";
		}

		#endregion
		
		public bool Dirty {
			get {
				// A new row always counts as dirty; any other row is dirty only when at least one
				// of its column fields is.
				if (IsNew) {
					return true;
				}

				return ColumnValues.OrEmptyIfNull().FirstOrDefault(x => x.Dirty) != null;
			}
		}

		public bool CollapsedRow {
			get => _collapsedRow;
			set => SetProperty(ref _collapsedRow, value);
		}

		public bool CollapsibleRows => UITable.MTableForm.CollapsibleRows;


	}
}
