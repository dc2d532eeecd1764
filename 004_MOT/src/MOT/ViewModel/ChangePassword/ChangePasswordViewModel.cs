/*
 * Holds the state of the change-password form and runs the Ok command as a three-step pipeline: a
 * pre step validates the fields and passes on the current and new passwords, a background step
 * sends them to the service, and a post step leaves the screen. Every password edit recomputes
 * whether Ok is enabled and clears the last error. IsMandatory decides whether success closes a
 * dialog or navigates to the initial screen, and whether Ok starts disabled when the menu is
 * attached to a dialog.
 */
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;

using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;

using MOT.Communication;
using MOT.Managers;

namespace MOT.ViewModel.ChangePassword
{
    public class ChangePasswordViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        private string _ActualPassword;
        public string ActualPassword {
            get {
                return _ActualPassword;
            }
            set {
                SetProperty(ref _ActualPassword, value);
                // Recomputing after SetProperty means Ok becomes enabled only once all three
                // backing fields hold text. Clearing ErrorMsg hides a stale warning as soon as the
                // user types.
                EnableConfirm();
                ErrorMsg = "";
            }
        }
        private string _NewPassword;
        public string NewPassword {
            get {
                return _NewPassword;
            }
            set {
                SetProperty(ref _NewPassword, value);
                EnableConfirm();
                ErrorMsg = "";
            }
        }
        private string _NewPasswordConfirmed;
        public string NewPasswordConfirmed {
            get {
                return _NewPasswordConfirmed;
            }
            set {
                SetProperty(ref _NewPasswordConfirmed, value);
                EnableConfirm();
                ErrorMsg = "";
            }
        }

        private string _ErrorMsg;
        public string ErrorMsg
        {
            get => _ErrorMsg;
            set => SetProperty(ref _ErrorMsg, value);
        }
        public bool IsMandatory { get; set; }

        public string PwPolicyDescription { get; protected set; }

        protected MMenuCommand miOk = new MMenuCommand(MApplication.GuiTranslate("Ok","Ok"), null);
        public MMenuCommand miLogout = new MMenuCommand(MApplication.GuiTranslate("ChangeVanstoc.Logout", "Logout"), null);

        public ChangePasswordViewModel() : base()
        {
            miOk.OnEvent.OnEventPre = OnOkPre;
            miOk.OnEvent.OnEventBackground = OnOkBackground;
            miOk.OnEvent.OnEventPost = OnOkPost;

            miLogout.Set( Logout, null, null);

            // The policy text is the Text of the first returned list entry, or null when the list
            // is empty.
            PwPolicyDescription = MLApplication.MLInstance.LOVManager.GetLov("USER_MANAGEMENT", "PW_MANAGEMENT",
                new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null)).FirstOrDefault()?.Text;

        }

        private void EnableConfirm()
        {
            if (!_ActualPassword.IsNullOrEmpty() && !_NewPassword.IsNullOrEmpty() && !_NewPasswordConfirmed.IsNullOrEmpty())
            {
                miOk.IsEnabled = true;
            }
            else
            {
                miOk.IsEnabled = false;
            }
        }

        /// <summary>
        /// Only null fields are rejected here, while EnableConfirm keeps Ok disabled while any
        /// field is empty. For example, a new password "abc" with confirmation "abd" fails the
        /// equality check and cancels with the mismatch message.
        /// </summary>
        private EventResult OnOkPre(MEvent ev)
        {
            ErrorMsg = "";
            if (NewPassword == null || ActualPassword == null || NewPasswordConfirmed == null)
            {
                ErrorMsg = MApplication.Translate("Enter_All_Fields", "Enter all fields");
                return EventResult.Canceled();
            }
            if (NewPassword != NewPasswordConfirmed)
            {
                ErrorMsg = MApplication.Translate("NewPassword_ItsConfirmation_Wrong", "The new password and its confirmation do not match");
                return EventResult.Canceled();
            }
            // The array order is the contract with OnOkBackground, which reads index 0 as the
            // current password and index 1 as the new one.
            return EventResult.OK(new string[] { ActualPassword, NewPassword });
        }

        private EventResult OnOkBackground(MEvent ev, EventResult param)
        {
            string[] passwords = (string[]) param.ResultValue;
            try
            {
                MonoService.Instance.ChangePassword(passwords[0], passwords[1]);
            }
            catch (CommunicationException exc)
            {
                // Only CommunicationException is caught. Its message becomes the visible warning,
                // and the step returns Canceled instead of OK.
                ErrorMsg = exc.Message;
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        private void OnOkPost(MEvent ev, EventResult param)
        {
            // When IsMandatory is set, success closes this view model's dialog; otherwise the user
            // is sent to the initial screen after login.
            if (IsMandatory)
                XApplication.Instance.CloseDialog(this);
            else 
                MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
        }

        private EventResult Logout(MEvent ev)
        {
            // The dialog is closed before logging out, and the handler always returns Canceled.
            XApplication.Instance.CloseDialog(this);
            MLApplication.MLInstance.Logout();
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(miOk);
            // Dont add miLogout as it is already contained in the home menu
        }

        public virtual void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(miOk);
            xcs.AddMenuElement(miLogout);
            // When mandatory, Ok starts disabled and stays that way until EnableConfirm sees all
            // three fields filled.
            miOk.IsEnabled = !IsMandatory;
        }
    }
}
