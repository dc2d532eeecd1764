/*
 * View model that switches the logged-in user to another profile on the same server. The
 * constructor picks a server address if none is set and shows the current profile. Once the
 * bindings are ready, it loads the profile list through a platform event. The switch runs as a
 * pre/back/post event. The pre step validates the choice, the back step sets user info with the
 * new profile and logs in again, restoring the old info on an invalid password. The post step
 * clears local data, stores the new session, and applies the login result.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Storage;
using MOT.Messaging;
using MOT.Model;
using MOT.Synchronization;
using System.Linq;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Notifications;

namespace MOT.ViewModel.Login
{
    public class SwitchProfileViewModel : XViewModel
    {
        public static readonly string STACKMARK = "SwitchProfile";

        private string _currentProfile;
        private string _newProfile;


		public RelayCommand SwitchCommand { get; private set; }
		public ObservableRangeCollection<string> Profiles { get; private set; }
        
        public string CurrentProfile
        {
            get
            {
                return _currentProfile;
            }
            set
            {
                this.SetProperty(ref _currentProfile, value);
            }
        }

        public string NewProfile
        {
            get
            {
                return _newProfile;
            }
            set
            {
                this.SetProperty(ref _newProfile, value);
            }
        }

        
        public SwitchProfileViewModel() : base()
        {
            this.Profiles   = new ObservableRangeCollection<string>();
            this.SwitchCommand = new RelayCommand( ExecuteSwitch );
            // With no selected address and at least two stored entries, the second entry (index 1)
            // becomes the selected address.
            if ( string.IsNullOrEmpty( MLApplication.MLInstance.Preferences.SelectedServerAddress ) && MLApplication.MLInstance.Preferences.ServerAddresses != null && MLApplication.MLInstance.Preferences.ServerAddresses.Count > 1 )
            {
                MLApplication.MLInstance.Preferences.SelectedServerAddress = MLApplication.MLInstance.Preferences.ServerAddresses[1].Address;
            }

            // The current profile is shown from the user info of the existing session.
            this.CurrentProfile = MLApplication.MLInstance.ResourceModel.UserInfo.Profile;

            // The profile fetch waits until the page's bindings are ready, so the list it fills
            // can be shown.
            this.OnKnockoutReady = () =>
            {
                this.GetAllProfiles();
            };
        }

        private void GetAllProfiles()
        {
            Logger.info("Retriving all profiles from server");
            // The first delegate calls GetProfiles and wraps the list in an OK result. The second
            // delegate reads that list back from ResultValue.
            MApplication.Instance.Platform.ExecuteEvent( new MEventHandler( ( ev, result ) =>
            {
                return EventResult.OK( MonoService.Instance.GetProfiles() );
            }, ( ev, result ) =>
            {
                List<string> profiles = result.ResultValue as List<string>;

                // A null or empty list shows an error, but the collection is still set from the
                // result below.
                if ( profiles == null || !profiles.Any() )
                {
                    var headerMessage = MApplication.Translate( "Error", "Error" );
                    var textMessage = MApplication.Translate("NoMonoFENTEVEX_Profiles", "The user has not any MonoFENTEVEX profile");
                    MApplication.Instance.ShowMessage( headerMessage,textMessage );
                }

                this.Profiles.Set( profiles );
                // Raises the change for Profiles explicitly, after the collection's contents have
                // been replaced.
                this.OnPropertyChanged("Profiles");
            } ), null );
        }

        public void ExecuteSwitch(object userData = null)
        {
            // Before the switch event starts, the recall-orders sync date is reset to
            // DateTime.MinValue.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(RecallOrdersStorage.Instance.GetKey(), DateTime.MinValue);
            MApplication.Instance.Platform.ExecuteEvent( new MEventHandler( OnSwitchPre, OnSwitchBack, OnSwitchPost ), null );
        }

        public virtual EventResult OnSwitchPre( MEvent ev )
        {
            // NewProfile must be set before this runs; if no profile is selected, the switch is
            // cancelled.
            if ( NewProfile == null )
            {
                return EventResult.Canceled();
            }
            // Choosing the profile already in use shows a warning and cancels the switch.
            if ( NewProfile.Equals( CurrentProfile ) )
            {
                var headerMessage = MApplication.Translate( "Warning", "Warning" );
                var textMessage = MApplication.Translate( "ProfileAlreadyActive", "Profile chosen is already the current one, please choose another" );
                MApplication.Instance.ShowMessage( headerMessage, textMessage );
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        public virtual EventResult OnSwitchBack( MEvent ev, EventResult param )
        {
            // The old user info is kept so it can be put back if the login is refused.
            var previousUserInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
            // Copies the current credentials and session into new user info, with the profile
            // replaced. OrigUser comes from the stored username preference. The false argument is
            // passed through unchanged.
            MLApplication.MLInstance.ResourceModel.SetUserInfo( new MUserInfo
            {
                Username = MLApplication.MLInstance.ResourceModel.UserInfo.Username,
                Password = MLApplication.MLInstance.ResourceModel.UserInfo.Password,
                OrigUser = MLApplication.MLInstance.Preferences.Username,
                SecondFactor = MLApplication.MLInstance.ResourceModel.UserInfo.SecondFactor,
                SessionToken = MLApplication.MLInstance.ResourceModel.UserInfo.SessionToken,
                StartupLogRequest = MLApplication.MLInstance.ResourceModel.UserInfo.StartupLogRequest,
                Profile = NewProfile,
            }, false);

            MLoginInfo result;
            try
            {
                var appInfo = MLApplication.MLInstance.GetApplicationInfo();
                var platformInfo = MLApplication.MLInstance.GetPlatformInfos();
                // Logs in again using the app and platform info. The login result becomes the back
                // step's result value.
                result = MLApplication.MLInstance.MonoService.DoLogin( appInfo, platformInfo );
            } catch( CommunicationException ex ) {
                // Code 2009 is shown as access denied and cancels the switch; every other
                // communication error is rethrown. On access denied the previous user info is restored.
                if( ex.Code == ErrorCodes.LOGIN_INVALID_PASSWORD ) {
                    MLApplication.MLInstance.ResourceModel.SetUserInfo( previousUserInfo, false );
                    var headerMessage = MApplication.Translate( "Error", "Error" );
                    var textMessage = MApplication.Translate("AccessDenied", "Access denied");
                    MApplication.Instance.ShowMessage( headerMessage,textMessage );
                    return EventResult.Canceled();
                }
                throw;
            }

            return EventResult.OK( result );
        }

        public virtual void OnSwitchPost(MEvent ev, EventResult param)
        {
            // Continues only when the back step produced an MLoginInfo. A canceled switch leaves
            // state unchanged.
            MLoginInfo result = param.ResultValue as MLoginInfo;
            if( result != null )
            {
                // Data is cleared before the new session info is stored.
                this.ClearData(CurrentProfile, NewProfile);
                var sessionInfos = new MSessionInfo( result.RefreshToken, result.SessionToken, result.SessionExpires, DateTime.Now );
                // The user info is replaced with the username, the new session token and the
                // profile, together with session info built from the tokens and expiry of the
                // result.
                MLApplication.MLInstance.ResourceModel.SetUserInfo( new MUserInfo {
                        Username = MLApplication.MLInstance.ResourceModel.UserInfo.Username,
                        SessionToken = result.SessionToken,
                        Profile = NewProfile,
                    }, true, sessionInfos 
                );

                OnSwitchSuccessfull( result );
            }
        }

        /// <summary>
        /// Virtual hook, given the old and new profile names. Here it clears all local data
        /// whatever the profiles are.
        /// </summary>
        protected virtual void ClearData(string oldProfile, string newProfile)
        {
            MLApplication.MLInstance.ClearAll();
        }

        protected virtual void OnSwitchSuccessfull( MLoginInfo switchResult )
        {
            MLApplication.MLInstance.MOTModel.DropSyncManager();
            ParametersStorage.Instance.Set( switchResult.Parameters );
            // Resets the stored "SMALL_STUFF_CRC" entry to 0 with an empty map.
            SmallStuffStorage.Instance.Store( "SMALL_STUFF_CRC", 0, new Dictionary<int, long>() );

            // The username is stored only when SaveLastUsername is set. Otherwise it is cleared to
            // null.
            MLApplication.MLInstance.Preferences.Username = MLApplication.MLInstance.SaveLastUsername ? MLApplication.MLInstance.ResourceModel.UserInfo.Username : null;

            MLApplication.MLInstance.Preferences.UpdateLanguage( switchResult.Language, switchResult.Countrycode, false );

            MLApplication.MLInstance.ResourceModel.SetGrantedRoles( switchResult.Grants );
            MLApplication.MLInstance.ResourceModel.User = switchResult.User;
            
            LoNotificationManager.Instance.RemoveNotifications();
            
            // The conversation manager is disposed only when the user has the conversations grant.
            if( MLApplication.MLInstance.UserGrants.CanCONVERSATIONS( false )) {
                ConversationManager.Instance.DisposeMe();
            }

            // CurrentProfile is updated only after everything above has succeeded, so a failure
            // part-way leaves the old name shown.
            CurrentProfile = NewProfile;

            MLApplication.MLInstance.OnLoginSuccessfull( true );
        }
    }
}
