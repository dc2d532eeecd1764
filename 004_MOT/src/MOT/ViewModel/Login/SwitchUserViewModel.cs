/*
 * Carries out a user switch as one platform event with three handlers, after ExecuteSwitch resets
 * the recall-order sync date. The pre handler strips spaces from Username; the back handler checks
 * the switch grant, restarts communication, calls SwitchUser and, when no profile is set, loads
 * profiles, cancelling when there are none or several. The post handler takes the returned login
 * info, clears application state, stores the new and original user, and applies parameters,
 * language, grants and the version check.
 */
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.Communication.Exceptions;
using MOT.Communication;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Storage;
using MOT.Messaging;
using EvviRel.AppBase.Notifications;
using MOT.Model;

namespace MOT.ViewModel.Login
{
    public class SwitchUserViewModel : XViewModel
    {
        #region Indetifier
        public static readonly string STACKMARK = "SwitchUser";
        #endregion

        #region Properties
        public RelayCommand SwitchCommand { get; private set; }

        public string Logo { get; private set; }

        private string username;
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public ObservableRangeCollection<string> Profiles { get; private set; }

        /// <summary>
        /// Name used in the previous attempt on this instance; OnSwitchBack keeps an already chosen
        /// Profile only when the same name is tried again.
        /// </summary>
        private string lastUsedUsername;
        private string _profile;
        public string Profile
        {
            get { return _profile; }
            set { SetProperty(ref _profile, value, "Profile"); }
        }
        #endregion

        public SwitchUserViewModel()
        {
            Profiles = new();

            SwitchCommand = new(ExecuteSwitch);

            // With no selected server and at least two configured, the entry at index 1 becomes
            // the selection; with zero or one entry nothing is selected here.
            if(string.IsNullOrEmpty(MLApplication.MLInstance.Preferences.SelectedServerAddress) && MLApplication.MLInstance.Preferences.ServerAddresses != null && MLApplication.MLInstance.Preferences.ServerAddresses.Count > 1)
            {
                MLApplication.MLInstance.Preferences.SelectedServerAddress = MLApplication.MLInstance.Preferences.ServerAddresses[1].Address;
            }
            Username = MLApplication.MLInstance.Preferences.Username;
        }

        /// <summary>
        /// Enter in the page's username field ($root.onPressEnter): switches as the button does.
        /// </summary>
        public void onPressEnter()
        {
            if (SwitchCommand.CanExecute(null))
                SwitchCommand.Execute(null);
        }

        public void ExecuteSwitch(object userData = null)
        {
            //set LastSyncDate of recall orders to minimum, so that all recall orders are sent to the new user.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(RecallOrdersStorage.Instance.GetKey(), DateTime.MinValue);

            // The recall-order reset above has already happened when this runs, so it stays even
            // if OnSwitchBack cancels. OnSwitchPost gets the back handler's EventResult as param.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(OnSwitchPre, OnSwitchBack, OnSwitchPost), null);
        }

        public virtual EventResult OnSwitchPre(MEvent ev)
        {
            //remove blanks in username
            Username = Username?.Replace(" ", "");

            return EventResult.OK(null);
        }

        public virtual EventResult OnSwitchBack(MEvent ev, EventResult param)
        {
            // A missing grant cancels before communication is restarted or the server contacted;
            // the error message is queued through PostponeExecuteInUI.
            if (_IsAllowed() == false)
            {
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SwitchUser.NotAllowed.MissingRole", "Switch User notAllowed: Missing Role!"), MessageType.Error);
                }, null);

                return EventResult.Canceled();
            }

            NlsSynchronizationHandler.Enabled = true;

            MLApplication.MLInstance.InitializeCommunicationManager(false);

            MApplicationInfo applicationInfo = new MApplicationInfo
            {
                ApplicationType = MApplication.Instance.Platform.ApplicationType,
                ApplicationSubType = MLApplication.MLInstance.ApplicationSubType,
                ApplicationVersion = MApplication.Instance.Platform.ApplicationVersion,
                Endpoint = MApplication.Instance.Platform.ApplicationEndpoint
            };

            MLoginInfo switchResult = null;

            // Only the invalid-password code becomes an Access denied message and a cancel; any
            // other CommunicationException is rethrown, and other exception types are not caught.
            try
            {
                switchResult = MLApplication.MLInstance.MonoService.SwitchUser(Username, Profile);
            }
            catch (CommunicationException ex)
            {
                if (ex.Code == ErrorCodes.LOGIN_INVALID_PASSWORD)
                {
                    var title = MApplication.Translate("Error", "Error");
                    var msg = MApplication.Translate("AccessDenied", "Access denied");
                    MApplication.Instance.ShowMessage(title, msg, MessageType.Error);
                    return EventResult.Canceled();
                }
                else throw;
            }

