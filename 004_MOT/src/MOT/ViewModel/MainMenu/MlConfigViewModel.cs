/*
 * Backs the configuration screen. It offers commands to send logs to the server, change the
 * password and toggle the new UIX style, and it exposes a font-size list with a setter. The
 * constructor loads the font sizes from a list of values and sets each command's visibility from
 * the user's grants, so grants are read once per view model. Preference writes show an error
 * message and then rethrow. The password change first returns the navigation stack to this
 * screen's marker and only then opens the new screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT.ViewModel.ChangePassword;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.MainMenu
{
    public class MlConfigViewModel : XViewModel
    {
        /// <summary>
        /// Navigation stack marker that ChangePassword returns to before it opens its own view.
        /// </summary>
        public static readonly string StackMark = "/Configuration.html";
        public RelayCommand SendLogToServerCommand { get; private set; }
        public RelayCommand ChangePasswordCommand { get; private set; }
        public RelayCommand EnableNewUIXCommand { get; private set; }

        public MlConfigViewModel()
		{
			SizeList = MLApplication.MLInstance.LOVManager.GetLov ("MONO_MOT", "FONT_SIZE");
            SendLogToServerCommand = new RelayCommand( OnSendLogToServer);

            ChangePasswordCommand = new RelayCommand(this.ChangePassword);
            EnableNewUIXCommand = new RelayCommand(EnableNewUIX);

            // The command is hidden when the user holds the grant that disables password change.
            ChangePasswordCommand.IsVisible = !MLApplication.MLInstance.UserGrants.CanDISABLE_PASSWORD_CHANGE(false);
            // The toggle shows only when the user may toggle UIX and is not forced into it;
            // holding the force grant hides it even if toggling is granted.
            EnableNewUIXCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanTOGGLE_UIX_APP(false) && !MLApplication.MLInstance.UserGrants.CanFORCE_UIX_APP(false);
        }


        /// <summary>
        /// Recomputed on every read from the current UIX state: while UIX is off it offers
        /// enabling, otherwise disabling.
        /// </summary>
        public string EnableNewUIXCommandTitle
        {
            get {
                if (!MLApplication.MLInstance.UIXStyleEnabled)
                {
                    return MApplication.Translate("Configuration_EnableNewUIX", "Enable New UIX");
                }
                else
                {
                    return MApplication.Translate("Configuration_DisableNewUIX", "Disable New UIX");
                }
            }

        
        }

		public List<MOT.Communication.Datatypes.Lov.MLOVEntry> SizeList{
			set;
			get;
		}

		public void SetSize(int size){
			try{
				// A failure from the preference store is shown to the user and then rethrown, so
				// the caller still sees the exception.
				MLApplication.MLInstance.Preferences.FontSize = size;
			} catch (Exception e){
				MApplication.Instance.ShowMessage(MApplication.Translate ("Error", "Error"), e.Message, MessageType.Error);
				throw;
			}
		}

		public int ActualFontSize{
			get{
				return MApplication.Instance.GetFontSize ();
			}
		}


        #region Command Methods

        private void OnSendLogToServer(Object userdata)
        {
            // Only the Yes choice gets a handler that sends the logs; the No handler is built from
            // nulls and does nothing.
            MEventHandler confirmYesAction= new MEventHandler(OnSendLogBack, null);
            MEventHandler confirmNoAction = new MEventHandler(null, null);
            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), MApplication.Translate("Configuration_SendLog_File_confirmation", "You are going to send the LOG files to the server. Proceed?"), confirmYesAction, confirmNoAction);
        }

        private EventResult OnSendLogBack(MEvent ev, EventResult param)
        {
            // Sends the logs with the username and password stored for the current user.
            MLApplication.MLInstance.SendLogToServer(MLApplication.MLInstance.ResourceModel.UserInfo.Username, MLApplication.MLInstance.ResourceModel.UserInfo.Password, true);
            return null; 
        }

        protected virtual void ChangePassword(Object userData = null)
        {
            ChangePasswordViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateChangePasswortViewModel();

            XScreen view = MLApplication.MLInstance.XViewFatory.CreateChangePasswordView(vm);

            // Returns the stack to the configuration marker first, so the change-password view
            // lands directly above this screen.
            XApplication.Instance.BackToPreviousMarker(MlConfigViewModel.StackMark, true, null);
            XApplication.Instance.NavigateTo(view, EvviRel.AppBase.Gui.NavigationType.Back);
        }

        protected virtual void EnableNewUIX(Object userData = null)
        {
            try
            {
                // Writes the negation of the current state into preferences, so true becomes false
                // and false becomes true. The title getter reads that state again to pick its
                // label.
                MLApplication.MLInstance.Preferences.UIXStyleEnabled = !MLApplication.MLInstance.UIXStyleEnabled;

            }
            catch (Exception e)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                throw;
            }


        }

        #endregion
    }
}
