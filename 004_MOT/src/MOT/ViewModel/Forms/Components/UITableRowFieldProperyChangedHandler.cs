using System.ComponentModel;
using Jint;
using MOT.ViewModel.Forms.Script;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Runs a cell's OnChange script when its value changes, with the row it belongs to as the
    /// script's current row (the form's scripts see it as Table and Field). RowIndex follows the
    /// row when rows above it are deleted.
    /// </summary>
    public class UITableRowFieldProperyChangedHandler
    {
        private readonly UITable _table;

        public int RowIndex { get; set; }

        /// <summary>
        /// The script runs through the form's script context (FormJS), which holds the engine and
        /// the table's adapter that are handed in here.
        /// </summary>
        public UITableRowFieldProperyChangedHandler(Engine engine, TableRowJSAdapter tableAdapter, UITable table, int rowIndex)
        {
            _table = table;
            RowIndex = rowIndex;
        }

        public void OnRowColValPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(UIFieldBase.Value) || !(sender is UIFieldBase field))
                return;
            var script = field.GetScript("OnChange");
            if (string.IsNullOrEmpty(script))
                return;
            _table.Form?.FormCtx?.js?.ExecuteTableRowColValScript(_table, RowIndex, script, field, true);
        }
    }
}
