/*
 * View model that shows a UIForm on a screen, supplies Confirm and Reset menu commands, checks
 * validity and rebuilds the form when storage reports a changed version. SetForm and SetUIForm
 * both pass through checkAndMakeReadOnly, so read-only mode is sticky: once set, it applies to
 * every later form and hides both commands. Confirm validates, runs the save script, submits the
 * fields and marks the model validated, then calls ConfirmedCallback or navigates back.
 * Deactivation always submits and calls SaveCallback only while editable. The constructor
 * subscribes to task storage notifications when a task is given, and Dispose unsubscribes.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;
using MOT.Communication.Datatypes.Task;
using MOT.Managers.Form;
using MOT.Model;
using MOT.ViewModel.Forms.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Forms
{
    public class UIFormModel : XViewModel
    {
        public const String Html = "/forms/Form.html";
        private UIForm _form;
        public Action ConfirmedCallback { get; set; }
        public Action SaveCallback { get; set; }
        public Action ResetCallback { get; set; }
        /// <summary>
        /// Nothing in this class sets this back to false once it is true.
        /// </summary>
        public bool ReadOnly { get; private set; }
        public UIForm Form { get => _form; set => SetProperty(ref _form, value); }

        /// <summary>
        /// Reads through Form, so a form must be set before the title is asked for.
        /// </summary>
        public String Title { get { return Form.FormLabel; } }
        public bool ShowCollapsed { get; set; } = false;

        private MTask MTask { get; set; }

        /// <summary>
        /// The commands are created without handlers; the constructor wires OnConfirm and OnReset
        /// in as their pre-event handlers.
        /// </summary>
        MMenuCommand mcConfirm = new MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"), null);
        MMenuCommand mcReset = new MMenuCommand(MApplication.GuiTranslate("Reset", "Reset"), null);
        private FormHandler FormHandler;

        public UIFormModel(MTask t, FormHandler fh = null)
        {
            FormHandler = fh;
            MTask = t;
            if (t != null)
            {
                // Only models with a task subscribe, since the notification handler reads
                // MTask.Id.
                MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnTasksNotification;
            }
            mcConfirm.OnEvent.OnEventPre = OnConfirm;
            mcReset.OnEvent.OnEventPre = OnReset;
        }



        /// <summary>
        /// An invalid form returns null without submitting; a save script returning false cancels
        /// the event, so neither the submit nor the callback runs.
        /// </summary>
        private EventResult OnConfirm(MEvent ev)
        {
            if (!Form.CheckIsValid())
            {
                return null;
            }


            if (!Form.FormCtx.js.ExecuteSaveScript())
            {
                Logger.info($"{this.ToString()}.UIForm {Form.Form.FormName}, {Form.Form.SaveScript} avoid Save!");
                return EventResult.Canceled();
            }
            // Fields are submitted before Validated is set and before the callback, so the
            // callback sees submitted values.
            Form.SubmitFields();
            Form.Form.Validated = true;
            if (ConfirmedCallback != null)
            {
                ConfirmedCallback();
            }
            else
            {
                XApplication.Instance.BackToPreviousScreen();
            }
            return null;
        }

        public MForm Submit()
        {
            // Validated is taken from the fields' Validated flags without showing a message,
            // before the fields are submitted.
            Form.Form.Validated = this.IsValid(false);
            Form.SubmitFields();
            return _form.Form;
        }

        public bool ExecJsSaveScript()
        {
            return Form.FormCtx.js.ExecuteSaveScript();
        }

        private EventResult OnReset(MEvent ev)
        {
            // Screens are reset first, then ResetCallback runs, or the app navigates back when it
            // is not set.
            Form.Reset();

            if (ResetCallback != null)
            {
                ResetCallback();
            }
            else
            {
                XApplication.Instance.BackToPreviousScreen();
            }
            return null;
        }

        public void SetForm(MForm form, Dictionary<String, Object> additionalAdapters = null)
        {
            // Each new form gets a fresh FormContext from the task, and the UIForm constructor
            // runs its init scripts before read-only mode is applied.
            var f = new UIForm(FormContext.New(MTask), form, FormHandler, additionalAdapters);
            checkAndMakeReadOnly(f);
            Form = f;
        }

        public void SetUIForm(UIForm uiForm)
        {
            checkAndMakeReadOnly(uiForm);
            Form = uiForm;
        }

        /// <summary>
        /// A read-only model turns ReadOnly on; once ReadOnly is on, this and every later form is
        /// made read-only, and both menu commands are hidden.
        /// </summary>
        private void checkAndMakeReadOnly(UIForm uiForm)
        {
            if (uiForm.IsFormReadOnly())
            {
                ReadOnly = true;
            }
            if (ReadOnly)
            {
                MakeReadOnly(uiForm);
            }

            this.mcConfirm.IsVisible = !ReadOnly;
            this.mcReset.IsVisible = !ReadOnly;
        }

        /// <summary>
        /// With no argument the current form is used; ReadOnly is set even when there is no form to
        /// change.
        /// </summary>
        public void MakeReadOnly(UIForm form = null)
        {
            if (form == null)
            {
                form = this.Form;
            }
            this.ReadOnly = true;
            if (form == null)
            {
                return;
            }

            form.MakeReadOnly();
        }

        /// <summary>
        /// Read-only models add no commands; Confirm and Reset appear only when their callbacks are
        /// set, followed by the handler's own menus.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            if (ReadOnly)
                return;
            if (ConfirmedCallback != null)
                xcs.AddMenuElement(mcConfirm);
            if (ResetCallback != null)
                xcs.AddMenuElement(mcReset);
            if (Form?.FormHandler != null)
            {
                foreach (var m in Form?.FormHandler?.Menus.OrEmptyIfNull())
                {
                    xcs.AddMenuElement(m);
                }
            }
        }

        /// <summary>
        /// Checks fields, then each table's own flag, then the mandatory columns of every row, and
        /// stops at the first failure, showing a message only when asked.
        /// </summary>
        public bool IsValid(bool showMessage)
        {
            foreach (var screen in Form.Screens)
            {
                foreach (var field in screen.Fields)
                {
                    if (!field.Validated)
                    {
                        ShowFormErrorMessage(showMessage, field, field.Field.Label, field.Field.FieldName);
                        return false;
                    }
                }
                foreach (var table in screen.Tables)
                {
                    if (!table.Validated)
                    {
                        ShowFormErrorMessage(showMessage, table, table.Field.Label, table.Field.FieldName);
                        return false;
                    }

                    int rowindex = 0;
                    foreach (var row in table.Rows)
                    {
                        // Incremented before the check, so the message numbers rows from 1: a
                        // failure in the first row reports row 1.
                        rowindex++;
                        // Columns that are not mandatory are skipped, and a row with null
                        // ColumnValues is treated as having none.
                        foreach (var fld in row.ColumnValues?.Where((fld) => fld.Mandatory) ?? Enumerable.Empty<UIFieldBase>())
                        {
                            if (!fld.Validated)
                            {
                                if (showMessage)
                                {
                                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                                    MApplication.Translate("FormModel.TableRowFieldNotValid", "Table {0} row {1} Field {2} ({3}) is not valid", table.Label, rowindex, fld.Field.Label, fld.Field.FieldName));
                                }
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        private void ShowFormErrorMessage(bool showMsg, UIFieldBase field, string label, string name)
        {
            if (showMsg)
            {
                // IsTable picks the table or field wording; both are shown as warnings.
                var msg = field.IsTable ?
                    MApplication.Translate("FormModel.NotValidTable", "Table {0} ({1}) is not valid", label, name) :
                   MApplication.Translate("FormModel.NotValidField", "Field {0} ({1}) is not valid", label, name);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), msg, MessageType.Warn);
            }
        }

        public void OpenUrl(String url)
        {
            // A URL starting with "I:" opens an in-app web view screen bound to this model; any
            // other URL goes to the platform browser.
            if (url.StartsWith("I:"))
            {
                XScreen xs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(url, this);
                XApplication.Instance.NavigateTo(xs, NavigationType.Back);
            }
            else
            {
                MApplication.Instance.Platform.OpenUrlInBrowser(url);
            }
        }

        /// <summary>
        /// Only the first table with the name gets a new row, and it is validated again so its flag
        /// covers that row; an unknown name does nothing.
        /// </summary>
        public void onTableAdd(String tableName)
        {
            foreach (var screen in Form.Screens)
            {
                foreach (var table in screen.Tables)
                {
                    if (table.Name == tableName)
                    {
                        table.AppendNewRow();
                        table.Validate();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the row at index from the first table with the name and validates that table
        /// again; an unknown name does nothing.
        /// </summary>
        public void onDeleteRow(String tableName, int index)
        {
            foreach (var screen in Form.Screens)
            {
                foreach (var table in screen.Tables)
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
        /// Clones the row at index in the first table with the name and validates that table again;
        /// an unknown name does nothing.
        /// </summary>
        public void onCloneRow(String tableName, int index)
        {
            foreach (var screen in Form.Screens)
            {
                foreach (var table in screen.Tables)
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


        public override void Deactivated(XScreen screen)
        {
            // The form is submitted on every deactivation, read-only or not, but SaveCallback runs
            // only while it is editable.
            Submit();
            if (!ReadOnly)
            {
                SaveCallback?.Invoke();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removing a handler that was never added has no effect on a C# event, so this is
            // harmless for models built without a task.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnTasksNotification;
        }

        /// <summary>
        /// The form is rebuilt only when the stored task still holds a form with this instance id.
        /// The lookup reads a fresh copy from storage, so the final check compares the data
        /// version: SetForm runs only when the stored form holds another data version than the
        /// form shown.
        /// </summary>
        private void OnTasksNotification(Object sender, TaskStorageEvent e)
        {
            if (!(e.TaskId.Contains(MTask.Id)))
            {
                return;
            }
            var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(MTask.Id);
            if (task == null)
            {
                return;
            }
            if (task.Forms == null)
            {
                return;
            }
            // A form without an instance id cannot be looked up in the task, so no rebuild is
            // attempted.
            if (this._form.Form.FormInstance == null)
            {
                return;
            }
            var form = task.GetFormById(this._form.Form.FormInstance);
            if (form == null)
            {
                return;
            }
            bool eq = form.DataVersion == this.Form.Form.DataVersion;
            if (eq)
            {
                return;
            }
            this.SetForm(form);
        }

        /// <summary>
        /// Rejects null, then hands the result to the form, which applies it and runs the trigger
        /// script.
        /// </summary>
        public void PostStoreForm(MStoreFormDataResponse? res)
        {
            if (res == null)
            {
                throw new ArgumentException("Argument is null.", nameof(res));
            }
            Form.PostStoreForm(res);
        }
    }
}
