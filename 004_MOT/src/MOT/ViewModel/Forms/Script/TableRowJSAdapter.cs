/*
 * Script adapter for a table that also carries a current row. SetRowIndex selects the row used by
 * find(string), getSeq, and the row-relative forms of setRowVisible and setRowColor, while other
 * methods address rows by sequence number. Column lookups turn a column name into its index in
 * Columns and wrap the cell at that index of the row's ColumnValues in a new FieldJsAdapter.
 * Visibility changes are queued on the UI thread, and row colors are stored as HTML color text.
 */
using EvviRel.AppBase;
using MOT.ViewModel.Forms.Components;
using System.Drawing;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Forms.Script
{
    public class TableRowJSAdapter : FieldJsAdapter
    {
        public int Index { get; private set; }

        public UITableRow Row { get; private set; }

        /// <summary>
        /// Sets the current row; until this is called, Row is null, getSeq returns null, and
        /// row-relative calls have no row to act on.
        /// </summary>
        public void SetRowIndex(UITableRow r, int idx)
        {
            this.Row = r;
            this.Index = idx;
        }

        /// <summary>
        /// Replaces the field wrapped by the base FieldJsAdapter.
        /// </summary>
        public void SetField(UIFieldBase field)
        {
            this._field = field;
        }

        public UITable UITable { get; private set; }

        public TableRowJSAdapter(UITable table) : base(table)
        {
            this.UITable = table;
        }

        public void addNewRow()
        {
            UITable.OnAddRow();
        }

        public void deleteRow(int index)
        {
            UITable.DeleteRow(index);
        }

        public override object getSeq()
        {
            return Row?.Seq;
        }

        public int[] getRowSequences()
        {
            if (UITable.Rows.Any() == false)
            {
                return new int[0];
            }
            // Each row's Seq is converted with Convert.ToInt32, so the array follows row order; an
            // empty table gives an empty array.
            return UITable.Rows.Select(r => System.Convert.ToInt32(r.Seq)).ToArray();
        }

        /// <summary>
        /// Returns null for an unknown column name; findColumSeq does the same lookup but also logs
        /// a warning and returns null when no row has the sequence.
        /// </summary>
        public FieldJsAdapter find(int seq, string name)
        {
            var column = UITable.Columns.FirstOrDefault(c => c.Name == name);
            // IndexOf(null) gives -1 when no column has the name, and the check below catches that
            // case.
            var colIdx = UITable.Columns.IndexOf(column);
            if (colIdx < 0)
            {
                return null;
            }
            return new FieldJsAdapter(UITable.Rows.FirstOrDefault(r => r.Seq == seq).ColumnValues[colIdx]);
        }

        public override FieldJsAdapter find(string name)
        {
            var column = UITable.Columns.FirstOrDefault(c => c.Name == name);
            var colIdx = UITable.Columns.IndexOf(column);
            // A name that is not a column falls back to the form-wide field of that name, so
            // scripts can reach fields outside the table; otherwise the cell comes from the
            // current row.
            if (colIdx < 0)
            {
                return new FieldJsAdapter(UITable.Form.FieldByName(name));
            }
            return new FieldJsAdapter(Row.ColumnValues[colIdx]);
        }

        public void setRowVisible(bool visible, long rowSequence)
        {
            UITableRow row = UITable.Rows.FirstOrDefault(r => r.Seq == rowSequence);
            if (row != null) {
                // The Hidden flag is set later on the UI thread, and an unknown sequence changes
                // nothing.
                EvviRel.AppBase.MApplication.Instance.PostponeExecuteInUI(() => { row.Hidden = !visible; });
            }
        }

        public void setRowVisible(bool visible)
        {
            // Uses the current row's sequence, so Row must have been set through SetRowIndex.
            long seq = Row.Seq;
            setRowVisible(visible, seq);
        }

        public FieldJsAdapter findColumSeq(int seq, string name)
        {
            var column = UITable.Columns.FirstOrDefault(c => c.Name == name);
            var colIdx = UITable.Columns.IndexOf(column);
            if (colIdx < 0)
            {
                Log.Logger.warn($"{this}.findColumSeq: colIdx < 0: {colIdx}");
                return null;
            }
            UITableRow row = UITable.Rows.FirstOrDefault(r => r.Seq == seq);
            if(row == null)
            {
                Log.Logger.warn($"{this}.findColumSeq: row not found: RowSequence: {seq}");
                return null;
            }
            return new FieldJsAdapter(row.ColumnValues[colIdx]);
        }
	
        public void setRowColor(object o)
        {
            setRowColor(o, default(int?));
        }
        /// <summary>
        /// Takes the target row from rowSequence or, when that is null, from the current row, and
        /// returns without any change when neither gives a sequence or no row matches.
        /// </summary>
        public void setRowColor(object o, int? rowSequence)
        {
            Color? color = FormUtils.ToColor(o);
            
            if (!rowSequence.HasValue)
            {
                object seq = this.getSeq();
                rowSequence = seq == null ? default(int?) : System.Convert.ToInt32(seq);
            }

            if (rowSequence == null)
            {
                return;
            }

            UITableRow row= UITable.Rows.FirstOrDefault(r => r.Seq == rowSequence);
            if (row != null)
            {
                if (color != null)
                {
                    // Only the hue of the requested color is kept and the other HSL components are
                    // fixed values, so rows given colors of equal hue get the same shade.
                    color = FormUtils.ColorFromHSL(color.Value.GetHue(), 0.2, 1, 255);
                }
                
                // When ToColor yields null, the background is reset to "white".
                row.Background = color == null ? "white" : FormUtils.ToHtml(color.Value);
            }
            
        }
    }
}
