/*
 * Turns a metareport configuration into a form of screens, fields and dialogs, and keeps their
 * validation state current. The constructor builds one screen view model per configured screen and
 * one field model per configured field, chosen by its type string. It also creates each dialog
 * named by a field's dialog expression and stores it once under its unique name.
 * RevalidateAllFields recomputes disabled and validated flags for fields on reachable screens,
 * then checks link fields and toggles the summary views; after Initialize, every field holds it as
 * its Revalidate callback. Prefill loads stored entries into screens and dialogs, SaveReport and
 * ConfirmAndBack rebuild TaskReport.Entries from reachable screens and dialogs, and CheckReport
 * stops at the first invalid field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.ViewModel.Task.Report.Metareport.Dialog;
using MOT.Communication.Datatypes.Metareport.Configuration;
using EvviRel.AppBase.WebView;
using MOT.Communication.Datatypes.Report;
using MOT.ViewModel.Task.Report;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase.Utils;
using System.ComponentModel;
using Newtonsoft.Json;
using MOT.ViewModel.Networks;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Report.MetaReport
{
    public class MetareportViewModel : BaseTaskReportViewModel, IReportFieldCollection
    {
        #region Members(Metareport)

        /// <summary>
        /// Dialogs keyed by the unique name parsed from a field's dialog expression; the first
        /// field that names a unique name creates its dialog, and later fields with the same name
        /// share it through lookups in RevalidateAllFields.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, BaseMetaReportDialog> DialogDictionary = new Dictionary<string, BaseMetaReportDialog>();

        /// <summary>
        /// Assigned to InternalSummaryView by RevalidateAllFields whenever a non-link field on a
        /// reachable screen has its Summary flag set; otherwise that view is set to null.
        /// </summary>
        public string InternalSummaryViewPage = "/task/report/MetaReportInternalSummary.html";

        /// <summary>
        /// Assigned to SummaryView by RevalidateAllFields whenever a non-link field on a reachable
        /// screen has CutomerSummary set; otherwise that view is set to null.
        /// </summary>
        public string SummaryViewPage = "/task/report/MetaReportSummary.html";

        [JsonIgnore]
        public Dictionary<MetaReportFieldBase, IMaterialDialog> MaterialDialogsDictionary = new Dictionary<MetaReportFieldBase, IMaterialDialog>();

        /// <summary>
        /// Values handed to screens and dialogs when a new report is filled. The constructor
        /// replaces this with the network entries after the screens exist, so only AddToPrefill
        /// calls made after construction add to it.
        /// </summary>
        private Dictionary<string, object> _prefill = null;

        #endregion Members(Metareport)

        #region Properties(Metareport)

        /// <summary>
        /// Every non-null configured screen, hidden or not, in configuration order; validation,
        /// saving and the active-field lookups walk this list and filter it by IsReachable.
        /// </summary>
        [JsonIgnore]
        public List<MetaReportScreenViewModel> AllScreens { get; private set; }
        /// <summary>
        /// Non-hidden screens in configuration order; the first one becomes RootScreen.
        /// </summary>
        [JsonIgnore]
        public List<MetaReportScreenViewModel> Screens { get; private set; }
        /// <summary>
        /// Screens flagged Hidden in the configuration; link fields name them through their
        /// DefaultValue, and validateLinkCascade finds them by name.
        /// </summary>
        [JsonIgnore]
        public List<MetaReportScreenViewModel> HiddenScreens { get; private set; }
        /// <summary>
        /// Same hidden screens keyed by name; Dictionary.Add throws if two hidden screens share a
        /// name.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, MetaReportScreenViewModel> HiddenScreensDictionary { get; private set; }
        [JsonIgnore]
        public MMetaReportConfiguration MetareportConfiguration { get; private set; }
        /// <summary>
        /// First non-hidden screen; it stays null when the configuration has none or is missing,
        /// and GetStackmark reads it without a null check.
        /// </summary>
        public MetaReportScreenViewModel RootScreen { get; private set; }

        public Dictionary<int, MaterialsCaptions> Materials { get; private set; }
        /// <summary>
        /// Both name and description read MetareportConfiguration directly, so they need a non-null
        /// configuration.
        /// </summary>
        public string MetareportName { get => MetareportConfiguration.MetareportName; }
        public string MetareportDescription { get => MetareportConfiguration.MetareportDescription; }

        /// <summary>
        /// Each field of each non-null screen in configuration order, whatever its screen's
        /// reachability; ReportFields exposes the same list.
        /// </summary>
        [JsonIgnore]
        public List<MetaReportFieldBase> AllFields { get; private set; }
        public IEnumerable<IReportField> ReportFields
        {
            get
            {
                return AllFields;
            }
        }

        /// <summary>
        /// Rebuilt on each read by keeping only the hidden screens whose IsReachable returns true
        /// for this report; the setter ignores its value.
        /// </summary>
        public List<MetaReportScreenViewModel> ActiveHiddenScreens 
        {
            get 
            {
                var tmp = new List<MetaReportScreenViewModel>();

                foreach (MetaReportScreenViewModel metaReportScreenViewModel in HiddenScreens)
                {
                    if (metaReportScreenViewModel.IsReachable(this))
                    {
                        tmp.Add(metaReportScreenViewModel);
                    }
                }

                return tmp;
            }
            private set { }
        }

        /// <summary>
        /// Summary view models of fulfilled dialogs that are not inline; inline dialogs render
        /// inside their field through RenderModel instead.
        /// </summary>
        public List<BaseDialogSummaryViewModel> ActiveDialogs
        {
            get { return
                DialogDictionary.Where(dlg => dlg.Value.FulFilled && !dlg.Value.InlineView).Select(dlg => dlg.Value.SummaryVm).ToList(); }
        }

        /// <summary>
        /// Extension point with no data in the base class.
        /// </summary>
        public virtual object CustomData
        {
            get { return null; }
        }

        #endregion Properties(Metareport)

        #region Methods

        /// <summary>
        /// Price, total, free-cost and currency lookups per line id all return null or false here,
        /// so subclasses must override them to supply pricing.
        /// </summary>
        public virtual string GetPrice(string lineId)
        {
            return null;
        }

        public virtual string GetPriceTotal(string lineId)
        {
            return null;
        }

        public virtual bool IsFreeCost(string lineId)
        {
            return false;
        }

        public virtual string GetCurrency(string lineId)
        {
            return null;
        }

        /// <summary>
        /// Creates the dictionary on first use; Dictionary.Add throws ArgumentException if the key
        /// is already present.
        /// </summary>
        public void AddToPrefill(string key, object value)
        {
            if (_prefill == null)
            {
                _prefill = new Dictionary<string, object>();
            }
            _prefill.Add(key, value);
        }

        /// <summary>
        /// Collections are created before InitializeMetareportData because that method fills them.
        /// The network prefill is assigned last, once screens and fields exist.
        /// </summary>
        public MetareportViewModel(ReportContext context) : base(context)
        {
            MetareportConfiguration = context.ReportTemplate.MetareportConfiguration;
            AllScreens = new List<MetaReportScreenViewModel>();
            Screens = new List<MetaReportScreenViewModel>();
            HiddenScreens = new List<MetaReportScreenViewModel>();
            HiddenScreensDictionary = new Dictionary<string, MetaReportScreenViewModel>();
            Materials = new Dictionary<int, MaterialsCaptions>();
            AllFields = new List<MetaReportFieldBase>();
            InitializeMetareportData();
            _prefill = NetworkViewModel.GetCurrentNetworkReportEntries(Task, this, Context.DestinationStatus);
        }



        /// <summary>
        /// Order matters: base initialization first, then the material-dialog hook, then a full
        /// revalidation. Wiring each field's Revalidate callback is queued to the UI through
        /// PostponeExecuteInUI rather than done here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            CheckMaterialsDialogs();
            RevalidateAllFields();
            MApplication.Instance.PostponeExecuteInUI(AddValidation, null);
        }

        /// <summary>
        /// Hook for subclasses; empty in the base class.
        /// </summary>
        public virtual void CheckMaterialsDialogs()
        {
        }

        #region Parser

        /// <summary>
        /// Holds one caption per language suffix: it, de, en and fr.
        /// </summary>
        public class MaterialsCaptions {
            public string Caption_it { get; set; }
            public string Caption_de { get; set; }
            public string Caption_en { get; set; }
            public string Caption_fr { get; set; }
        }

        /// <summary>
        /// Returns early when the configuration or its screen list is null, leaving all collections
        /// empty and RootScreen null.
        /// </summary>
        private void InitializeMetareportData()
        {
            Logger.info("MR: Create Metareport: [ " + (MetareportConfiguration == null ? "Null definition.Wrong role configuration?" : MetareportConfiguration.MetareportName) + "] " + TaskReport.Name);

            if (MetareportConfiguration == null || MetareportConfiguration.ScreenList == null)
                return;

            Logger.info("MR: " + MetareportConfiguration.MetareportDescription + " : " + (MetareportConfiguration.ScreenList == null ? "Null screen list.Wrong role configuration?" : MetareportConfiguration.ScreenList.Count + " Screens"));
            foreach (var metaReportScreen in MetareportConfiguration.ScreenList)
            {
                Logger.info("\tMR: Create Screen: [" + (metaReportScreen == null ? "Null definition for screen " : metaReportScreen.Name + "( Hidden : " + metaReportScreen.Hidden + ")] "));
                // A view model is created for every entry, but it is registered and filled only
                // when the screen definition is non-null.
                var screenViewModel = new MetaReportScreenViewModel(this) { MMetaReportScreen = metaReportScreen };
                if (metaReportScreen != null)
                {
                    if (metaReportScreen.Hidden)
                    {
                        HiddenScreens.Add(screenViewModel);
                        // A duplicate hidden screen name throws here and stops construction.
                        HiddenScreensDictionary.Add(metaReportScreen.Name, screenViewModel);
                    }
                    else
                    {
                        Screens.Add(screenViewModel);
                        if (RootScreen == null)
                        {
                            RootScreen = screenViewModel;
                        }
                    }

                    AllScreens.Add(screenViewModel);

                    // Each field is built by type, then linked to its screen and definition, then
                    // added both to AllFields and to the screen's own list.
                    foreach (var metaReportField in metaReportScreen.FieldList)
                    {
                        MetaReportFieldBase fieldModel = null;

                        fieldModel = BuildMetaReportFieldBase(metaReportField, Task, TaskReport.Name);

                        fieldModel.Screen = screenViewModel;

                        fieldModel.MMetaReportField = metaReportField;
                        
                        AllFields.Add(fieldModel);
                        screenViewModel.Fields.Add(fieldModel);

                        // Fields with a dialog expression get a dialog created once per unique
                        // name; empty unique names create nothing.
                        if (!string.IsNullOrEmpty(metaReportField.DialogExpression))
                        {
                            // Gets the dialog parameters if any
                            DialogExpInfo info = MetaReportDialogExpParser.GetDialogInfo(metaReportField.DialogExpression, fieldModel);
                            string uniqueName = info.DialogUniqueName;
                            Logger.info("\t\t\t\t\t\t Dialog Unique Name: " + uniqueName);
                            if (!string.IsNullOrEmpty(uniqueName) && !DialogDictionary.ContainsKey(uniqueName))
                            {
                                BaseMetaReportDialog metaReportDialog = GetMetaReportDialog(fieldModel, info, Report);
                                // The `is` test is false for null, so a failed dialog creation
                                // never reaches MaterialDialogsDictionary.
                                if (metaReportDialog is IMaterialDialog) 
                                {
                                    MaterialDialogsDictionary.Add(fieldModel, metaReportDialog as IMaterialDialog);
                                }

                                if (metaReportDialog != null)
                                {
                                    // An inline dialog's summary becomes the field's RenderModel;
                                    // a non-inline dialog is only logged here and appears later
                                    // through ActiveDialogs.
                                    if (metaReportDialog.InlineView)
                                    {
                                        Logger.info("\t\t\t\t\t\t Dialog Found: " + metaReportDialog.Name + " Inline");
                                        fieldModel.RenderModel = metaReportDialog.SummaryVm;
                                    }
                                    else 
                                    {
                                        Logger.info("\t\t\t\t\t\t Dialog Found: " + metaReportDialog.Name);
                                    }
                                    DialogDictionary.Add(uniqueName, metaReportDialog);
                                }
                            }
                        }
                    }
                    // Summaries are computed only after the screen's whole field list is filled.
                    screenViewModel.ComputeSummaries();
                }
            }

            // First validation pass, run before the prefill is loaded; Initialize runs another.
            RevalidateAllFields();
        }

        /// <summary>
        /// Maps the type string to a field class with an exact, case-sensitive switch; any
        /// unmatched type, null included, yields a LabelMetaReportField. For example,
        /// "WORK_TIME_REMOTE" gives a TimeMetaReportField carrying the task. Only the time fields
        /// receive the task, and only the two combo kinds receive the report name. The caller sets
        /// Screen and MMetaReportField afterwards.
        /// </summary>
        public static MetaReportFieldBase BuildMetaReportFieldBase(MMetaReportField fld, MTask Task, string reportName)
        {
            // The SQL default and reference values are logged only when they differ from the
            // values logged before them.
            Logger.info("\t\tMR: Field: [" + fld.Name + "] " + fld.Type + " : " + fld.DefaultValue + " " + (fld.DefaultSqlValue != fld.DefaultValue ? fld.DefaultSqlValue : "") + " " + (fld.ReferenceValue != fld.DefaultSqlValue || fld.ReferenceValue != fld.DefaultValue ? fld.ReferenceValue : "") + "< " + fld.MandatoryExpression + " >");

            if (!fld.RegularExpression.IsNullOrEmpty())
            {
                Logger.info("\t\t\t\t\t\t Regular Expression: " + fld.RegularExpression);
            }

            if (!fld.DialogExpression.IsNullOrEmpty())
            {
                Logger.info("\t\t\t\t\t\t Dialog Expression: " + fld.DialogExpression);
            }

            if (!fld.Range.IsNullOrEmpty())
            {
                Logger.info("\t\t\t\t\t\t Range: " + fld.Range);
            }

            MetaReportFieldBase fieldModel;

            switch (fld.Type)
            {
                case "DATE":
                    fieldModel = new DateMetaReportField();
                    break;
                case "URL":
                    fieldModel = new UrlMetaReportField();
                    break;
                case "WORK_TIME":
                case "WORK_TIME_ONSITE":
                case "WORK_TIME_REMOTE":
                case "PREPARATION_TIME":
                case "TRAVEL_TIME":
                    fieldModel = new TimeMetaReportField() { Task = Task };
                    break;
                case "TEXT_HIDDEN":
                case "INFOBOX":
                    fieldModel = new InfoBoxMetaReportField();
                    break;
                case "TEXT":
                    fieldModel = new TextboxMetaReportField();
                    break;
                case "TEXT_AREA_L":
                case "TEXT_AREA_M":
                case "TEXT_AREA_S":
                    fieldModel = new TextareaMetaReportField();
                    break;
                case "3CHECKBOX":
                    fieldModel = new ThreeStateCheckboxMetaReportField();
                    break;
                case "NUMERIC":
                    fieldModel = new NumericMetaReportField();
                    break;
                case "NUMERICREF":
                    fieldModel = new NumericRefMetaReportField();
                    break;
                case "NUMERIC_COMBO":
                case "COMBOBOX":
                    fieldModel = new ComboBoxMetaReportField() { ReportName = reportName };
                    break;
                case "2CHECKBOX":
                    fieldModel = new TwoStateCheckBoxMetareportField();
                    break;
                case "3CHECKBOXWTEXT":
                    fieldModel = new ThreeStateCheckboxWithTextMetaReportField();
                    break;
                case "CHECKBOX":
                    fieldModel = new CheckboxMetaReportField();
                    break;               
                case "LINK":
                    fieldModel = new LinkMetaReportField();
                    break;
                case "COMBOWTEXT":
                    fieldModel = new ComboBoxWithTextMetaReportField() { ReportName = reportName };
                    break;
                case "COMBOBOXSQL":
                    fieldModel = new SqlLovComboBoxMetaReportField();
                    break;
                // Labels never enter the validation dictionary in RevalidateAllFields, so they are
                // never disabled or validated there.
                default:
                    fieldModel = new LabelMetaReportField();
                    break;
            }

            return fieldModel;
        }


        /// <summary>
        /// Gives every field, reachable or not, the full revalidation as its callback, so a field
        /// that triggers Revalidate reruns the whole pass.
        /// </summary>
        private void AddValidation()
        {
            foreach (MetaReportFieldBase aboutMrField in AllFields)
            {
                aboutMrField.Revalidate = RevalidateAllFields;
            }
        }




        /// <summary>
        /// The view-model factory picks the dialog by name and parameter and may return null. When
        /// it succeeds, the dialog gets both summary flags from the field definition and a back
        /// reference to this report.
        /// </summary>
        private BaseMetaReportDialog GetMetaReportDialog(MetaReportFieldBase field, DialogExpInfo info, MReport taskReport)
        {
            BaseMetaReportDialog metaReportDialog = MLApplication.MLInstance.MLViewModelFactory.CreateDialogViewModel(Context, field, info.DialogName, info.DialogParameter);
            if (metaReportDialog != null)
            {
                metaReportDialog.CustomerSummary = field.MMetaReportField.CutomerSummary;
                metaReportDialog.InternalSummary = field.MMetaReportField.Summary;
                metaReportDialog.MetareportViewModel = this;

            }
            return metaReportDialog;
        }

        #endregion Parser
        /// <summary>
        /// Rebuilds the whole validation state in four ordered stages. First, fields of reachable
        /// screens are collected by name: the first field with a name wins, later ones are logged
        /// and skipped, links are set aside, and labels are left out. Second, fulfilled active
        /// dialogs receive the name map. Third, each collected field gets its disabled, dialog,
        /// format and mandatory checks. Fourth, links are checked against their hidden screens.
        /// Finally, the two summary views are switched on or off.
        /// </summary>
        public void RevalidateAllFields()
        {
            bool customerSummaryRequired = false;

            bool internalSummaryRequired = false;

            Dictionary<string, MetaReportFieldBase> metaReportFieldDictionary = new Dictionary<string, MetaReportFieldBase>();

            List<LinkMetaReportField> links = new List<LinkMetaReportField>();

            // Reachability is decided again in each pass, so showing or hiding a screen changes
            // which fields are checked.
            foreach (MetaReportScreenViewModel screenViewModel in AllScreens)
            {
                if (!screenViewModel.IsReachable(this))
                    continue;

                foreach (MetaReportFieldBase field in screenViewModel.Fields)
                {
                    MetaReportFieldBase f = null;
                    // Duplicates are matched by Name across screens; the skipped field keeps
                    // whatever Validated value it had before.
                    if (metaReportFieldDictionary.TryGetValue(field.MMetaReportField.Name, out f)) {
                        Logger.error("Field " + field.MMetaReportField.Name + " " + field.MMetaReportField.ScreenName + " already present in screen " + f.Screen.MMetaReportScreen.Name);
                        continue;
                    }
                    // Links enter the dictionary but skip the summary flags, so they never turn on
                    // a summary view.
                    var link = field as LinkMetaReportField;
                    if (link != null)
                    {
                        links.Add(link);
                        metaReportFieldDictionary.Add(field.MMetaReportField.Name, field);
                        continue;
                    }

                    if (!(field is LabelMetaReportField))
                    {
                        metaReportFieldDictionary.Add(field.MMetaReportField.Name, field);
                    }

                    // Labels still count here, so a label with Summary or CutomerSummary set turns
                    // on the matching view.
                    internalSummaryRequired |= field.MMetaReportField.Summary;
                    customerSummaryRequired |= field.MMetaReportField.CutomerSummary;
                }
            }

            // GetActiveDialogs also sets the disabled and dialog flags as it runs; the loop below
            // then sets them again after the dialogs have received the name map.
            var dialogs = GetActiveDialogs(metaReportFieldDictionary);
            foreach (var dialog in dialogs)
            {
                if (dialog.FulFilled)
                {
                    SetupCustomDialogsFields(dialog, metaReportFieldDictionary);
                }
            }

            foreach (MetaReportFieldBase field in metaReportFieldDictionary.Values)
            {
                // "false" or "{this=false}" (any case) means never disabled and skips the parser;
                // "true" or "{this=true}" disables without parsing; any other expression is
                // evaluated against the name map. A disabled field counts as validated.
                if (!("false".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase) || "{this=false}".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase)))
                    if ("true".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase) || "{this=true}".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase) 
                        || new MetaReportExpParser(field.MMetaReportField.Name, field.MMetaReportField.DisableExpression, metaReportFieldDictionary).IsMatching())
                    {
                        field.Disabled = true;
                        field.Validated = true;
                        continue;
                    }

                field.Disabled = false;

                // When the dialog condition holds, the field is valid only if its dialog exists
                // and is fulfilled; an unfulfilled one skips the format and mandatory checks and
                // stays invalid. When the condition fails, the field is checked normally.
                if (!string.IsNullOrEmpty(field.MMetaReportField.DialogExpression))
                {
                    DialogExpInfo info = MetaReportDialogExpParser.GetInfo(field, field.MMetaReportField.DialogExpression);
                    string uniqueName = info.DialogUniqueName;
                    if (info.ConditionTrue)
                    {
                        BaseMetaReportDialog dialog;
                        DialogDictionary.TryGetValue(uniqueName, out dialog);

                        field.Dialog = dialog;
                        field.DialogActive = true;
                        field.Validated = dialog != null && dialog.FulFilled;
                        if (!field.Validated)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        field.DialogActive = false;
                    }
                }
                


                // Link fields are in the dictionary too, so this also sets link.Disabled and a
                // first Validated value that the link loop below then replaces.
                bool validated = field.IsValidFormat() && evaluateManadatoryExpression(field, metaReportFieldDictionary);
                field.Validated = validated;
            }


            // Links run last because the cascade reads the Validated values that the loop above
            // has just set on the linked screen's fields.
            foreach (var link in links)
            {
                try
                {
                    var validated = evaluateManadatoryExpression(link, metaReportFieldDictionary);
                    if (validated && !link.Disabled)
                    {
                        validated = validateLinkCascade(link);
                    }
                    // A disabled link is valid whatever the cascade says.
                    link.Validated = validated || link.Disabled;
                }
                catch (Exception e)
                {
                    MApplication.Instance.ShowMessage("Configuration error", e.Message);
                }
            }

            // The menu is refreshed only when a summary view changes from null to a page;
            // switching one off does not refresh the menu.
            bool updateMenu = false;
            if (internalSummaryRequired)
            {
                if (InternalSummaryView == null)
                {
                    updateMenu = true;
                }
                InternalSummaryView = InternalSummaryViewPage;
            }
            else
            {
                InternalSummaryView = null;
            }

            if (customerSummaryRequired)
            {
                if (SummaryView == null)
                {
                    updateMenu = true;
                }
                SummaryView = SummaryViewPage;
            }
            else
            {
                SummaryView = null;
            }
            if (updateMenu)
                UpdateMenuVisibility(false, true);

        }

        /// <summary>
        /// Returns the list of active dialogs 
        /// </summary>
        /// <param name="tmpMetaReportFieldDictionary">the temporary list</param>
        /// <returns></returns>
        private List<BaseMetaReportDialog> GetActiveDialogs(Dictionary<string, MetaReportFieldBase> tmpMetaReportFieldDictionary)
        {

            // Every field that passes the disable and dialog checks is added only if its dialog
            // condition holds and its dialog exists and is fulfilled. Unfulfilled ones hit the
            // continue, and false conditions leave DialogActive false, so each dialog appears
            // once.
            List<BaseMetaReportDialog> dialogs = new List<BaseMetaReportDialog>();
            foreach (MetaReportFieldBase field in tmpMetaReportFieldDictionary.Values)
            {
                if (!("false".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase) || "{this=false}".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase)))
                    if ("true".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase) || "{this=true}".Equals(field.MMetaReportField.DisableExpression, StringComparison.OrdinalIgnoreCase)
                        || new MetaReportExpParser(field.MMetaReportField.Name, field.MMetaReportField.DisableExpression, tmpMetaReportFieldDictionary).IsMatching())
                    {
                        field.Disabled = true;
                        field.Validated = true;
                        continue;
                    }

                field.Disabled = false;
                if (!string.IsNullOrEmpty(field.MMetaReportField.DialogExpression))
                {
                    DialogExpInfo info = MetaReportDialogExpParser.GetInfo(field, field.MMetaReportField.DialogExpression);
                    string uniqueName = info.DialogUniqueName;
                    if (info.ConditionTrue)
                    {
                        BaseMetaReportDialog dialog;
                        DialogDictionary.TryGetValue(uniqueName, out dialog);

                        field.Dialog = dialog;
                        field.DialogActive = true;
                        field.Validated = dialog != null && dialog.FulFilled;
                        if (!field.Validated)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        field.DialogActive = false;
                    }

                    if (field.DialogActive && !dialogs.Contains(field.Dialog)) { 
                        dialogs.Add(field.Dialog); 
                    }
                }
            }


            return dialogs;
        }

        /// <summary>
        /// Starts from the format check and fails only a mandatory field that is empty. With
        /// "false" or "{this=false}", the result is just the format check, so an empty field
        /// passes. With "true" or "{this=true}" and a valid format, an empty field fails. Any other
        /// expression decides through the parser. A thrown exception shows a configuration message
        /// and returns the value reached so far, which is false if IsValidFormat itself threw.
        /// </summary>
        private bool evaluateManadatoryExpression(MetaReportFieldBase field, Dictionary<string, MetaReportFieldBase> tmpMetaReportFieldDictionary)
        {
            bool validated = false;
            try
            {
                validated = field.IsValidFormat();
                if (!("false".Equals(field.MMetaReportField.MandatoryExpression, StringComparison.OrdinalIgnoreCase) || "{this=false}".Equals(field.MMetaReportField.MandatoryExpression, StringComparison.OrdinalIgnoreCase)))
                    if ((validated && ("true".Equals(field.MMetaReportField.MandatoryExpression, StringComparison.OrdinalIgnoreCase) || "{this=true}".Equals(field.MMetaReportField.MandatoryExpression, StringComparison.OrdinalIgnoreCase)))
                        || new MetaReportExpParser(field.MMetaReportField.Name, field.MMetaReportField.MandatoryExpression, tmpMetaReportFieldDictionary).IsMatching())
                    {
                        if (field.IsEmpty())
                        {
                            validated = false;
                        }
                    }
            }
            catch (Exception e)
            {
                MApplication.Instance.ShowMessage("Configuration error", e.Message);
            }
            return validated;
        }

        /// <summary>
        /// Walks the hidden screen named by the link's DefaultValue and requires every field there
        /// to be validated, following nested links recursively. Disabled or empty links, and
        /// unknown screen names, count as valid. Reaching a screen already on the current link path
        /// throws to stop endless recursion.
        /// </summary>
        private bool validateLinkCascade(LinkMetaReportField link, HashSet<MetaReportScreenViewModel> path = null)
        {
            // The early return happens before the screen lookup, so an empty link never needs its
            // target to exist.
            if (link.Disabled || link.IsEmpty())
            {
                return true;
            }

            MetaReportScreenViewModel screen = null;
            if (!HiddenScreensDictionary.TryGetValue(link.MMetaReportField.DefaultValue, out screen))
            {
                Logger.error("Metareport screen " + link.MMetaReportField.DefaultValue + " not found in metareport screens definition");
                return true;
            }
            // The outer call starts an empty path; a screen already on the path means the links
            // loop back.
            path = path ?? new HashSet<MetaReportScreenViewModel>();
            // For example, if link screen B holds a link to A and A holds a link back to B, the
            // path becomes {B, A} and adding B again throws.
            if (!path.Add(screen))
            {
                throw new Exception("Cycle detected on screen " + screen.MMetaReportScreen.Name);
            }

            // Nested links recurse with the shared path; every other field must already be
            // Validated, labels included, whose flag this pass does not set.
            foreach (var field in screen.Fields)
            {
                var l = field as LinkMetaReportField;
                if (l != null)
                {
                    if (validateLinkCascade(l, path))
                        continue;
                    return false;
                }
                if (!field.Validated)
                    return false;
            }

            // Removing the screen after success lets two sibling links point at the same screen
            // without counting as a cycle; only screens on the current chain do.
            path.Remove(screen);
            return true;
        }

        /// <summary>
        /// Passes the <paramref name="tmpMetaReportFieldDictionary"/> search list to the dialog.
        /// </summary>
        /// <param name="dialog"></param>
        /// <param name="tmpMetaReportFieldDictionary"></param>
        protected virtual void SetupCustomDialogsFields(BaseMetaReportDialog dialog, Dictionary<string, MetaReportFieldBase> tmpMetaReportFieldDictionary)
        {
            // The dictionary is rebuilt on each revalidation, so the dialog receives a fresh name
            // map every time.
            dialog.SetAdditionalEntries(tmpMetaReportFieldDictionary);
        }

        /// <summary>
        /// Used for the new Metareport generation.
        /// </summary>
        /// <param name="report"></param>
        protected override void FillDefaultReportEntries(MReport report)
        {
            // A new report uses the network entries plus any AddToPrefill values.
            Prefill(report, _prefill);
        }

        /// <summary>
        /// Used for existing Metareports.
        /// </summary>
        /// <param name="report"></param>
        protected override void InitializeFromReport(MReport report)
        {
            // An existing report is loaded from its entries only, with no prefill values.
            Prefill(report, null);
        }

        private void Prefill(MReport report, Dictionary<string, object> prefill)
        {
            // Entries are keyed by field name joined with field id; the indexer lets a later entry
            // with the same key replace an earlier one.
            Dictionary<string, MReportEntry> entries = new Dictionary<string, MReportEntry>();
            foreach (MReportEntry entry in report.Entries)
            {
                try
                {
                    entries[entry.Fieldname + entry.FieldId] = entry;
                }
                catch (Exception)
                {
                    //this is not a problem
                }
            }

            // Every screen is initialized, including ones not reachable now, so values are in
            // place if they become reachable.
            foreach (MetaReportScreenViewModel screen in AllScreens)
            {
                screen.InitializeFromReport(entries, prefill);
            }

            foreach (KeyValuePair<string, BaseMetaReportDialog> keyValuePair in DialogDictionary)
            {
                // Each dialog gets its prefill before its Initialize call.
                keyValuePair.Value.SetPrefilledValues(prefill);
                keyValuePair.Value.Initialize();
            }

        }

        /// <summary>
        /// Copies the old entries before clearing them, because dialogs compare their fulfilled
        /// state and check strings against the previous contents. Only reachable screens write
        /// entries, and dialogs in the middle of an abort are skipped.
        /// </summary>
        protected override void SaveReport()
        {
            var oldReportEntries = new List<MReportEntry>(TaskReport.Entries);
            TaskReport.Entries.Clear();


            foreach (MetaReportScreenViewModel screen in AllScreens)
            {
                if (screen.IsReachable(this))
                {
                    screen.SaveReport(TaskReport);
                }           
            }

            // Now handle the Save of Dialogs
            bool changed = false;
            foreach (var dlg in DialogDictionary)
            {
                if (!dlg.Value.AbortInProgress)
                {
                    var wasPresent = dlg.Value.IsFulFilledInReport(oldReportEntries);

                    try
                    {
                        dlg.Value.SaveReportDialog();
                        // If a dialog was fulfilled before and its check string changes after
                        // saving, its DIALOG_FULFILLED entries are removed and FulFilled is reset,
                        // so the dialog must be confirmed again.
                        if (wasPresent && dlg.Value.FulFilled)
                        {
                            string oldCheck = dlg.Value.CheckString(oldReportEntries);
                            string newCheck = dlg.Value.CheckString(TaskReport.Entries);
                            if (oldCheck != newCheck)
                            {
                                TaskReport.Entries.RemoveAll(e => dlg.Value.Name.Equals(e.DialogName) && "DIALOG_FULFILLED".Equals(e.Fieldname));
                                dlg.Value.FulFilled = false;
                                changed = true;
                            }
                        }
                    }
                    catch (SilentException) 
                    {
                    }
                }
            }

            // Reruns validation so that fields tied to a reset dialog become invalid.
            if (changed)
                RevalidateAllFields();
        }

        /// <summary>
        /// Walks reachable screens in order and stops at the first field that is not validated, or
        /// the first active dialog that is not fulfilled, with a message. Only when all pass does
        /// the work-time warning run, and that warning never blocks the result.
        /// </summary>
        protected override bool CheckReport()
        {
            foreach (MetaReportScreenViewModel screen in AllScreens)
            {
                if (screen.IsReachable(this))
                {
                    foreach (MetaReportFieldBase field in screen.Fields)
                    {
                        if (!field.Validated)
                        {
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MetareportConsistencyField", "You have to fill the <{0}> Some mandatory fields are not filled({1})", MetareportConfiguration.MetareportName, field.MMetaReportField.Name));
                            return false;
                        }

                        if (field.DialogActive)
                        {
                            BaseMetaReportDialog dlg = field.Dialog;
                            if (dlg != null && !dlg.FulFilled)
                            {
                                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MetareportConsistencyDialog", "You have to fill the <{0}> Some mandatory fields are not filled", dlg.Name), EvviRel.AppBase.MessageType.Info);
                                return false;
                            }
                        }
                    }
                }
            }

            WarnForWorkTimes();
            return true;
        }

        public override string GetStackmark()
        {
            // Needs RootScreen, which stays null when no visible screen is configured.
            return this.RootScreen.MMetaReportScreen.Name;
        }

        protected override EventResult OnCancel(MEvent ev)
        {
            // discard all dialogs
            foreach (var dlg in DialogDictionary)
            {
                // All dialogs are aborted before the base cancel handling runs.
                dlg.Value.AbortDialog();
            }

            return base.OnCancel(ev);
        }


        protected override void ConfirmAndBack()
        {
            // On the first call, an empty second signature is created and the signature view
            // opens. Because Signature2 is then non-null, the next call carries on with the save.
            if (SeSignatureRequired && Report.Signature2 == null)
            {
                Report.Signature2 = new MSignature();
                OpenSeSignatureView("");
                return;
            }

            // Entries are rebuilt from scratch: reachable screens and the fulfilled dialogs of
            // their active fields. No check-string comparison is done, unlike SaveReport.
            TaskReport.Entries.Clear();


            foreach (MetaReportScreenViewModel screen in AllScreens)
            {
                if (!screen.IsReachable(this))
                {
                    continue;
                }

                screen.SaveReport(TaskReport);

                foreach (MetaReportFieldBase field in screen.Fields)
                {
                    if (field.DialogActive)
                    {
                        BaseMetaReportDialog dlg = field.Dialog;
                        if (dlg != null)
                        {
                            if (dlg.FulFilled)
                            {
                                dlg.SaveReportDialog();
                            }
                        }
                    }
                }
            }
            // The subclass hook runs after all entries are written and before the signature is
            // stored and the report is marked fulfilled.
            addAdditionalReportInfo();

            // Some special handling currently for the signature field is required since there is currently 
            // no generic way to handle imnage/binary data in meta report fields.
            if( SignatureVm != null)
            {
                SignatureVm.Store();
            }

            MLApplication.MLInstance.ReportManager.ReportFullFilled(Context);
            NotifyReportDone();
        }

        /// <summary>
        /// To be overridden by metareports if additional information has to be added to the report object before storing and sending it.
        /// </summary>
        protected virtual void addAdditionalReportInfo()
        {
        }

        /// <summary>
        /// Returns false without navigating for an unknown name. Detaching before attaching keeps a
        /// handler from being registered twice when the same dialog is opened again. The network id
        /// is set only on material dialogs.
        /// </summary>
        public bool OpenDialog(string name, EventHandler<EventArgs> onDialogDoneHandler, int? networkId)
        {
            BaseMetaReportDialog dialog = null;
            if (DialogDictionary.TryGetValue(name, out dialog)) {
                Logger.info("Metareport: Opening dialog " + name);
                dialog.OnReportDone -= onDialogDoneHandler;
                dialog.OnReportDone += onDialogDoneHandler;
                if (dialog is IMaterialDialog) {
                    (dialog as IMaterialDialog).NetworkId = networkId;
                }
                XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(dialog.ViewName, dialog, null, dialog.GetStackmark());
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching field in screen order among reachable screens, or null. The
        /// match uses string.Equals on Name, or on InternalName when internalname is true.
        /// </summary>
        public MetaReportFieldBase GetActiveFieldByName(string name, bool internalname = false)
        {
            foreach (var field in AllScreens
                .Where(screen => screen.IsReachable(this))
                .SelectMany(screen => screen.Fields, (screen, field) => new { screen, field })
                .Where(a => internalname ? (a.field.MMetaReportField.InternalName.Equals(name)) : (a.field.MMetaReportField.Name.Equals(name)))
                .Select(a => a.field))
            {
                return field;
            }
            return null;
        }

        /// <summary>
        /// Includes labels and links, unlike the validation dictionary, and keeps fields whose
        /// names are repeated.
        /// </summary>
        public List<MetaReportFieldBase> GetActiveFields()  {
            return AllScreens
                .Where(screen => screen.IsReachable(this)) 
                .SelectMany(screen => screen.Fields)
                .ToList();
        }

        /// <summary>
        /// Lists the fulfilled dialogs of active fields on reachable screens, with no
        /// de-duplication, so a dialog shared by two fields appears twice.
        /// </summary>
        public List<BaseMetaReportDialog> GetActiveAdialogs()
        {
            return AllScreens
                .Where(screen => screen.IsReachable(this))
                .SelectMany(screen => screen.Fields, (screen, field) => new { screen, field })
                .Where(a => (a.field.DialogActive))
                .Where(a => (a.field.Dialog != null))
                .Where(a => (a.field.Dialog.FulFilled))
                .Select(a => a.field.Dialog)
                .ToList();
        }

        /// <summary>
        /// First field on a reachable screen whose Type equals the string exactly, or null.
        /// </summary>
        public MetaReportFieldBase GetActiveFieldByType(string type)
        {
            foreach (var field in AllScreens
                .Where(screen => screen.IsReachable(this))
                .SelectMany(screen => screen.Fields, (screen, field) => new { screen, field })
                .Where(a => a.field.MMetaReportField.Type.Equals(type))
                .Select(a => a.field))
            {
                return field;
            }
            return null;
        }

        /// <summary>
        /// Null, the base value, turns off the work-time warning; so does any value of zero or
        /// less.
        /// </summary>
        public virtual int? GetMaxReportableWorkTime()
        {
            return null;
        }

     
        /// <summary>
        /// Adds the first WORK_TIME field and the first TRAVEL_TIME field as whole numbers and
        /// warns if the sum is over the limit. With a limit of 480, work "400" and travel "90", the
        /// sum is 490, so the warning shows. Other time types such as WORK_TIME_ONSITE are not
        /// counted.
        /// </summary>
        public virtual void WarnForWorkTimes() {
            var maxTime = GetMaxReportableWorkTime();
            if (!maxTime.HasValue || maxTime <= 0)
            {
                return;
            }
            int sum = 0;
            var wf = GetActiveFieldByType("WORK_TIME");
            if (wf != null)
            {
                var sv = wf.GetFieldValue();
                if (!sv.IsNullOrEmpty())
                {
                    try
                    {
                        // An empty or unparsable work time leaves the sum at 0.
                        sum = int.Parse(sv);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            var tf = GetActiveFieldByType("TRAVEL_TIME");
            if (tf != null)
            {
                var sv = tf.GetFieldValue();
                if (!sv.IsNullOrEmpty())
                {
                    try
                    {
                        // An empty or unparsable travel time leaves the sum unchanged.
                        sum += int.Parse(sv);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The warning is informational only; CheckReport still returns true.
            if (sum > maxTime)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MetareportViewModel.TimeWarningConsistency", "Actung! Mehr als {0} Minuten Zeit eingetragen (Arbeits- und Reisezeit)", maxTime), EvviRel.AppBase.MessageType.Info);
            }
        }

        #endregion Methods
    }
}
