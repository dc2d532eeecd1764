/*
 * Presents a form table field as rows of per-column UI fields, keeping the visible rows in step
 * with the table definition's RowsData records, which Submit writes values back into. Rows come
 * either from a FormTableRowHandler, loaded lazily the first time Rows is read once the form has a
 * context object, or from the definition's stored row data. New rows are made by copying the
 * column templates in Columns and filling them with defaults or with a source row's values. Each
 * row can be hooked to a Jint engine through a change handler that knows the row's index, and
 * deletion shifts those indexes. Validation covers row-count limits, each visible cell, and
 * columns marked unique.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Managers.Form;
using MOT.Model;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Forms.Script;
using MOT.ViewModel.Report.FormReport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MOT.ViewModel.Forms.Components
{
    public class UITable : UIFieldBase
    {
        /// <summary>
        /// Set once rows have been loaded from the handler; SetHandler and Reload clear it so the
        /// next Rows read or Reload loads again.
        /// </summary>
        private bool initialized = false;
        private bool _disableAddRow = false, _disableEditRow = false, _disableDeleteRow = false, _disableCloneRow = false;
        /// <summary>
        /// Highest row sequence handed out so far; GetNextSeq pre-increments it, so it starts at -1
        /// for an empty table.
        /// </summary>
        private long _currentSeq;

        public override bool IsTable { get { return true; } }
        public MFormTable MTableForm
        {
            get
            {
                return Field as MFormTable;
            }
        }
        /// <summary>
        /// True when there are fewer rows than the minimum: MinRows 2 with 1 row gives true, and no
        /// MinRows gives false.
        /// </summary>
        public bool MinRowsExceeded
        {
            get
            {
                if (MTableForm.MinRows.HasValue && MTableForm.MinRows > Rows.Count) return true;
                return false;
            }
        }
        /// <summary>
        /// True when there are more rows than the maximum: MaxRows 3 with 4 rows gives true.
        /// </summary>
        public bool MaxRowsExceeded
        {
            get
            {
                if (MTableForm.MaxRows.HasValue && MTableForm.MaxRows < Rows.Count) return true;
                return false;
            }
        }
        public FormTableRowHandler TableRowHandler
        {
            get
            {
                return FormHandler as FormTableRowHandler;
            }
        }
        public ObservableRangeCollection<UIFieldBase> Columns { get; set; }

        private ObservableRangeCollection<UITableRow> _Rows = new ObservableRangeCollection<UITableRow>();
        /// <summary>
        /// Reading Rows can itself trigger the handler load, so any read may replace the
        /// collection's contents.
        /// </summary>
        public ObservableRangeCollection<UITableRow> Rows
        {
            get
            {
                if (FormHandler != null && !initialized)
                    InitiRowsFromHandler();

                return _Rows;
            }
            private set
            {
                SetProperty(ref _Rows, value);
            }
        }

        public List<MFormColumn> ColumnsUniqueFailed { get; private set; } = new List<MFormColumn>();

        /// <summary>
        /// These compare exact, case-sensitive strings: LayoutType uses "GRID" while TableType uses
        /// "Grid", and TypeMask is simply the negation of TypeGrid.
        /// </summary>
        public bool SimpleLayout { get { return MTableForm.LayoutType == "SIMPLE"; } }
        public bool GridLayout { get { return MTableForm.LayoutType == "GRID"; } }
        public bool TypeMask { get { return !this.TypeGrid; } }
        public bool TypeGrid { get { return MTableForm.TableType == "Grid"; } }

        public string GridTemplateColumns
        {
            get
            {
                return MTableForm.GridTemplateColumns;
            }
            // Writes straight through to the definition and raises the change itself, since the
            // value is not held in this object.
            set
            {
                MTableForm.GridTemplateColumns = value;
                OnPropertyChanged("GridTemplateColumns");
            }
        }

        public string VisibleRowsCountText { get { return $"{MApplication.Translate("TableRowsCount", "Total Rows")} #{VisibleRowsCount}"; } }
        /// <summary>
        /// A hidden table counts 0; otherwise a row counts only if the row is visible and at least
        /// one of its cells is visible.
        /// </summary>
        public int VisibleRowsCount
        {
            get
            {
                if (Hidden)
                {
                    return 0;
                }

                return Rows.OrEmptyIfNull().Where(x => !x.Hidden && x.ColumnValues.Any(c => c.Hidden == false)).Count();
            }
        }

        /// <summary>
        /// Builds a table from ready-made column and row objects; a null column list gives an empty
        /// Columns and null rows leave Rows empty.
        /// </summary>
        public UITable(IEnumerable<UIFieldBase> columns, IEnumerable<UITableRow> rows)
        {
            Columns = new ObservableRangeCollection<UIFieldBase>((columns ?? Enumerable.Empty<UIFieldBase>()));

            if (rows != null)
            {
                _Rows.Set(rows);
            }

            Field.Writable = true;
            Field.Nullable = true;
        }

        /// <summary>
        /// Builds the table from its definition: templates are created from the column definitions,
        /// then rows come from the handler if it can load now, otherwise from the stored RowsData.
        /// </summary>
        public UITable(MFormTable tableDefinition, FormHandler fh = null)
        {
            this.Field = tableDefinition;
            this.Field.FieldType = "UITable";

            // set last/current seq value
            if (tableDefinition.RowsData.IsNullOrEmpty())
                this._currentSeq = -1;
            else
                this._currentSeq = tableDefinition.RowsData.Max(r => r.Seq);

            SetHandler(fh);

            Columns = new ObservableRangeCollection<UIFieldBase>(
                tableDefinition.Columns.Select(
                    (MFormColumn x) => FormFieldFactory.CreateForTable(x)
                )
            );

            // Templates get the table's screen and a back reference to this table, which row cells
            // cloned from them rely on as well.
            foreach (var c in Columns)
                c.Screen = Screen;

            foreach(var c in Columns)
            {
                c.Table = this;
            }

            // AddRows is passed the definition's own RowsData list, so rows whose Data is null get
            // Data filled in on those same records.
            if (!InitiRowsFromHandler())
            {
                AddRows(tableDefinition.RowsData);
            }

            Field.Writable = true;
            Field.Nullable = true;

            // Validate and the dirty check run after rows exist, so stored new rows make the table
            // dirty right away.
            Validate();

            this.Dirty = IsDirty();
        }

        /// <summary>
        /// Once the table has a form, a row handler is created from the form manager if none was
        /// set, and the handler is then given this table through Init.
        /// </summary>
        protected override void SetForm(UIForm f)
        {
            base.SetForm(f);
            if (TableRowHandler == null)
            {                
                SetHandler(MLApplication.MLInstance.FormManager.CreateFormTableRowHandler(MTableForm, Form?.FormCtx));                
            }
            if (TableRowHandler != null)
            {
                TableRowHandler.Init(this);
            }
        }

        public override void Init(FormContext ctx)
        {
            base.Init(ctx);
            this._context = ctx;
        }

        public bool CanAddRow
        {
            get
            {
                return (!_disableAddRow && MTableForm.CanInsertRow);
            }
        }

        public bool CanEditRow
        {
            get
            {
                return (!_disableEditRow && MTableForm.CanEditRow);
            }
        }

        public bool CanDeleteRow
        {
            get
            {
                return (!_disableDeleteRow && MTableForm.CanDeleteRow);
            }
        }

        public bool CanCloneRow
        {
            get
            {
                return (!_disableCloneRow && MTableForm.CanInsertRow);
            }
        }

        /// <summary>
        /// A null or identical handler changes nothing; a new one clears the loaded flag so rows
        /// are fetched again from it.
        /// </summary>
        public override void SetHandler(FormHandler hnd)
        {
            if (hnd == null)
                return;
            if (FormHandler == hnd)
                return;

            base.SetHandler(hnd);
            initialized = false;
        }

        /// <summary>
        /// Returns false until the form has a context object; returns true whenever a row handler
        /// exists, even if it returned no rows.
        /// </summary>
        public bool InitiRowsFromHandler()
        {
            if (Form?.FormCtx?.Object == null) return false;
            if (initialized) return true;

            if (TableRowHandler == null)
            {
                if (FormHandler == null)
                {
                    return false;
                }
                GetFieldResult getFldRes = FormHandler.FieldValue(this);
                // Without a row handler, the form handler's value for this field becomes the row
                // handler if it is a FormTableRowHandler.
                SetHandler(getFldRes?.Value as FormTableRowHandler);
            }
            // The flag is set before loading because the Rows access below calls back into this
            // method through the getter; setting it first stops that from loading again.
            initialized = true;

            if (TableRowHandler != null)
            {
                List<FormTableRow> rows = TableRowHandler.GetRows(MTableForm, Form?.FormCtx?.Object);
                // An empty result keeps the current rows and RowsData; only a non-empty result
                // replaces both, ordered by Seq.
                if (rows.Any())
                {
                    MTableForm.RowsData.Clear();
                    Rows.Clear();
                    rows = rows.OrderBy(x => x.Seq).ToList();
                    foreach (var r in rows)
                    {
                        AddHandledRow(TableRowHandler, r);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the UI row with addData true so a matching RowsData record is appended, then lets
        /// the handler row bind to the UI row.
        /// </summary>
        public void AddHandledRow(FormTableRowHandler rowHandler, FormTableRow hRow)
        {
            var newUIRow = AddRow(rowHandler, hRow, false, true);
            hRow.Init(newUIRow);

            // The add runs with CollectionChangedDelayed off, and the flag is left true afterwards
            // whatever it was before; AddRows and AppendNewRow do the same.
            _Rows.CollectionChangedDelayed = false;
            _Rows.Add(newUIRow);
            _Rows.CollectionChangedDelayed = true;

            if (MLApplication.MLInstance.UIXStyleEnabled)
                OnPropertyChanged("VisibleRowsCountText");
            else
                OnPropertyChanged("VisibleRowsCount");
            OnPropertyChanged("MinRowsExceeded");
            OnPropertyChanged("MaxRowsExceeded");
        }

        /// <summary>
        /// Reloads rows from the handler and revalidates with property notifications suspended for
        /// this thread, then runs the new-row init script on every row and raises the row-related
        /// changes once.
        /// </summary>
        public void Reload()
        {
            // Reset first so the load below runs again; InitiRowsFromHandler sets the flag itself
            // when it loads.
            initialized = false;

            // Disable notifications on all properties during init/reload
            try
            {
                BindNotificationManager.Instance.SuspendPropertyNotificationsForThread();

                if (FormHandler != null && !initialized)
                {
                    InitiRowsFromHandler();
                }

                Validate();
            }
            finally
            {
                // Resuming in finally keeps notifications from staying suspended for the thread if
                // loading or validation throws.
                BindNotificationManager.Instance.ResumePropertyNotificationsForThread();
            }

            // Execute table new row init scrip on all rows
            string newRowInitScript = this.MTableForm?.OnNewRowInitScript;
            // The script runs after notifications are back on, so changes it makes to row cells
            // are reported.
            if (!String.IsNullOrEmpty(newRowInitScript))
            {
                foreach (var row in Rows)
                {
                    this.Form.FormCtx.js.ExecuteTableNewRowInitScript(row.UITable, row, newRowInitScript, true);
                }
            }

            this.OnPropertyChanged("Rows");
            this.OnPropertyChanged("MinRowsExceeded");
            this.OnPropertyChanged("MaxRowsExceeded");
        }

        /// <summary>
        /// Listener of the dataset row the table shows (UIForm.SubscribeDateSetChange): a change
        /// of the row reloads the table.
        /// </summary>
        public void DataSetChange(object sender, EventArgs e)
        {
            Reload();
        }

        /// <summary>
        /// A table has no single value: reads give null and writes are ignored; its data lives in
        /// the rows.
        /// </summary>
        public override object Value { get { return null; } set { return; } }

        public AddRowResult OnAddRow()
        {
            return OnAddRow(null);
        }

        /// <summary>
        /// The handler gets the first chance; if it reports the row added, no local row is appended
        /// and no validation runs here; otherwise an empty row goes at the end and the table is
        /// validated.
        /// </summary>
        public AddRowResult OnAddRow(FormReportViewModel vm)
        {
            if (TableRowHandler != null)
            {
                if (TableRowHandler.AddNewRow(this, vm))
                    return AddRowResult.AddedFromHandler;
            }

            AppendNewRow();

            Validate();

            return AddRowResult.Added;
        }

        /// <summary>
        /// Opens a separate screen to edit row rowNum; tables edited inline return at once, and
        /// existing rows need CanEditRow while new rows may always be opened.
        /// </summary>
        public void OpenFormRowVM(int rowNum)
        {
            if (MTableForm.MotInlineEdit)
            {
                Logger.warn("Table FentevexInlineEdit: so can be edited in place!");
                return;
            }

            if (FormHandler != null)
            {
                Logger.warn("TODO >> Check this usecase: OnEditRow caleld with formHandler...");
            }

            UITableRow row = Rows[rowNum];
            if (!MTableForm.CanEditRow && !row.IsNew)
            {
                Logger.warn("Table CanEditRow is false!");
                return;
            }

            // The callback re-raises Rows' collection change so edits made on the other screen
            // show up in this table.
            FormTableInsertRowViewModel vm = new FormTableInsertRowViewModel(this, row) { RowNum = rowNum, UpdateCallerForm = new Action(this.Rows.NotifyCollectionChanged)};
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/forms/NewTableRow.html", vm);
            XApplication.Instance.NavigateTo(screen, EvviRel.AppBase.Gui.NavigationType.Back);

            Validate();
        }


        /// <summary>
        /// Builds a UI row whose cells take their values from the handler row: a cell the handler
        /// returns no result for falls back to its own value, then to the field default.
        /// </summary>
        public UITableRow AddRow(FormTableRowHandler tableRowHnd, FormTableRow hRow, bool isNew, bool addData)
        {
            if (tableRowHnd == null) return null;

            var rowDefinition = new List<MFormColumnData>();

            var row = new UITableRow(this);
            row.SetRowHandler(tableRowHnd, hRow);
            row.IsNew = hRow.IsNewRow(this.Field as MFormTable);
            
            row.ColumnValues = new List<UIFieldBase>(Columns.Count);

            for (int idx = 0; idx < Columns.Count(); idx++)
            {
                // Each cell is a fresh field made from a clone of the template's field definition,
                // so rows never share field objects with the templates or with each other.
                var d = FormFieldFactory.CreateForTable(Cloner.Clone(Columns[idx].Field));

                d.Screen = Screen;
                d.Table = this;
                row.ColumnValues.Add(d);

                d.SetHandler(hRow);
                var getFldRes = hRow.FieldValue(d);
                // Set on every pass to the same handler sequence, so the row ends with
                // hRow.Sequence.
                row.Seq = hRow.Sequence;
                if (getFldRes != null)
                {
                    object v = getFldRes.Value;
                    d.SetCustomValue(v);
                    rowDefinition.Add(new MFormColumnData { DefaultValue = v, ColumnName = d.Name });
                }
                else
                {
                    object v = d.Value ?? d.Field.DefaultValue;
                    d.SetCustomValue(v);
                    rowDefinition.Add(new MFormColumnData { DefaultValue = v, ColumnName = d.Name });
                }

                FormFieldFactory.SetHideOnReaOnlyEmpty(d.Field);
            }

            // A RowsData record with the cell values is appended for new rows, or when the caller
            // asks for one with addData.
            if (row.IsNew || addData)
            {
                var myTable = this.Field as MFormTable;
                if (myTable != null)
                {
                    var rowData = new MFormTableRowData();
                    rowData.Data = rowDefinition;
                    rowData.NewRow = hRow.IsNewRow(this.Field as MFormTable);
                    rowData.Seq = hRow.Sequence;
                    myTable.RowsData.Add(rowData);
                }
            }

            return row;
        }
        
        /// <summary>
        /// Builds UI rows from stored row data; values are read by column position, so each Data
        /// list must have at least as many entries as Columns.
        /// </summary>
        public List<UITableRow> AddRows(IEnumerable<MFormTableRowData> rows, bool initialization = true)
        {
            var addedRows = new List<UITableRow>();
            foreach (var row in rows)
            {
                var r = new UITableRow(this);
                r.IsNew = row.NewRow;
                // Only existing rows keep their stored Seq; new ones keep the UITableRow default.
                if (!row.NewRow)
                {
                    r.Seq = row.Seq;
                }

                bool insertNewRowData = false;
                // A record without Data gets default column values from the templates, and a copy
                // of it is added to RowsData unless that same record object is already there.
                if (row.Data == null)
                {
                    insertNewRowData = true;
                    row.Data = CreateColumnData();
                }

                r.ColumnValues = new List<UIFieldBase>(Columns.Count);

                for (int idx = 0; idx < Columns.Count(); idx++)
                {
                    var col = FormFieldFactory.CreateForTable(Cloner.Clone(Columns[idx].Field));
                    col.UiRow = r;
                    col.Screen = Screen;
                    col.Table = this;
                    r.ColumnValues.Add(col);

                    var s = row.Data[idx].SubmitValue;
                    // A cell with no submitted value shows its default: SubmitValue null and
                    // DefaultValue 7 shows 7.
                    if (s == null) s = row.Data[idx].DefaultValue;

                    col.Field.SubmitValue = s;
                    col.Field.DefaultValue = row.Data[idx].DefaultValue;
                    // Assigning Field to itself runs the property setter again now that the submit
                    // and default values have changed.
                    col.Field = col.Field;
                    col.SetCustomValue(s);

                    FormFieldFactory.SetHideOnReaOnlyEmpty(col.Field);
                }

                if (insertNewRowData)
                {
                    var myTable = this.Field as MFormTable;
                    if (myTable != null && !myTable.RowsData.Any(x => ReferenceEquals(x, row)))
                    {
                        var rowData = new MFormTableRowData();
                        rowData.Data = row.Data;
                        rowData.NewRow = row.NewRow;
                        rowData.Seq = r.Seq;
                        myTable.RowsData.Add(rowData);
                    }
                }

                foreach(var c in r.ColumnValues)
                {
                    c.Validate();
                }
                addedRows.Add(r);
            }

            _Rows.CollectionChangedDelayed = false;

            foreach (var row in addedRows)
            {
                _Rows.Add(row);

                // During initialization engine hookup is skipped; for later additions each row is
                // hooked with its position in _Rows as its index.
                if (!initialization)
                {
                    InitializeRowJSEngine(row, _Rows.Count - 1);
                }
            }

            if (MLApplication.MLInstance.UIXStyleEnabled)
                OnPropertyChanged("VisibleRowsCountText");
            else
                OnPropertyChanged("VisibleRowsCount");
            OnPropertyChanged("MinRowsExceeded");
            OnPropertyChanged("MaxRowsExceeded");

            _Rows.CollectionChangedDelayed = true;

            return addedRows;
        }

        /// <summary>
        /// Builds one data entry per column, by position: from the given row's current cell values
        /// when a row is passed, else from the template defaults.
        /// </summary>
        private List<MFormColumnData> CreateColumnData(UITableRow data = null)
        {
            var rowData = new List<MFormColumnData>();
            for (int idx = 0; idx < Columns.Count(); idx++)
            {
                var col = new MFormColumnData();
                // if we have data, use it
                col.DefaultValue = data != null ? data.ColumnValues[idx].Value : Columns[idx].Field.DefaultValue;
                col.ColumnName = this.Columns[idx].Name;

                rowData.Add(col);
            }
            return rowData;
        }

        /// <summary>
        /// Besides returning the column data, this appends a RowsData record flagged NewRow that
        /// holds the same list.
        /// </summary>
        private List<MFormColumnData> CreateNewRowData(UITableRow data = null)
        {
            var rowData = CreateColumnData(data);
            var myTable = this.Field as MFormTable;

            var d = new MFormTableRowData();
            d.Data = rowData;
            d.NewRow = true;
            
            // UITable _Form does exist, so modify my _Form, must reload columns to see it
            myTable.RowsData.Add(d);

            return rowData;
        }

        /// <summary>
        /// Unlike AddRows, which clones only the field definition, this clones the whole template
        /// UI field for each column.
        /// </summary>
        private List<UIFieldBase> CreateNewUIRowData()
        {
            // Create a copy of the ui columns to the new row
            var valuesCopy = new List<UIFieldBase>(Columns.Count);
            for (int idx = 0; idx < Columns.Count(); idx++)
            {
                var col = Cloner.Clone<UIFieldBase>(Columns[idx]);
                valuesCopy.Add(col);
            }
            return valuesCopy;
        }

        /// <summary>
        /// Inserts a new row at index, or at the end when index is null; passing a row copies that
        /// row's current values, otherwise template defaults are used.
        /// </summary>
        public UITableRow AppendNewRow(int? index = null, UITableRow data = null)
        {
            var r = new UITableRow(this);
            r.IsNew = true;
            r.JustAdded = true;

            // Create a copy to be inserted in _Form
            var rowData = CreateNewRowData(data);
            // Create a copy of the ui columns to the new row
            var valuesCopy = CreateNewUIRowData();

            r.ColumnValues = new List<UIFieldBase>(valuesCopy.Count);
            for (int idx = 0; idx < valuesCopy.Count(); idx++)
            {
                var col = valuesCopy[idx];
                r.ColumnValues.Add(col);
                if (rowData != null)
                {
                    col.Field.SubmitValue = rowData[idx].DefaultValue;
                    col.Field = col.Field;
                    col.SetCustomValue(rowData[idx].DefaultValue);
                }
            }

            foreach (var c in r.ColumnValues)
            {
                c.Validate();
            }

            if (index == null)
            {
                index = _Rows.Count;
            }

            _Rows.CollectionChangedDelayed = false;

            _Rows.Insert(index.Value, r);

            // The row is hooked to the stored engine with the index it was inserted at.
            InitializeRowJSEngine(r, index.Value);

            _Rows.CollectionChangedDelayed = true;

            if (MLApplication.MLInstance.UIXStyleEnabled)
                OnPropertyChanged("VisibleRowsCountText");
            else
                OnPropertyChanged("VisibleRowsCount");
            OnPropertyChanged("MinRowsExceeded");
            OnPropertyChanged("MaxRowsExceeded");
            return r;
        }

        /// <summary>
        /// Kept so rows added after InitializeTableJSEngine are hooked to the same engine and
        /// adapter.
        /// </summary>
        Jint.Engine engine;
        TableRowJSAdapter tableJSAdapter;

        public void InitializeTableJSEngine(Jint.Engine engine, TableRowJSAdapter tableJSAdapter)
        {
            this.engine = engine;
            this.tableJSAdapter = tableJSAdapter;
            for (int r = 0; r < Rows.Count; r++)
            {
                InitializeRowJSEngine(Rows[r], r);
            }
        }

        /// <summary>
        /// Each row gets its own handler that carries the row index; it listens to every cell's
        /// PropertyChanged, so scripts learn which row and cell changed.
        /// </summary>
        public void InitializeRowJSEngine(UITableRow uiRow, int idx)
        {
            uiRow.RowChangeHnd = new UITableRowFieldProperyChangedHandler(engine, tableJSAdapter, this, idx);
            foreach (var colVal in uiRow.ColumnValues)
            {
                colVal.PropertyChanged += uiRow.RowChangeHnd.OnRowColValPropertyChanged;
            }
        }


        /// <summary>
        /// Dirty means there is any new UI row or any RowsData record still flagged NewRow.
        /// </summary>
        public override bool IsDirty()
        {
            var myTable = this.Field as MFormTable;
            return (Rows.FirstOrDefault(x => x.IsNew) != null) || (myTable.RowsData.FirstOrDefault(x => x.NewRow) != null);
        }

        /// <summary>
        /// Handler rows are submitted first; then each cell's submit value and validity are copied
        /// into RowsData at the same row and column index, so Rows and RowsData must stay in the
        /// same order and count.
        /// </summary>
        public override void Submit()
        {
            if (TableRowHandler != null)
            {
                foreach (UITableRow r in Rows)
                {
                    if (r.HandledRow != null)
                        r.HandledRow.Submit();
                }
            }

            var myTable = this.Field as MFormTable;
            for (int r = 0; r < Rows.Count; r++)
            {
                var row = Rows[r];
                for (int idx = 0; idx < row.ColumnValues.Count; idx++)
                {
                    var c = row.ColumnValues[idx];
                    c.Submit();
                    myTable.RowsData[r].Data[idx].SubmitValue = c.Field.SubmitValue;
                    myTable.RowsData[r].Data[idx].Valid = c.Validate();
                }

                myTable.RowsData[r].Seq = row.Seq;
            }
        }

        /// <summary>
        /// Adds every unique column with a repeated value to ColumnsUniqueFailed; the Where index
        /// is the column position, which matches the cell index in each row.
        /// </summary>
        private bool AreTableColumnsUnique()
        {
            this.ColumnsUniqueFailed.AddRange(this.MTableForm.Columns.Where((MFormColumn column, Int32 index) =>
                                       column.Unique && this.IsTableColumnValueNonUnique(index)));

            return this.ColumnsUniqueFailed.IsNullOrEmpty();
        }

        /// <summary>
        /// Drops new rows from both RowsData and Rows and resets the cells of the rows that remain.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            (this.Field as MFormTable).RowsData.RemoveAll(x => x.NewRow);
            this.Rows.RemoveAll(x => x.IsNew);
            foreach (var r in this.Rows)
            {
                foreach (var c in r.ColumnValues)
                {
                    c.Reset();
                }
            }
        }

        /// <summary>
        /// The handler is told first, while the index still names the row; then the same index is
        /// removed from RowsData and Rows.
        /// </summary>
        public void DeleteRow(int index)
        {
            var myTable = this.Field as MFormTable;
            if (TableRowHandler != null)
            {
                TableRowHandler.DeleteRow(this, index);
            }
            myTable.RowsData.RemoveAt(index);
            this.Rows.RemoveAt(index);

            // Later rows move up by one, so their handler indexes drop by one: deleting index 1 of
            // 4 rows turns the old rows 2 and 3 into 1 and 2.
            foreach (var row in this.Rows.OrEmptyIfNull().Skip(index))
            {
                if (row.RowChangeHnd != null)
                {
                    row.RowChangeHnd.RowIndex--;
                }
            }

            if (MLApplication.MLInstance.UIXStyleEnabled)
                OnPropertyChanged("VisibleRowsCountText");
            else
                OnPropertyChanged("VisibleRowsCount");
            OnPropertyChanged("MinRowsExceeded");
            OnPropertyChanged("MaxRowsExceeded");
        }

        /// <summary>
        /// Appends a copy of the row at index to the end, seeded from the source row's current
        /// values, then runs the clone script, if any, against the new row's sequence.
        /// </summary>
        public void CloneRow(int index)
        {
            var myTable = this.Field as MFormTable;
            var oldRow = this._Rows[index];
            var newRow = this.AppendNewRow(null, oldRow);

            if (myTable.RowCloneScript != null)
            {
                this.Form.FormCtx.js.ExecuteTableScript(myTable, newRow.Seq, myTable.RowCloneScript, true, null);
                this._Rows.NotifyCollectionChanged();
            }
        }

        /// <summary>
        /// Checks in a fixed order and stops at the first failure: forced invalid, too few rows,
        /// too many rows, any visible invalid cell, then unique columns.
        /// </summary>
        public override bool IsValid()
        {
            // Cleared first, so after a call it lists only failures from this check; it stays
            // empty when an earlier check fails.
            ColumnsUniqueFailed.Clear();

            if (ForceInvalid)
            {
                return false;
            }
            if (MinRowsExceeded)
            {
                return false;
            }
            if (MaxRowsExceeded)
            {
                return false;
            }
            for (int a = 0; a < Rows.Count; a++)
            {
                var row = Rows[a];
                for (int c = 0; c < row.ColumnValues.Count; c++)
                {
                    var col = row.ColumnValues[c];
                    if (!col.Hidden && !col.IsValid())
                    {
                        return false;
                    }
                }
            }
            if (!AreTableColumnsUnique())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Besides the base behaviour, these flags turn off add, edit, delete and clone, whatever
        /// the definition allows.
        /// </summary>
        public override void MakeReadOnly(bool readOnly = true)
        {
            base.MakeReadOnly(readOnly);

            this._disableAddRow = readOnly;
            this._disableEditRow = readOnly;
            this._disableDeleteRow = readOnly;
            this._disableCloneRow = readOnly;
        }

        internal Int64 GetNextSeq()
        {
            return ++this._currentSeq;
        }

        /// <summary>
        /// Groups the column's cells by their string value and ignores null or empty ones: values
        /// "A", "B", "A" give true, while "", "" give false.
        /// </summary>
        private Boolean IsTableColumnValueNonUnique(int columnIndex)
        {
            return (from row in this.Rows
                    select row.ColumnValues[columnIndex] into field
                    group field by field.ValueStr into field
                    where !string.IsNullOrEmpty(field.Key) && field.Skip(1).Any()
                    select field).Any();
        }
    }
}
