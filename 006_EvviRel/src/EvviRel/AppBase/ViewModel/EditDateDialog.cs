/*
 * View model for a date-editing dialog that hands the chosen value back through
 * OnCallBackEntrySelected and then closes itself. Once the callback is set, selecting a value with
 * non-empty text schedules Accept on the UI thread. The cancel command only closes the dialog.
 */
using System;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.X;

namespace EvviRel.AppBase.ViewModel
{
    public class EditDateDialog : XViewModel, IXDialogMenuCommandProvider
    {
        public const string html = "/utils/EditDateDialogView.html";
        public RelayCommand OpenCancelCommand { get; private set; }

        Action<object> onCallBackEntrySelected;
        public Action<object> OnCallBackEntrySelected 
        { 
            get => onCallBackEntrySelected;
            set => onCallBackEntrySelected = value;
        }

        private object _selectedObject;
        public object SelectedObject
        {
            get => _selectedObject;
            set
            {
                SetProperty(ref _selectedObject, value);
                // In the constructor the callback is still unset, so the initial value from the
                // bind is stored without closing the dialog.
                if (value != null && !string.IsNullOrEmpty(value.ToString()) && OnCallBackEntrySelected != null)
                    MApplication.Instance.PostponeExecuteInUI(Accept, null);
            }
        }

        string parameters;
        public string Parameters
        {
            get => parameters;
            set => SetProperty(ref parameters, value);
        }

        public EditDateDialog(PropertyBind bind, string param)
        {
            // init SelectedObject
            if (bind.Value != null)
                SelectedObject = bind.Value;

            Parameters = param;
            OpenCancelCommand = new RelayCommand(CloseDialog);
            OpenCancelCommand.IsVisible = false; // do not show the exit command on the front screen
        }

        private void CloseDialog(object obj)
        {
            XApplication.Instance.CloseDialog(this, false);
        }

        public void AssignMenuCommands(XDialog xcs)
        {
        }

        /// <summary>
        /// Runs postponed, so it passes whatever _selectedObject holds when it executes, then
        /// closes the dialog.
        /// </summary>
        private void Accept()
        {
            OnCallBackEntrySelected(_selectedObject);
            XApplication.Instance.CloseDialog(this, false);
        }
    }
}
