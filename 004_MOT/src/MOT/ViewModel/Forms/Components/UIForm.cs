/*
 * Wraps a form model as a set of screens and fans each operation out over them: read-only mode,
 * submitting, resetting, validation, building UI elements and applying the results of a store
 * request. The constructor registers extra datasets with the script tasks before it builds the
 * screens, then runs the init script and finally the handler's post-init hook, so the scripts can
 * already see the datasets and screens. Store results are matched to fields and tables by field
 * name, with table column results picked per row index, and the trigger script runs once after all
 * of them are applied. Subscribing a table attaches its row-change listener and records the
 * listener's function name with the script tasks, and unsubscribing undoes both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;
using MOT.Managers.Form;

namespace MOT.ViewModel.Forms.Components
{
    public partial class UIForm : BindableBase
    {



        /// <summary>
        /// Stays empty when the model has no screens, because the constructor returns before
        /// AddScreens.
        /// </summary>
        public ObservableCollection<UIScreen> Screens { get; set; } = new ObservableCollection<UIScreen>();

        public MForm Form { get; set; }
        public FormContext FormCtx { get; set; }

        public Dictionary<String, UIField.IFieldChanged> ChangedListener { get; set; } = new Dictionary<string, UIField.IFieldChanged>();


        public FormHandler FormHandler { get; internal set; }
        public UIForm(FormContext context, MForm f, FormHandler fh, Dictionary<String, object> additionalAdapters)
        {
            FormHandler = fh;
            FormCtx = context;

            Form = f;
            // Without screens the constructor stops here: no datasets are registered, no init
            // script runs and InitFormPost is not called, so every fan-out method below does
            // nothing.
            if (f.Screens == null)
            {
                return;
            }
            //Additional Datasets
            if (additionalAdapters != null)
            {
                // Datasets are registered under their key before the screens and the init script
                // exist, so both can look them up.
                foreach (var ds in additionalAdapters)
                {
                    FormCtx.jsTasks.AddDataSetInstance(ds.Key, ds.Value);
                }

            }

            AddScreens();
            // The init script runs only after all screens are built, and the handler's post-init
            // hook runs after the script.
            FormCtx.js.ExecuteInitScript();
            if (fh != null)
            {
                fh.InitFormPost();
            }

        }

        public void MakeReadOnly()
        {
            if (Screens == null)
            {
                return;
            }
            foreach (var screen in Screens)
            {
                screen.MakeReadOnly();
            }
        }

        /// <summary>True when any screen submitted a change.</summary>
        public bool SubmitFields()
        {
            // Uses |= rather than a short-circuit so every screen submits even after an earlier
            // one reported a change; for screens returning true then false, both submit and the
            // result is true.
            bool submitted = false;
            foreach (var screen in Screens)
            {
                submitted |= screen.SubmitFields();
            }
            return submitted;
        }

        public void Reset()
        {
            foreach (var screen in Screens)
            {
                screen.Reset();
            }
        }

        public bool IsFormReadOnly()
        {
            return Form.Readonly;
        }


        public BaseElement GetFormFieldElement(List<UIFormFieldType> allFieldTypes)
        {
            var elements = new VerticalPanel();

            foreach (var field in this.Screens)
            {
                var fieldElements = field.GetFormFieldElement(allFieldTypes);
                if(fieldElements != null)
                {
                    elements.AddChild(fieldElements);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns false at the first invalid field or table, checking each screen's fields before
        /// its tables; a form with no screens counts as valid.
        /// </summary>
        public bool CheckIsValid()
        {
            foreach (var screen in Screens)
            {
                foreach (var f in screen.Fields)
                {
                    var isValid = f.CheckValid();
                    if (!isValid)
                    {
                        return false;
                    }
                }
                foreach (var table in screen.Tables)
                {
                    if (!table.CheckValid())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public UIXTabPanel ScreensUI()
        {
            // A null Screens collection gives an empty panel, and screens whose ScreenUI returns
            // null are dropped, so there is one tab per screen that produced UI.
            var ctrls = Screens.OrEmptyIfNull()
                               .Select(x => x.ScreenUI())
                               .Where(x=>x!= null)
                               .Cast<BaseElement>()
                               .ToArray();

            var tabPanel = new UIXTabPanel(ctrls);
            return tabPanel;
        }




        public void PostStoreForm(MStoreFormDataResponse res)
        {
            if (res == null)
            {
                throw new ArgumentException(null, nameof(res));
            }

            // Every field and table receives the results that match its name; the trigger script
            // runs once, after all results are applied.
            foreach (var screen in this.Screens)
            {
                foreach (var uiField in screen.Fields)
                {
                    MatchAndPostFormFldStoreResult(uiField, res.Fields);
                }
                foreach (var uiTable in screen.Tables)
                {
                    MatchAndPostFormTableStoreResult(uiTable, res.Tables);
                }

            }
            this.JsCtx.ExecuteTriggerScript();
        }
        /// <summary>
        /// An index of -1 marks a top-level field; a row index selects that row's part of a column
        /// result through ResultForTableField. Several results with the same name are each posted
        /// in turn, and a null list posts nothing.
        /// </summary>
        protected void MatchAndPostFormFldStoreResult(UIFieldBase uiField, List<MStoreFormDataFieldResponse> fldStoreResults, int index = -1)
        {
            var fieldRes = fldStoreResults.OrEmptyIfNull().Where(x => { return x.Name == uiField.Field.FieldName; });
            foreach (var frs in fieldRes)
            {
                if (index >= 0)
                {
                    uiField.PostStoreForm(frs.ResultForTableField(index));
                }
                else
                {
                    uiField.PostStoreForm(frs);
                }
            }
        }

        protected void MatchAndPostFormTableStoreResult(UITable uiTable, List<MStoreFormDataTableResponse> tblStoreResults)
        {
            // Each table result with this table's name is applied to every row; for example, row
            // 2's column A receives ResultForTableField(2) of the column result named A.
            var fieldRes = tblStoreResults.OrEmptyIfNull().Where(x => { return x.Name == uiTable.Field.FieldName; });

            foreach (var tbsr in fieldRes)
            {
                //just Fillrows
                foreach (var uiRow in uiTable.Rows)
                {
                    foreach (var uiColumn in uiRow.ColumnValues.OrEmptyIfNull())
                    {
                        MatchAndPostFormFldStoreResult(uiColumn, tbsr.Columns, uiRow.Index);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses SubscribeDateSetChange; when no row context is found for the order and table,
        /// nothing is removed.
        /// </summary>
        internal void UnSubscribeDateSetChange(string auftrag, UITable uiTable)
        {
            var jsRow = JsCtx.findTableRow(auftrag, uiTable);
            if (jsRow != null)
            {
                jsRow.OnRowChange -= uiTable.DataSetChange;
                FormCtx.jsTasks.RemoveDeactivatedListener(jsRow.onRowchangedFunctionName);
            }
        }

        /// <summary>
        /// Returns the dataset found for the order, or null when there are no script tasks or no
        /// match; the row-change listener is attached only when a row context is found.
        /// </summary>
        internal DatasetJsonProxy SubscribeDateSetChange(string auftrag, UITable uiTable)
        {
            DatasetJsonProxy json = null;
            if (FormCtx.jsTasks != null)
            {
                json = FormCtx.jsTasks.findDataset(auftrag);
            }
            JsFormCtx jsRow = this.JsCtx.findTableRow(auftrag, uiTable);
            if (jsRow != null)
            {
                jsRow.OnRowChange += uiTable.DataSetChange;
                FormCtx.jsTasks.AddDeactivatedListener(jsRow.onRowchangedFunctionName);
            }
            return json;
        }
    }
}
