/*
 * Drives a report whose content is a configurable form. The constructor makes sure the report
 * carries a form, cloning it from the report template if it has none. It asks the form manager for
 * a handler and wraps the form in a UIForm. The page calls the table callbacks, which find tables
 * by name among the form's screens. Report lifecycle overrides do the rest: changing the view mode
 * sets fields read-only or hidden and revalidates, CheckReport validates and runs the save script,
 * SaveReport submits the fields, and saving and cancelling both unregister the handler. Summary
 * visibility comes from JSON kept in each field's Mark.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.ContextMap;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Extensions;
using MOT.Managers.Form;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Forms.Components;
using System;
using static MOT.Communication.Datatypes.Report.MReport;

namespace MOT.ViewModel.Report.FormReport
{
    /// <summary>
    /// Serves the form's fields as report fields through IReportFieldCollection, so Fields and
    /// ReportFields return the same list.
    /// </summary>
    public class FormReportViewModel : BaseReportViewModel, IReportFieldCollection
    {
        public const string Html = "/task/report/FormReport.html";
        public const string SummaryHtml = "/report/FormReportSummary.html";

        #region Fields

        private bool _FormViewSelected = true;
        private bool _AttachmentsViewSelected = false;

        /// <summary>
        /// Set when the GPS locator was not listening as the view model was built; Deactivating
        /// stops the locator only in that case, so a locator that was already listening is left
        /// running.
        /// </summary>
        private readonly bool _turnOffGPS;

        /// <summary>
        /// Filled lazily by _getTable on first use and never rebuilt. It is keyed by table name
        /// over all screens, so two tables with the same name make ToDictionary throw.
        /// </summary>
        private Dictionary<string, UITable> _dicFormTables;
        #endregion Fields

        #region Properties
 
        public RelayCommand AddAttachmentCommand { get; private set; }
        public RelayCommand TakePhotoCommand { get; private set; }

        public UIForm Form { get; private set; }

        public bool FormViewSelected
        {
            get { return this._FormViewSelected; }
            set { SetProperty(ref this._FormViewSelected, value); }
        }

        public bool AttachmentsViewSelected
        {
            get { return this._AttachmentsViewSelected; }
            set { SetProperty(ref this._AttachmentsViewSelected, value); }
        }

        /// <summary>
        /// The setter is empty: Fields always reads Form.Fields, and any assignment is discarded.
        /// </summary>
        public List<UIFieldBase> Fields
        {
            get { return Form.Fields; }
            set {}
        }

        public IEnumerable<IReportField> ReportFields
        {
            get { return Fields; }
        }

        /// <summary>
        /// Read from the form definition's label; assignments are discarded.
        /// </summary>
        public string Title
        {
            get { return Form.Form.FormLabel; }
            set
            {}
        }

        public bool FormTitleVisible { get; private set; }

        public string Description
        {
            get { return Form.Form.Description; }
            set
            {}
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// formTitleVisible is only passed on to the page through FormTitleVisible, where it
        /// decides whether the template shows the form's title.
        /// </summary>
        public FormReportViewModel(ReportContext context,bool formTitleVisible = false)
            : base(context)
        {
            AddAttachmentCommand = new RelayCommand(this.ChoseAttachmentsFromFiles);
            TakePhotoCommand = new RelayCommand(this.TakePhoto);

            InternalSummaryView = "report/FormReportInternalSummary.html";
            SummaryView = "report/FormReportSummary.html";

            if (context.Report != null && context.Report.FormReport == null) //create report forms on the fly -> Anträge->Manuelle Anträge->Formular
            {
                // Gives the report its own form, taken from the template via Cloner.Clone, so
                // context.Report.FormReport is not null for the lines below.
                context.Report.FormReport = Cloner.Clone(context.ReportTemplate.FormReportTemplate);
            }

            // The handler can be null; UIForm receives it either way, and only a non-null handler
            // gets a back-reference to this view model.
            var formHandler = MLApplication.MLInstance.FormManager.CreateFormHandler(new FormType(context.Report.FormReport), context.Entity, context);
            if (formHandler != null)
            {
                formHandler.ViewModel = this;
            }
            var dicFormContext = new Dictionary<string, object>();
            // The form context gets a "Cache" entry built on the context's entity.
            dicFormContext.Add("Cache", new SharedContextProvider(Context.Entity));

            // Read once here and used by Deactivating.
            _turnOffGPS = !MLApplication.MLInstance.Platform.GPSLocator.IsListening;

            Form = new UIForm(FormContext.New(context.Entity), context.Report.FormReport, formHandler, dicFormContext);

            // Every form report starts in Report mode; SetCurrentViewMode applies the read-only
            // rules when the mode changes.
            CurrentViewMode = ReportViewMode.Report;

            FormTitleVisible = formTitleVisible;
        }


        /// <summary>
        /// Passes the new language to the form context, then reloads the web view of the first
        /// registered screen so the page is drawn again. With no registered screen, or a first
        /// screen that is not an MAbstractScreen, no reload happens.
        /// </summary>
        protected override void setLanguage(string language)
        {
            base.setLanguage(language);
            Form.FormCtx.FormNLSLanguage = language;
            (RegisteredViews.OrEmptyIfNull().FirstOrDefault() as MAbstractScreen)?.WebViewHandler.ExecuteScript("location.reload()");
        }

        /// <summary>
        /// After the base handling, clears the language that setLanguage put on the form context;
        /// the base result is returned unchanged.
        /// </summary>
        protected override EventResult OnEditPre(MEvent ev)
        {
            EventResult erRet = base.OnEditPre(ev);
            Form.FormCtx.FormNLSLanguage = null;
            return erRet;
        }

        #endregion Constructor

        #region table handling 
        /// <summary>
        /// Looks a table up by name in the cached dictionary, with null as the fallback when the
        /// name is absent.
        /// </summary>
        private UITable _getTable(string tableName)
        {
            if (this._dicFormTables == null)
            {
                _dicFormTables = Form?.Screens?.SelectMany(s => s.Tables)?.ToDictionary(x=>x.Name);

            }
            return _dicFormTables.Value<string, UITable>(tableName, null);
        }

        /// <summary>
        /// Closes dialogs first, then lets the table add a row. If a handler added the row, nothing
        /// more happens. Otherwise an editable table that allows inserts and has no inline editing
        /// opens its last row in the row editor.
        /// </summary>
        public void onTableAdd(string tableName)
        {
            // close eventual just opend dialogs (form editing)
            XApplication.Instance.BackToLastScreenModel(this, true);
            UITable table = _getTable(tableName);
            if (table != null)
            {
                if (table.ReadOnly || !table.MTableForm.CanInsertRow)
                {
                    Logger.warn($"Table onTableAdd: can not be added ReadOnly: {table.ReadOnly} !");
                }

                if (table.OnAddRow(this) == AddRowResult.AddedFromHandler)
                    return;

                if (!table.ReadOnly && table.MTableForm.CanInsertRow && !table.MTableForm.MotInlineEdit)
                {
                    // Count-1 is the last row: with 3 rows, index 2 is opened.
                    table.OpenFormRowVM(table.Rows.OrEmptyIfNull().Count()-1);
                }
            }
        }

        /// <summary>
        /// The result of _getTable is used without a null check, so tableName must name an existing
        /// table.
        /// </summary>
        public void onEditRow(string tableName, int rowNum)
        {
            // close eventual just opend dialogs (form editing)
            XApplication.Instance.BackToLastScreenModel(this, true);
            _getTable(tableName).OpenFormRowVM(rowNum);
        }
        /// <summary>
        /// Scans the screens directly instead of the cache and stops at the first table with that
        /// name. It deletes the row and revalidates that table; an unknown name does nothing.
        /// </summary>
        public void onDeleteRow(string tableName, int index)
        {
            // close eventual just opend dialogs (form editing)
            XApplication.Instance.BackToLastScreenModel(this, true);
            foreach (UIScreen screen in Form.Screens)
            {
                foreach (UITable table in screen.Tables)
                {
                    if (table.Name == tableName)
                    {
                        table.DeleteRow(index);
                        table.Validate();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same search as onDeleteRow, but it copies the row at index, and it does not close open
        /// dialogs first.
        /// </summary>
        public void onCloneRow(string tableName, int index)
        {
            foreach (UIScreen screen in Form.Screens)
            {
                foreach (UITable table in screen.Tables)
                {
                    if (table.Name == tableName)
                    {
                        table.CloneRow(index);
                        table.Validate();
                        return;
                    }
                }
            }
        }
        #endregion table handling 

        #region Event Handling

        /// <summary>
        /// Runs the handler's default-loading script, which may produce network entries for this
        /// view model.
        /// </summary>
        protected override void FillDefaultReportEntries(MReport report)
        {
            if (Form == null) return;

            // call the scriptable fill DefaultReport
            Form.FormHandler?.LoadDefault();

            // if default script created the dictionary with network entries, then is't not null
            Dictionary<string, object> dicNetworkInfile = Plugin.GetCurrentNetworkReportEntries(this);
            // Without network entries the fields and the report are left as the default script set
            // them, and no INFO entry is added.
            if (dicNetworkInfile == null) return;

            foreach (UIFieldBase uifield in Fields)
            {
                uifield.InitializeFromDictionary(dicNetworkInfile);
            }

            // The INFO entry is appended only after every field has been initialized from the
            // network entries.
            var entry = new MReportEntry {Fieldname = "INFO", Fieldvalue = "Report filled with form" };
            report.Entries.Add(entry);
        }

        /// <summary>
        /// True only if the base allows the internal summary and at least one field's Mark has
        /// InternalSummary set to true.
        /// </summary>
        public override bool IsInternalSummaryVisible()
        {
            if (!base.IsInternalSummaryVisible()) return false;

            foreach (UIFieldBase uifield in Fields)
            {
                if (uifield.Field.Mark != null && !String.IsNullOrEmpty(uifield.Field.Mark))
                {
                    // The parsed container is passed on so the Mark is not parsed a second time; a
                    // Mark that is not JSON makes DeserializeObject throw here.
                    var o = JsonConvert.DeserializeObject(uifield.Field.Mark) as JContainer;
                    if (ReadPropertyFromMarkAsBool(uifield.Field.Mark,"InternalSummary", o)) return true;
                }
                else continue;
            }
            return false;
        }
        /// <summary>
        /// Returns false only when the base does; once the base allows the summary the result is
        /// true, and a field whose Mark has ExternalSummary true just returns true earlier.
        /// </summary>
        public override bool IsSummaryVisible()
        {
            if (!base.IsSummaryVisible()) return false;

            foreach (UIFieldBase uifield in Fields)
            {
                if (uifield.Field.Mark != null && !String.IsNullOrEmpty(uifield.Field.Mark))
                {
                    var o = JsonConvert.DeserializeObject(uifield.Field.Mark) as JContainer;
                    if (ReadPropertyFromMarkAsBool(uifield.Field.Mark, "ExternalSummary", o)) return true;
                }
                else continue;
            }
            return true;
        }

        /// <summary>
        /// Checks only the top-level properties of the Mark JSON, and reads the matching value with
        /// bool.TryParse. Example: {"InternalSummary":true} gives true for "InternalSummary",
        /// because the value's text "True" parses. A missing property, an empty mark or text such
        /// as "yes" gives false.
        /// </summary>
        private bool ReadPropertyFromMarkAsBool(string mark, string propertyName, JContainer jObject = null)
        {
            if (string.IsNullOrEmpty(mark)) return false;
            if (jObject == null)
                jObject = JsonConvert.DeserializeObject(mark) as JContainer;

            foreach (var child in jObject.Children())
            {
                bool b = false;
                var node = child as JProperty;
                if (node != null)
                {
                    if (node.Name == propertyName)
                    {
                        bool.TryParse(node.Value.ToString(), out b);
                        return b;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// In Report mode the internal-summary menu entry is hidden whatever the caller passes.
        /// </summary>
        protected override void UpdateMenuVisibility(bool summaryView, bool internalSummaryView)
        {
            if (CurrentViewMode == ReportViewMode.Report)
                internalSummaryView = false;
            base.UpdateMenuVisibility(summaryView, internalSummaryView);
        }

        /// <summary>
        /// A report that is Fullfilled and not pending is read-only in every mode, and both summary
        /// modes are always read-only. Example: an open report in Report mode stays editable, and
        /// the same report in ExternalSummary becomes read-only.
        /// </summary>
        protected override void SetCurrentViewMode(ReportViewMode value)
        {
            base.SetCurrentViewMode(value);

            if (Form == null) return;
            bool readonlyFlag = this.Report.Status == (int)ReportStatus.Fullfilled && !IsPending();
            bool readonlyOptimal = new[] { ReportViewMode.ExternalSummary, ReportViewMode.InternalSummary }.Contains(value) || readonlyFlag;

            // Report and ExternalSummary apply the same read-only flag to each field, table, field
            // row and table cell of every screen. InternalSummary instead walks Fields and also
            // decides visibility.
            switch (value)
            {
                case ReportViewMode.Report:

                    foreach (var screen in Form.Screens)
                    {
                        foreach (var field in screen.Fields)
                        {
                            field.MakeReadOnly(readonlyOptimal);
                        }

                        foreach (var table in screen.Tables)
                        {
                            table.MakeReadOnly(readonlyOptimal);
                        }

                        foreach (var fieldRow in screen.FieldRows)
                        {
                            fieldRow.MakeReadOnly(readonlyOptimal);
                            var table = fieldRow as UITable;
                            if (table != null)
                            {
                                foreach (UITableRow row in table.Rows.OrEmptyIfNull())
                                {
                                    foreach (var tableCol in row.ColumnValues.OrEmptyIfNull())
                                    {
                                        tableCol.MakeReadOnly(readonlyOptimal);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case ReportViewMode.ExternalSummary:
                    foreach (var screen in Form.Screens)
                    {
                        foreach (var field in screen.Fields)
                        {
                            field.MakeReadOnly(readonlyOptimal);
                        }

                        foreach (var table in screen.Tables)
                        {
                            table.MakeReadOnly(readonlyOptimal);
                        }

                        foreach (var fieldRow in screen.FieldRows)
                        {
                            fieldRow.MakeReadOnly(readonlyOptimal);
                            var table = fieldRow as UITable;
                            if (table != null)
                            {
                                foreach (UITableRow row in table.Rows.OrEmptyIfNull())
                                {
                                    foreach (var tableCol in row.ColumnValues.OrEmptyIfNull())
                                    {
                                        tableCol.MakeReadOnly(readonlyOptimal);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case ReportViewMode.InternalSummary:
                    foreach (var field in Fields)
                    {
                        // A field stays visible in the internal summary only if its own Mark has
                        // InternalSummary set to true.
                        field._forceHidden =  !ReadPropertyFromMarkAsBool(field.Field.Mark, "InternalSummary");
                        field.MakeReadOnly(readonlyOptimal);
                        var table = field as UITable;
                        if (table != null)
                        {
                            table.MakeReadOnly(readonlyOptimal);
                            bool hasRowWithFieldVisible = table.Columns.FirstOrDefault(x => ReadPropertyFromMarkAsBool(x.Field.Mark, "InternalSummary")) != null;
                            // For a table, the table's own Mark is overruled: it stays visible
                            // when any column's Mark has InternalSummary set to true.
                            field._forceHidden = !hasRowWithFieldVisible;
                            field.MakeReadOnly(readonlyOptimal);
                        }
                    }
                    break;

            }
            // Runs after every mode change, so validation sees the new read-only and hidden
            // states.
            Form.ValidateForm();
        }

        /// <summary>
        /// After the base cancel, discards the form's changes and unregisters its handler from the
        /// form manager by form type. A null Form skips both steps and returns the base result.
        /// </summary>
        protected override EventResult OnCancel(MEvent ev)
        {
            EventResult retVal = base.OnCancel(ev);
            if (Form == null) return retVal;

            Form.Reset();
            MLApplication.MLInstance.FormManager.UnRegisteredHandler(Form.Form.GetFormType());
            return retVal;
        }

        /// <summary>
        /// The form's unique name serves as this view model's stack mark.
        /// </summary>
        public override string GetStackmark()
        {
            return Form.Form.UniqueName;
        }

        /// <summary>
        /// Two checks in this order: field validation first, then the form's save script. A failing
        /// save script is logged, a translated error message is shown, and the save is blocked.
        /// </summary>
        protected override bool CheckReport()
        { 
            if (!Form.CheckIsValid())
                return false;

            if (!Form.FormCtx.js.ExecuteSaveScript())
            {
                Logger.error($"{this}.UIForm {Form.Form.FormName}, {Form.Form.SaveScript} avoid Save!");
                string titl = MApplication.Translate("Error", "Error");
                string msg = MApplication.Translate("FormReportViewModel.CannotSave", "Cannot save the form.");
                MApplication.Instance.ShowMessage(titl, msg) ;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Left empty: the form takes its values from context.Report.FormReport, which the
        /// constructor hands to UIForm.
        /// </summary>
        protected override void InitializeFromReport(MReport report)
        {
        }

        /// <summary>
        /// Always allows deactivation; it only stops the GPS locator when _turnOffGPS is set.
        /// </summary>
        public override bool Deactivating(XScreen screen)
        {
            if (_turnOffGPS)
            {
                Logger.info($"{this}.Deactivating: GPSLocator.StopListening");
                MLApplication.MLInstance.Platform.GPSLocator.StopListening();
            }
            return true;
        }

        #endregion Event Handling

        protected override void SaveReport()
        {
            if (Form == null) return;
            
            // The fields are submitted into the form before the handler is unregistered.
            Form.SubmitFields();
            MLApplication.MLInstance.FormManager.UnRegisteredHandler(Form.Form.GetFormType()); // Important: Form instance is done -> disconnect from native app!
        }

        /// <summary>
        /// Persists through the form handler after the base confirm; this is skipped when Form or
        /// its handler is null.
        /// </summary>
        protected override void ConfirmAndBack()
        {
            base.ConfirmAndBack();
            Form?.FormHandler?.PersistObject();
        }

    }
}
