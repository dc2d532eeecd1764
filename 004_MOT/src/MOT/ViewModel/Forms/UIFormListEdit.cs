/*
 * Shows a list of forms on one web page and handles saving them. The page can be read-only, in
 * edit mode, or view-first with a Modify command that switches to edit mode. The Save command runs
 * in three phases. The first checks and runs the save script of every form, then submits the
 * fields and collects the forms that submitted. The second sends one store request for them and
 * updates local form storage. The third runs the caller's action or goes back. Table commands from
 * the page find tables by name in a cache built on first use. FormTableInsertRowViewModel edits a
 * single table row on its own screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;
using MOT.ViewModel.Forms.Components;


namespace MOT.ViewModel.Forms
{
    public class UIFormListEdit : XViewModel
    {
        /// <summary>
        /// Run after a successful save instead of going back; when null, BackScreen is used.
        /// </summary>
        protected Action PostAction;
        /// <summary>
        /// Fixed at construction: EditMode can be turned on later by Modify, but readOnly never
        /// changes and keeps both menu commands hidden.
        /// </summary>
        private bool readOnly;

        public virtual string HTMLPage
        {
            get { return "/forms/FormListEdit.html"; }
        }

        public List<UIForm> EditableForms { get; set; }

        public bool EditMode { get; set; }

        public string Title { get; set; }

        protected MMenuCommand MiSaveForms = new MMenuCommand(MApplication.GuiTranslate("UIFormListEdit.SaveForms",
            "Save Forms"), null);

        protected MMenuCommand MiModifyForms = new MMenuCommand(MApplication.GuiTranslate("UIFormListEdit.Modify",
            "Modify Forms"), null);

        public UIFormListEdit(string Title, List<UIForm> forms, bool readOnly, Action postAction = null,
            bool editMode = true)
        {
            this.Title = Title;
            this.readOnly = readOnly;
            // A read-only list can never start in edit mode; for example editMode true with
            // readOnly true gives EditMode false.
            EditMode = editMode && !readOnly;
            EditableForms = forms;
            MiSaveForms.OnEvent.OnEventPre = OnSaveFormsPre;
            MiSaveForms.OnEvent.OnEventBackground = OnSaveFormsBackground;
            MiSaveForms.OnEvent.OnEventPost = OnSaveFormsPost;

            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(HTMLPage, this);
            // The navigation type follows the editMode argument, not EditMode, so a read-only list
            // opened with editMode true still substitutes the current screen.
            XApplication.Instance.NavigateTo(screen, editMode ? NavigationType.Substitute : NavigationType.Back);
            screen.ManualBack = BackScreen;
            this.PostAction = postAction;
            MiModifyForms.OnEvent.OnEventPre = OnModifyPre;

            // Outside edit mode every form is locked for input. Modify later undoes this with
            // RestoreReadOnly.
            if (!EditMode)
            {
                // Read only mode - disable components
                foreach (var form in EditableForms.OrEmptyIfNull())
                {
                    form.MakeReadOnly();
                }
            }

            setMenuVisibility();
        }

        /// <summary>
        /// Unlocks each form, switches to edit mode and tells the page that EditableForms changed,
        /// so it redraws the now editable forms. The menu is then swapped from Modify to Save.
        /// </summary>
        private EventResult OnModifyPre(MEvent ev)
        {
            foreach (var form in EditableForms.OrEmptyIfNull())
            {
                form.RestoreReadOnly();
            }

            EditMode = true;
            this.OnPropertyChanged("EditableForms");
            setMenuVisibility();
            return EventResult.OK(null);
        }

        /// <summary>
        /// Save shows only in edit mode and Modify only outside it, and neither shows when readOnly
        /// is set or no field in any form is editable. For example, with readOnly false, EditMode
        /// false and one editable field, only Modify is visible.
        /// </summary>
        private void setMenuVisibility()
        {
            var run = areDetailsFromsEditable();
            MiSaveForms.Visible = (!readOnly && EditMode) && run;
            MiModifyForms.Visible = (!readOnly && !EditMode) && run;
        }

        /// <summary>
        /// Stops at the first form that fails validation or whose save script returns false. In
        /// that case no form is submitted, even those checked before it.
        /// </summary>
        private EventResult OnSaveFormsPre(MEvent ev)
        {
            foreach (var editableForm in EditableForms)
            {
                if (!editableForm.CheckIsValid())
                {
                    return EventResult.Canceled();
                }

                if (!editableForm.FormCtx.js.ExecuteSaveScript())
                {
                    Logger.error($"{this}.UIForm {editableForm.Form.FormName}, {editableForm.Form.SaveScript} avoid Save!");
                    return EventResult.Canceled();
                }
            }

            // Only forms whose SubmitFields returns true are collected. This list becomes the
            // ResultValue that the background phase reads.
            var result = new List<MForm>();
            foreach (var form in EditableForms)
            {
                if (form.SubmitFields())
                {
                    result.Add(form.Form);
                }
            }


            return EventResult.OK(result);
        }

        private void OnSaveFormsPost(MEvent ev, EventResult backResult)
        {
            if (PostAction == null)
            {
                BackScreen();
            }
            else
            {
                PostAction();
            }
        }

        protected virtual bool BackScreen()
        {
            MApplication.Instance.Platform.BackToPreviousScreen();
            return false;
        }

        /// <summary>
        /// For example, if two of three forms submitted, one request is built with two entries and
        /// the same two forms are updated in local storage. When no form submitted, the save is
        /// canceled and nothing is sent.
        /// </summary>
        private EventResult OnSaveFormsBackground(MEvent ev, EventResult preResult)
        {
            var request = new MFormStoreRequest();
            request.Requests = new List<MStoreFormDataRequest>();
            var resultVal = preResult.ResultValue as List<MForm>;

            if (!resultVal.IsNullOrEmpty())
            {
                foreach (var form in resultVal)
                {
                    request.Requests.Add(form.GetStoreFormDataRequest());
                }

                var result = MonoService.Instance.FormStore(request);

                foreach (var form in resultVal)
                {
                    // Local storage is updated after the store call returns, for each submitted
                    // form.
                    Storage.FormStorage.Instance.Update(form);
                }

                return EventResult.OK(result);
            }

            return EventResult.Canceled();
        }

        /// <summary>
        /// Returns true as soon as one field in any screen of any form has ReadOnly equal to false;
        /// the breaks stop all three loops at that point.
        /// </summary>
        private bool areDetailsFromsEditable()
        {
            var run = false;
            var allForms = EditableForms.OrEmptyIfNull().Select(f => f.Form).ToList();

            if (allForms != null)
            {
                foreach (var form in allForms)
                {
                    if (run)
                        break;

                    foreach (var screen in form.Screens.OrEmptyIfNull())
                    {
                        if (run)
                            break;

                        foreach (var field in screen.Fields.OrEmptyIfNull())
                        {
                            if (field.ReadOnly == false)
                            {
                                run = true;
                                break;
                            }
                        }
                    }
                }
            }

            return run;
        }

        /// <summary>
        /// Table name to table, across all forms and screens. It is filled on the first lookup and
        /// not rebuilt afterwards. Table names must be unique across all forms, because
        /// ToDictionary throws on a duplicate key.
        /// </summary>
        Dictionary<string, UITable> _dicFormTables;

        public void onTableAdd(string tableName)
        {
            var ft = getTable(tableName);

            if (ft != null)
            {
                // A row handler that returns true has added the row itself, so no default handling
                // follows.
                if (ft.TableRowHandler != null && ft.TableRowHandler.AddNewRow(ft, this))
                {
                    // handled externally
                    return;
                }


                // A read-only table is not edited in place: a new row is appended and opened on a
                // separate row screen. An editable table gets the new row directly inside the
                // form.
                if (ft.ReadOnly)
                {
                    var vm = new FormTableInsertRowViewModel(ft);

                    var screen =
                        MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/forms/NewTableRow.html", vm);
                    XApplication.Instance.NavigateTo(screen, NavigationType.Back);
                }
                else
                {
                    //append new row
                    ft.AppendNewRow();
                }
            }
        }

        private UITable getTable(string name)
        {
            if (_dicFormTables == null)
            {
                _dicFormTables = EditableForms.SelectMany(f => f.Screens).SelectMany(s => s.Tables)
                    ?.ToDictionary(x => x.Name);
            }

            // A null or unknown name gives null, and each table command then does nothing.
            return name != null && _dicFormTables != null && _dicFormTables.TryGetValue(name, out var table)
                ? table
                : null;
        }

        public void onDeleteRow(string tableName, int index)
        {
            var ft = getTable(tableName);

            if (ft != null)
            {
                // The index from the page is passed on unchanged; the table decides what a bad
                // index does.
                ft.DeleteRow(index);
            }
        }

        public void onCloneRow(string tableName, int index)
        {
            var t = getTable(tableName);

            if (t != null && t.Name == tableName)
            {
                t.CloneRow(index);
            }
        }

        /// <summary>
        /// Both commands are always added; setMenuVisibility decides which one is visible.
        /// </summary>
        public override void AssignMenuCommands(XScreen screen)
        {
            base.AssignMenuCommands(screen);

            screen.AddMenuElement(MiSaveForms);
            screen.AddMenuElement(MiModifyForms);
        }
    }
}

namespace MOT.ViewModel.Forms
{
    /// <summary>
    /// Screen (/forms/NewTableRow.html) that edits one row of a form table on its own page: a row
    /// of the table by its number, or a new row appended for a table that is not edited in place.
    /// Saving validates and submits the row, tells the calling form and goes back.
    /// </summary>
    public class FormTableInsertRowViewModel : XViewModel
    {
        /// <summary>
        /// The only command on the row screen; OnSaveRowPre does the whole save.
        /// </summary>
        protected MMenuCommand MiSaveRow = new MMenuCommand(MApplication.GuiTranslate("FormTableInsertRow.Save", "Save"), null);

        public UITable Table { get; }

        public UITableRow Row { get; }

        public int RowNum { get; set; }

        /// <summary>Told when the row is saved, so the calling form shows it.</summary>
        public Action UpdateCallerForm { get; set; }

        public FormTableInsertRowViewModel(UITable table, UITableRow row)
        {
            Table = table;
            Row = row;
            // The row's position in the table, taken once at construction.
            RowNum = table.Rows.IndexOf(row);
            MiSaveRow.OnEvent.OnEventPre = OnSaveRowPre;
        }

        /// <summary>
        /// Appends the new row to the table first, then edits it like an existing row.
        /// </summary>
        public FormTableInsertRowViewModel(UITable table) : this(table, table.AppendNewRow())
        {
        }

        /// <summary>
        /// The row is validated, then each column is checked. The first invalid column cancels the
        /// save without submitting anything. Otherwise the row is submitted and the table
        /// revalidated. The calling form is then told and the screen goes back, all before the
        /// command returns. onTableAdd does not set UpdateCallerForm, so on that path the
        /// notification is skipped.
        /// </summary>
        private EventResult OnSaveRowPre(MEvent ev)
        {
            Row.Validate();
            foreach (var column in Row.ColumnValues)
            {
                if (!column.CheckValid())
                {
                    return EventResult.Canceled();
                }
            }
            Row.SubmitInsert();
            Table.Validate();
            UpdateCallerForm?.Invoke();
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.OK(null);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            base.AssignMenuCommands(screen);
            screen.AddMenuElement(MiSaveRow);
        }
    }
}
