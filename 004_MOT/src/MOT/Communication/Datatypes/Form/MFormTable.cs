/*
 * Extends the form field with tabular content: column definitions, row data, and row-level
 * permissions, limits and scripts. Its change and store checks are answered from the rows rather
 * than from the field's own value pair. Column looks up a column definition by field name. The
 * class also declares its own IsEditable and Type, which hide the inherited ones.
 */
using EvviRel.AppBase.Db;
using MOT.Managers.Form;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormTable : MFormField
    {
        #region Properties
        /// <summary>
        /// Nullable, so the clone permission may be left unset apart from true and false; the other
        /// permission flags default to false.
        /// </summary>
        private bool? _CanClone;
        private bool _CanDeleteRow;
        private bool _CanEditRow;
        private bool _CanInsertRow;
        private bool _CollapsibleRows;
        private List<MFormColumn> _Columns;
        private bool _ConfirmRowDeletion;
        private string _GridTemplateColumns;
        private string _LayoutType;

        private int? _MaxRows;

        private int? _MinRows;

        private bool _MotInlineEdit;

        private string _ObjectType;

        private string _OnNewRowInitScript;

        private string _OnRowInitScript;

        private string _RowCloneScript;

        private List<MFormTableRowData> _RowsData;

        private string _TableType;
        #endregion

        #region Constructors
        /// <summary>
        /// MotInlineEdit starts true, every other flag starts false, and Columns and RowsData start
        /// null.
        /// </summary>
        public MFormTable()
        {
            MotInlineEdit = true;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Any row that reports a change makes the table changed. An empty RowsData gives false,
        /// and a null RowsData makes Any throw ArgumentNullException. The inherited comparison of
        /// SubmitValue and DataValue is not used.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public override bool IsDataChanged
        {
            get
            {
                return RowsData.Any(r => r.IsDataChanged);
            }
        }

        /// <summary>
        /// Asks each row whether it must be stored, passing this table to the row, and Any stops at
        /// the first row that says yes. A null RowsData throws as it does in IsDataChanged.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public bool IsToStore
        {
            get
            {
                return RowsData.Any(r => r.IsToStore(this));
            }
        }
        /// <summary>
        /// Declared without override, because the base property is not virtual, so it hides the
        /// inherited one. Only a reference typed MFormTable sees false, while through MFormField
        /// the value still comes from FieldType.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public bool IsEditable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Hides the inherited Type in the same way. Through an MFormTable reference it is null, so
        /// callers must not dereference it there.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public FormFieldType Type
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the first column whose FieldName equals name by exact, case-sensitive
        /// comparison. First throws InvalidOperationException when no column matches and
        /// ArgumentNullException when Columns is null.
        /// </summary>
        public MFormColumn Column(string name)
        {
            return Columns.First((MFormColumn c) => c.FieldName == name);
        }
       public bool? CanClone {
            get {
                return this._CanClone;
            }
            set {
                SetProperty(ref this._CanClone, value);
            }
        }
        public bool CanDeleteRow {
            get {
                return this._CanDeleteRow;
            }
            set {
                SetProperty(ref this._CanDeleteRow, value);
            }
        }
        public bool CanEditRow {
            get {
                return this._CanEditRow;
            }
            set {
                SetProperty(ref this._CanEditRow, value);
            }
        }
        public bool CanInsertRow {
            get {
                return this._CanInsertRow;
            }
            set {
                SetProperty(ref this._CanInsertRow, value);
            }
        }
        public bool CollapsibleRows {
            get {
                return this._CollapsibleRows;
            }
            set {
                SetProperty(ref this._CollapsibleRows, value);
            }
        }
        public List<MFormColumn> Columns {
            get {
                return this._Columns;
            }
            set {
                SetProperty(ref this._Columns, value);
            }
        }
        public bool ConfirmRowDeletion {
            get {
                return this._ConfirmRowDeletion;
            }
            set {
                SetProperty(ref this._ConfirmRowDeletion, value);
            }
        }
        public string GridTemplateColumns {
            get {
                return this._GridTemplateColumns;
            }
            set {
                SetProperty(ref this._GridTemplateColumns, value);
            }
        }
        public string LayoutType {
            get {
                return this._LayoutType;
            }
            set {
                SetProperty(ref this._LayoutType, value);
            }
        }
        public int? MaxRows {
            get {
                return this._MaxRows;
            }
            set {
                SetProperty(ref this._MaxRows, value);
            }
        }
        public int? MinRows {
            get {
                return this._MinRows;
            }
            set {
                SetProperty(ref this._MinRows, value);
            }
        }
        public bool MotInlineEdit {
            get {
                return this._MotInlineEdit;
            }
            set {
                SetProperty(ref this._MotInlineEdit, value);
            }
        }
        public string ObjectType {
            get {
                return this._ObjectType;
            }
            set {
                SetProperty(ref this._ObjectType, value);
            }
        }
        public string OnNewRowInitScript {
            get {
                return this._OnNewRowInitScript;
            }
            set {
                SetProperty(ref this._OnNewRowInitScript, value);
            }
        }
        public string OnRowInitScript {
            get {
                return this._OnRowInitScript;
            }
            set {
                SetProperty(ref this._OnRowInitScript, value);
            }
        }
        public string RowCloneScript {
            get {
                return this._RowCloneScript;
            }
            set {
                SetProperty(ref this._RowCloneScript, value);
            }
        }
        /// <summary>
        /// Each row supplies IsDataChanged and IsToStore, which the table-level checks above
        /// combine.
        /// </summary>
        public List<MFormTableRowData> RowsData {
            get {
                return this._RowsData;
            }
            set {
                SetProperty(ref this._RowsData, value);
            }
        }
        public string TableType {
            get {
                return this._TableType;
            }
            set {
                SetProperty(ref this._TableType, value);
            }
        }

        #endregion
        /// <summary>
        /// Overrides the base name so that the table reports its own Java class.
        /// </summary>
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormTable";
        }
    }
}