            //Let the user choose to select another MonoMOT profile
            if (MLApplication.MLInstance.ResourceModel.UserInfo == null || Username != lastUsedUsername)
                Profile = null;
            // Profile was cleared just above when no user info exists or the name differs from the
            // last attempt: retrying "anna" after picking from the list keeps the pick, but trying
            // "ben" next drops it.
            lastUsedUsername = Username;

            // Stores the new session token with a Profile that may still be empty, before the
            // profile lookup; OnSwitchPost stores the user again with true and OrigUser.
            MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo()
            {
                Username = Username,
                SessionToken = switchResult.SessionToken,
                Profile = Profile
            }, false);

            // Profile count decides: none shows an error, stops communication and cancels; several
            // fill Profiles and cancel so the page's picker appears; exactly one is selected
            // automatically and the switch continues.
            if (string.IsNullOrEmpty(Profile))
            {
                Profiles.Clear();
                List<string> profiles = MonoService.Instance.GetProfiles();
                if (profiles == null || !profiles.Any())
                {
                    var title = MApplication.Translate("Error", "Error");
                    var msg = MApplication.Translate("NoMonoMOT_Profiles", "The user has not any MonoMOT profile");
                    MApplication.Instance.ShowMessage(title, msg, MessageType.Error);

                    MLApplication.MLInstance.StopCommunicationManager();
                    return EventResult.Canceled();
                }
                Profiles.Set(profiles);
                if (profiles.Count > 1)
                {
                    MLApplication.MLInstance.StopCommunicationManager();
                    return EventResult.Canceled();
                }
                else
                {
                    Profile = Profiles[0];
                }
            }

            return EventResult.OK(switchResult);
        }

        private bool _IsAllowed()
        {
            return MLApplication.MLInstance.UserGrants.CanADM_SWITCHUSER(false);
        }

        public virtual void OnSwitchPost(MEvent ev, EventResult param)
        {
            MLoginInfo switchResult = (MLoginInfo)param.ResultValue;
            // Nothing happens unless the back handler returned login info in its result.
            if (switchResult != null)
            {
                MLApplication.MLInstance.ClearAll();

                // Runs after ClearAll; OrigUser reads Preferences.Username, which still holds the
                // previous name because OnSwitchSuccessfull overwrites it only afterwards.
                MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo()
                {
                    Username = username,
                    SessionToken = switchResult.SessionToken,
                    Profile = Profile,
                    OrigUser = MLApplication.MLInstance.Preferences.Username
                }, true);

                OnSwitchSuccessfull(switchResult);
            }
        }

        protected virtual void OnSwitchSuccessfull(MLoginInfo switchResult)
        {
            MLApplication.MLInstance.MOTModel.DropSyncManager();
            ParametersStorage.Instance.Set(switchResult.Parameters);
            // The small-stuff checksum is reset to 0 with an empty map, after the sync manager is
            // dropped and the new parameters stored.
            SmallStuffStorage.Instance.Store("SMALL_STUFF_CRC", 0L, new Dictionary<int, long>(), false);

            // The new name is kept only when SaveLastUsername is set; otherwise the preference
            // becomes null.
            MLApplication.MLInstance.Preferences.Username = (MLApplication.MLInstance.SaveLastUsername ? Username : null);

            MLApplication.MLInstance.Preferences.UpdateLanguage(switchResult.Language, switchResult.Countrycode);

            MLApplication.MLInstance.ResourceModel.SetGrantedRoles(switchResult.Grants);

            MLApplication.MLInstance.ResourceModel.User = switchResult.User;

            LoNotificationManager.Instance.RemoveNotifications();
            if (MLApplication.MLInstance.UserGrants.CanCONVERSATIONS(false))
                ConversationManager.Instance.DisposeMe();

            MLApplication.MLInstance.DropTempEntityStorageDataOnLogout();

            // A null MotVersion skips the version check; when VersionHandler returns false the
            // method stops before OnLoginSuccessfull and the password check.
            if (switchResult.MotVersion != null && !MLApplication.MLInstance.ApplicationVersionManager.VersionHandler(switchResult.MotVersion, switchResult.MotDownloadUrl, true, false, null))
                return;

            MLApplication.MLInstance.OnLoginSuccessfull(true);

            if (switchResult.NewPasswordRequired == true)
                HandleNewPasswordRequired();
        }

        private void HandleNewPasswordRequired()
        {
            MLApplication.MLInstance.ResourceModel.UpdateUserPasswordForced();
        }
    }
}
