/*
 * Drives a test screen for forms. The load, new, store and validate commands all read or fill the
 * shared MForm and uiFormModel fields. Loading asks the form sync service for one form instance
 * built from FormId, ConfigId, OwnerId and FormType. Creating asks a report form factory for a
 * template form. Both paths end in ShowForm, which wraps the form in a UIForm and a UIFormModel
 * and opens it on a web view screen. Validating and storing act only after ShowForm has created
 * uiFormModel, and InfoList shows the current form's data version.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Form;
using System.Collections.Generic;
using Newtonsoft.Json;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Form.Sync;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using MOT.Helpers;
using MOT.Communication.Datatypes.Form.Store;
using EvviRel.AppBase.X;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Forms.Components;
using MOT.Managers.Form.Factory;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;

namespace MOT.ViewModel.Test
{
    public class FormTestVM : XViewModel
    {
        // Mark this VM
        public static readonly string StackMark = @"/test/FormTest.html";

        /// <summary>
        /// FormIns.FormId
        /// </summary>
        public int? FormId { get; set; }
        /// <summary>
        /// FormIns.ConfigId
        /// </summary>
        public int? ConfigId { get; set; }
        /// <summary>
        /// FormIns.OwnerId
        /// </summary>
        public int? OwnerId { get; set; }

        public string FormType { get; set; }
        public int? FormTemplateId { get; set; }

        private UIForm _Form;
        public UIForm Form
        {
            get { return _Form; }
            set
            {
                SetProperty(ref _Form, value);
            }
        }

        /// <summary>
        /// Builds the instance key that OnLoadForm sends, from the current property values; the
        /// first constructor argument is always null here.
        /// </summary>
        public MFormIns GetMFormIns()
        {
            return new MFormIns (null, FormId, ConfigId, OwnerId, FormType);
        }

        public RelayCommand LoadFormCommand { get; private set; }
        public RelayCommand StoreFormCommand { get; private set; }
        public RelayCommand NewFormCommand { get; private set; }
        public RelayCommand IsValidCommand { get; private set; }

        private MForm MForm;
        private UIFormModel uiFormModel;

        public List<MLOVEntry> _InfoList;
        public List<MLOVEntry> InfoList
        {
            get {
                return _InfoList;
            }
            set
            {
                SetProperty(ref _InfoList,value);
            }
        }

        public FormTestVM()
        {
            LoadFormCommand = new RelayCommand(OnLoadForm);
            StoreFormCommand = new RelayCommand(OnSaveForm);
            NewFormCommand = new RelayCommand(OnNewForm);
            IsValidCommand = new RelayCommand(IsValidForm);
            // Starts with an empty UIForm so that UpdateInfo and the warning in OnSaveForm have a
            // Form to read before any form is loaded.
            Form = new UIForm(FormContext.New(null), new MForm(), null);
            UpdateInfo();
        }

        private void OnLoadForm(object userdata)
        {
            MSyncRequest req = new MSyncRequest();
            req.SyncList = new List<MSyncRequestObject>();
            MFormSyncRequestObj reqform = new MFormSyncRequestObj
            {
                FormIns = GetMFormIns(),
                Hash = 0
            };

            req.SyncList.Add(reqform);

            MSyncResult res = MonoService.Instance.SynchronizeForms(req);
            // Only the first entry of the reply is read, which matches the single request object.
            // If its value is not an MForm, the cast yields null and ShowForm returns without
            // changing the screen.
            MForm = res.SyncList[0].Value as MForm;

            ShowForm();
        }

        private void ShowForm()
        {
            if (MForm == null) return;

            Form = new UIForm(FormContext.New(null), MForm, null);

            uiFormModel = new UIFormModel(null, null);
            uiFormModel.SetUIForm(Form);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/forms/Form.html", uiFormModel);
            // The navigation stack is first taken back to this view model's first screen, and only
            // then is the form screen set.
            XApplication.Instance.BackToFirstScreenModel(this, true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Set);

            UpdateInfo();
        }

        private void IsValidForm(object userdata)
        {
            // Does nothing until a form has been shown, because uiFormModel is created only in
            // ShowForm.
            if (uiFormModel == null) return;
            uiFormModel.IsValid(true);
        }

        private void OnSaveForm(object userdata)
        {
            if (uiFormModel == null)
            {
                MLApplication.MLInstance.ShowMessage(this.Form.Form.FormLabel, "Cannot save the form", MessageType.Warn);
                return;
            }
            // Submit collects the form data first. The JavaScript save script must then report
            // success, otherwise nothing is sent to the store service.
            MForm form = uiFormModel.Submit();
            if (!uiFormModel.ExecJsSaveScript())
            {
                MLApplication.MLInstance.ShowMessage(this.Form.Form.FormLabel, "Cannot save the form", MessageType.Warn);
                return;
            }

            MFormStoreRequest req = new MFormStoreRequest();
            req.Requests = new List<MStoreFormDataRequest>() { form.GetStoreFormDataRequest() };

            // Only one store request is sent, so the first result belongs to this form and is
            // handed back to the model.
            MFormStoreResult res = MonoService.Instance.FormStore(req);
            uiFormModel.PostStoreForm(res.Results[0]);

            UpdateInfo();
            EvviRel.AppBase.Log.Logger.error(this.Form.Form.FormInstance.ToString() + " Saved");
            MLApplication.MLInstance.ShowMessage(this.Form.Form.FormLabel, "Form saved", MessageType.Info);
        }

        private void UpdateInfo()
        {
            // A new list is built on every call and assigned through the setter, so bindings
            // receive the replacement. With no Form, the list stays empty.
            List<MLOVEntry> info = new List<MLOVEntry>();
            if (Form != null)
            {
                info.Add(new MLOVEntry { Text = "Data version", Code = Form.Form.DataVersion }
                );
            }

            InfoList = info;
        }

        private void OnNewForm(object userdata)
        {
            // Without a template id the command is ignored; otherwise the form is built for the
            // model's active task.
            if (!FormTemplateId.HasValue) return;
            ReportFormFactory factory = new ReportFormFactory();
            MTask Task = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            MForm = factory.GetForm("Test", FormTemplateId.Value, Task);

            ShowForm();
        }
    }
}
