/*
 * Drives the login screen: it holds the username, password, second factor and profile fields and
 * runs the login through the platform's ExecuteEvent, which takes a pre step, a background step
 * and a post step. There are three ways in: username and password, corporate SSO, and a stored
 * long token. The password path stores user info in the shared ResourceModel, asks the server for
 * profiles and a session, lets the user pick a profile when several come back, then logs in, using
 * tmpSessionInfo for the final SetUserInfo. The SSO callback and the biometric decrypt both end by
 * calling ExecuteLogin, so the Username, Profile and Password they set carry into that run. After
 * success, OnLoginPost may offer to save the password under a biometric key, and
 * OnLoginSuccessfull writes preferences, language and grants.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Biometric;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.otp;
using MOT;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.DB;
using MOT.Managers;
using MOT.Oidc;
using MOT.Storage;
using MOT.sso;
using MOT.Synchronization;
using MOT.ViewModel.Configuration;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;



namespace MOT.ViewModel.Login
{
	////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// ViewModel for the login. Login command may be Corporate login or normal
	/// login, depending on the relative setting</summary>
	////////////////////////////////////////////////////////////////////////////
	public class LoginViewModel : XViewModel
	{
        /// <summary>
        /// Static, so it is shared by every instance. The constructor shows the change-password
        /// command only when corporate login is enabled and this URL is non-empty, and
        /// ChangeOIDCPassword opens it in the browser.
        /// </summary>
        public static string ChangePasswordOIDCUrl { get; set; } = null;
        /// <summary>
        /// Preference key for the user's answer to the biometric offer. BiometricLoginRejected
        /// treats the stored value "1" as declined, and any other value, including the default "0",
        /// as not declined.
        /// </summary>
        public const string BIO_METRIC_LOGIN_REJECTED = "BiometricLoginRejected";
        /// <summary>
        /// Created by DoCorporateLogin with an interval of 2000 and released by
        /// OnMultiClickPreventTimer on its first tick, which also clears _busy.
        /// </summary>
        EvviRel.AppBase.Utilities.Timer MultiClickPreventTimer;
        /// <summary>
        /// Public and false by default. It gates IsLongTokenAvailable and the creation of a long
        /// session at the end of OnLoginBack; in both places corporate login must also be off.
        /// </summary>
        public bool LongTokenEnabled = false;
        private string _username, _SecondFactor, _profile;
        private bool _SecondFactorEnabled;
        /// <summary>
        /// Filled by CreateSession from the profiles-and-session response. OnLoginBack reads its
        /// SessionToken for non-corporate logins and passes it to SetUserInfo, so CreateSession
        /// must have run in this login or an earlier pass.
        /// </summary>
        MSessionInfo tmpSessionInfo;
        /// <summary>
        /// Credentials from the previous PrepareLogin pass. When the current Username or Password
        /// differs from them, PrepareLogin drops the chosen Profile and SecondFactor before
        /// building new user info.
        /// </summary>
        private string lastUsedUsername;
        private string lastUsedPassword;
        /// <summary>
        /// Guards DoCorporateLogin against a second start while the multi-click timer is running.
        /// </summary>
        private bool _busy = false;
        /// <summary>
        /// Name of the platform biometric key. The same name is used to encrypt the password in
        /// OnLoginPost, to decrypt it in ExecuteBiometricLogin and to check KeyAlreadyCreated in
        /// BiometricLoginActive.
        /// </summary>
        protected readonly string BIOMETRIC_LOGIN_KEY = "biometric_login";
        /// <summary>
        /// Navigation marker that OpenSettings returns to before it pushes the settings screen.
        /// </summary>
        public static readonly string STACKMARK = "Login";

        #region Command
        public RelayCommand LoginCommand { get; private set; }
        public RelayCommand BiometricLoginCommand { get; private set; }

        public RelayCommand SettingsCommand { get; private set; }

        /// <summary>
        /// Read from the application settings on every access, so a change to the setting takes
        /// effect without rebuilding this view model.
        /// </summary>
        public virtual bool CorporateLoginEnabled => MLApplication.MLInstance.CorporateLoginAllowed;
        public virtual bool CorporateLoginAsDefault => MLApplication.MLInstance.CorporateLoginAsDefault;

        public RelayCommand ChangeOIDCPasswordCommand { get; private set; }
        /// <summary>
        /// Its pre-event is set to testOcr in the constructor, so running this menu command fills
        /// Username from a camera OCR result.
        /// </summary>
        readonly MMenuCommand test = new MMenuCommand("OCR[Debug]", null);

        #endregion

        #region public
        /**
          * Indicates if the stored MOT longtoken is valid and could be used for login
          *
          * @return true if MOT longtoken is valid
          */
        public bool IsLongTokenAvailable => LongTokenEnabled && !CorporateLoginEnabled && !LongSessionTokenStorage.Instance.GetLongToken().IsNullOrEmpty();

        /// <summary>
        /// returns the logo byte[] in base64 encoded string format if exist.
        /// Otherwise returns null. 
        /// </summary>
        public string Logo { get; private set; }

        /// <summary>
        /// Username to be verified at login
        /// </summary>
        public string Username
        {
            get { return _username; }
            set
            {
                // Profiles belong to one username, so a real change of name empties the list and
                // the selection. For example, going from "anna" to "bob" clears Profiles and sets
                // Profile to null. The null check covers calls made before the constructor creates
                // the collection.
                if (_username != value && Profiles != null)
                {
                    Profiles.Clear();
                    Profile = null;
                }
                SetProperty(ref _username, value, "Username");
                // BiometricLoginActive requires a non-empty Username, so bindings to it must
                // re-read whenever the name changes.
                OnPropertyChanged("BiometricLoginActive");
            }
        }

        /// <summary>
        /// Password to be verified at login
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Second factor. Optional
        /// </summary>
        public string SecondFactor
        {
            get { return _SecondFactor; }
            set { SetProperty(ref _SecondFactor, value, "SecondFactor"); }
        }

        /// <summary>
        /// Indicates if second factor is already enabled/disabled
        /// </summary>
        public bool SecondFactorEnabled
        {
            get { return _SecondFactorEnabled; }
            set { SetProperty(ref _SecondFactorEnabled, value, "SecondFactorEnabled"); }
        }

        /// <summary>
        /// Contains all profiles for a specific <see cref="Username"/>
        /// </summary>
        public ObservableRangeCollection<string> Profiles { get; private set; }

        /// <summary>
        /// Currently selected profile
        /// </summary>
        public string Profile
        {
            get { return _profile; }
            set { SetProperty(ref _profile, value, "Profile"); }
        }

        /// <summary>
        /// Indicates if user is logged in or not
        /// </summary>
        public bool UserLoggedIn { get; protected set; }

        /// <summary>
        /// Mobile application version
        /// </summary>
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Returns false here and is meant to be overridden. While it returns false,
        /// BiometricLoginActive is false, the constructor never starts a biometric login, and
        /// OnLoginPost never offers one.
        /// </summary>
        public virtual bool BiometricLoginEnabled()
        {
            return false;
        }
        /// <summary>
        /// True when the platform provides a BiometricAssistedEncrypt implementation.
        /// </summary>
        public bool BiometricLoginSupported => MApplication.Instance.Platform.BiometricAssistedEncrypt != null;
        /// <summary>
        /// The &amp;&amp; operators stop at the first false condition, so KeyAlreadyCreated is only
        /// called after BiometricLoginSupported has confirmed that BiometricAssistedEncrypt is not
        /// null.
        /// </summary>
        public bool BiometricLoginActive => BiometricLoginEnabled() &&
                                            BiometricLoginSupported &&
                                            MApplication.Instance.Platform.BiometricAssistedEncrypt.KeyAlreadyCreated(BIOMETRIC_LOGIN_KEY) &&
                                            !string.IsNullOrEmpty(Username) &&
                                            MLApplication.MLInstance.Preferences.GetStoredValue("LastCipherPassword", "") != null;

        /// <summary>
        /// Starts from the corporate-login setting when the object is built. After that only
        /// ToggleCorporateLogin changes it.
        /// </summary>
        public bool ShowCorporateLogin { get; set; } = MLApplication.MLInstance.CorporateLoginAllowed;
        #endregion

        #region constructor

        /////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Contructor for <see cref="LoginViewModel"/></summary>
        /////////////////////////////////////////////////////////////////////
        public LoginViewModel(bool fromLogout = false)
        {
           

            // Must be created before Username is assigned further down, because the Username
            // setter clears this collection whenever the name changes.
            Profiles = new ObservableRangeCollection<string>();
            // Keeps LoginCommand.IsEnabled in line with later changes to SelectedServerAddress
            // through OnPreferencesPropertyChanged.
            MLApplication.MLInstance.Preferences.PropertyChanged += OnPreferencesPropertyChanged;
            LoginCommand = new RelayCommand(ExecuteLogin);
            BiometricLoginCommand = new RelayCommand(ExecuteBiometricLogin);
            SettingsCommand = new RelayCommand(OpenSettings);
            ChangeOIDCPasswordCommand = new RelayCommand(ChangeOIDCPassword);

            //after logout we set stored sertver to default - The first server in list.
            if (String.IsNullOrEmpty(MLApplication.MLInstance.Preferences.SelectedServerAddress) &&
                MLApplication.MLInstance.Preferences.ServerAddresses != null &&
                MLApplication.MLInstance.Preferences.ServerAddresses.Count > 1)
            {
                // Runs only when no server is selected and the list holds at least two entries. It
                // picks the entry at index 1; with exactly one entry nothing is selected, and
                // login stays disabled.
                MLApplication.MLInstance.Preferences.SelectedServerAddress = MLApplication.MLInstance.Preferences.ServerAddresses[1].Address;
            }
            ApplicationVersion = MApplication.Instance.Platform.ApplicationVersion;

            // Login can't be started until a server address is selected.
            LoginCommand.IsEnabled = !String.IsNullOrEmpty(MLApplication.MLInstance.Preferences.SelectedServerAddress);



            if (MLApplication.MLInstance.SaveLastUsername)
            {
                // Assigning through the property runs the Username setter, which clears Profiles
                // and notifies BiometricLoginActive.
                Username = MLApplication.MLInstance.Preferences.Username;
            }

            if (MLApplication.MLInstance.SaveLastPassword)
            {
                String u = MLApplication.MLInstance.Preferences.GetSecuredStoredValue<String>("LastUser", "");
                // The saved password is filled in only if the securely stored last user matches
                // the current Username. If SaveLastUsername is off, Username is still null here,
                // so no password is restored unless the stored user is null too.
                if (Username == u)
                {
                    Password = MLApplication.MLInstance.Preferences.GetSecuredStoredValue<String>("LastPassword", "");
                }
            }

            // Replaces any earlier handler on the shared SSOContext, so SSO completion always
            // reaches the most recently built LoginViewModel.
            SSOContext.Instance.OnAuthenticationCallback = OnSSOAuthenticationResult;
            ChangeOIDCPasswordCommand.IsVisible = CorporateLoginEnabled && !ChangePasswordOIDCUrl.IsNullOrEmpty();

            test.OnEvent.OnEventPre = testOcr;

            #region Biometric

            // Starts a biometric login as soon as the screen model is built, unless the user
            // declined the offer earlier or biometric login isn't fully set up for this username.
            if (!BiometricLoginRejected() && BiometricLoginActive)
            {
                  ExecuteBiometricLogin(null);
            }

            #endregion


            // Lets the screen refresh IsLongTokenAvailable when the long token changes in the
            // database.
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBEvent;
        }

        /// <summary>
        /// The login page's "Switch Login Type" ($root.ToggleCorporateLogin): shows the corporate
        /// login in place of the user name and password, or back.
        /// </summary>
        public void ToggleCorporateLogin()
        {
            // ShowCorporateLogin is a plain auto-property, so the change notification is raised
            // here by hand.
            ShowCorporateLogin = !ShowCorporateLogin;
            OnPropertyChanged("ShowCorporateLogin");
        }

        private void ChangeOIDCPassword(object userData)
        {
            MApplication.Instance.Platform.OpenUrlInBrowser(ChangePasswordOIDCUrl);

        }

        private void ExecuteBiometricLogin(object userData)
        {
            #region BIOMETRIC LOGIN NOT REJECTED 
            // Clears the declined flag first, so choosing biometric login explicitly turns the
            // feature back on even after an earlier "No".
            MLApplication.MLInstance.Preferences.SecureStoreValue(BIO_METRIC_LOGIN_REJECTED, "0");
            // Cipher text that OnLoginPost saved after a successful biometric enrolment.
            var ciphered = MLApplication.MLInstance.Preferences.GetStoredValue("LastCipherPassword", "");
            var u = MLApplication.MLInstance.Preferences.Username;
            // On a successful decrypt the callback puts the password in Password and calls
            // ExecuteLogin(true). The boolean is passed on to ExecuteEvent and comes back to
            // OnLoginPost as ev.Additional, where it stops the encryption offer from being shown
            // again.
            MApplication.Instance.Platform.BiometricAssistedEncrypt.AuthenticateAndDecrypt(ciphered, BIOMETRIC_LOGIN_KEY,
                    "Biometric login", MApplication.Translate("BiometricLogin.LogisAs", "Login as {0}", u), "Not now",
                (decripted) =>
                {
                    Password = decripted;
                    ExecuteLogin(true);
                });

            #endregion
        }

        protected bool BiometricLoginRejected()
        {
            // A missing value falls back to "0", so a user who was never asked counts as not
            // declined.
            return MLApplication.MLInstance.Preferences.GetStoredValue(BIO_METRIC_LOGIN_REJECTED, "0") == "1";
        }

        EventResult testOcr(MEvent ev)
        {
            // The OCR result replaces Username through its setter, so the profile list is cleared
            // as with typed input.
            MApplication.Instance.Platform.StartOCRFromCamera(x => { Username = x; });
            return EventResult.OK(null);
        }

        private void OnSSOAuthenticationResult(string username, string profile, string sessionToken, string error)
        {
            // Returns to the first screen before anything else, so the error path and the success
            // path both end up there.
            XApplication.Instance.BackToFirstScreenModel(this, true, null, true);
            if (error != null)
            {
                // On an SSO error nothing more happens after logging: no fields are set and no
                // login runs.
                Logger.error(error);
                return;
            }

            Username = username;
            Profile = profile;

           
            // Puts the SSO session token into the shared user info before the login runs.
            // OnLoginBack then skips PrepareLogin's credential handling and keeps this token,
            // because the corporate flag is set.
            MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo { Username = username, Profile = profile, SessionToken = sessionToken }, false);
            MLApplication.MLInstance.Preferences.Username = username;
            Profile = profile;

            // Passing the SSOContext marks this as a corporate login: OnLoginPre returns it as the
            // result value, and OnLoginBack and OnLoginPost check for that type.
            ExecuteLogin(SSOContext.Instance);

        }


        /// <summary>
        /// Called by <see cref="DisposableObject.Dispose()"/>. Releases any
        /// used resources.</summary>
        ///
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to
        /// release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            //Remove oidc context. 
            if (CorporateLoginEnabled)
            {
                // The callback is cleared before the instance is removed. Both steps run only when
                // corporate login is enabled.
                OidcContext.Instance.OidcFirstResponseCallback = null;                
                OidcContext.RemoveOidcInstance();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region command methods
        private void OpenSettings(object userData)
        {
            // The settings screen is built first, then the navigation stack is unwound to the
            // Login marker, and the screen is shown from there.
            SettingsViewModel aux = MLApplication.MLInstance.MLViewModelFactory.CreateSettingsViewModel();
            XScreen Settingsscreen = MLApplication.MLInstance.XViewFatory.CreateSettingsScreen(aux);
            XApplication.Instance.BackToPreviousMarker(STACKMARK, true, null, true);
            XApplication.Instance.NavigateTo(Settingsscreen, NavigationType.Back);
        }
        #endregion command methods

        #region events
        private void OnPreferencesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the selected server matter here; every other preference change is
            // ignored.
            if ("SelectedServerAddress".Equals(e.PropertyName))
            {
                LoginCommand.IsEnabled = !String.IsNullOrEmpty(MLApplication.MLInstance.Preferences.SelectedServerAddress);
            }
        }
        #endregion events

        #region LOGIN

        /// <summary>
        /// Sets the login image from byte array.
        /// </summary>
        /// <param name="image">The image.</param>
        public void SetLoginImageByteArray(byte[] image)
        {
            // A null image leaves any earlier Logo in place.
            if (image == null) return;

            // The image bytes are kept as a Base64 string so the view can bind to text.
            Logo = Convert.ToBase64String(image);
        }

        public virtual void ExecuteLongTokenLogin()
        {
            // The same post step as the password login, OnLoginPost, finishes this flow.
            // Cancellable = true makes ev.CancellationToken available to the background step.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(OnLongTokenLoginPre, OnLongTokenLoginBack, OnLoginPost) { Cancellable = true });
        }

        /// <summary>
        /// called before executing login process. Returning false in MEvent
        /// will cause login process to cancel.
        /// </summary>
        /// <remarks>
        /// This method is invoked from ExecuteEvent method.</remarks>
        /// 
        /// <param name="ev">The event.</param>
        protected virtual EventResult OnLongTokenLoginPre(MEvent ev)
        {
            // Both checks show a warning and return null instead of EventResult.OK. Without a
            // username or a stored long token there is nothing to send.
            if (string.IsNullOrEmpty(_username))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("Login.UnknownUsername", "Cannot login because username is unknown"));
                return null;
            }

            if (LongSessionTokenStorage.Instance.GetLongToken().IsNullOrEmpty())
            {
                Logger.info("Trying to login with long token but it isn't presents!");
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("Login_NoLongTokenAvailable", "Not possible to login with long token. Please login with username and password."));
                return null;
            }

            return EventResult.OK(null);
        }

        /// <summary>
        /// Calls the MainService. In case of success, navigation to main screen
        /// is requested</summary>
        ///                 
        /// <remarks>
        /// This method is invoked from ExecuteEvent method.</remarks>
        /// 
        /// <param name="ev">Event object</param>
        /// <param name="param">
        /// Parameters to event</param>
        /// 
        /// <returns>
        /// 
        /// login or requesting tan step result</returns>
        protected virtual EventResult OnLongTokenLoginBack(MEvent ev, EventResult param)
        {
            // Sets a user info that holds only the username, and starts the communication manager
            // with true, before any server call.
            var user = new MUserInfo { Username = _username };
            MLApplication.MLInstance.ResourceModel.SetUserInfo(user, false);
            MLApplication.MLInstance.InitializeCommunicationManager(true);

            MApplicationInfo appInfo = new MApplicationInfo
            {
                ApplicationType = MApplication.Instance.Platform.ApplicationType,
                ApplicationSubType = MLApplication.MLInstance.ApplicationSubType,
                ApplicationVersion = MApplication.Instance.Platform.ApplicationVersion,
                Endpoint = MApplication.Instance.Platform.ApplicationEndpoint,
            };

            MLoginInfo loginResult = null;
            try
            {
                // PreLogin trades the long token for a session. A null result cancels the event
                // without showing a message here.
                MLongLoginInfo prelogin = PreLogin(ev.CancellationToken, user);

                if (prelogin == null)
                {
                    return EventResult.Canceled();
                }

                //after long login state user is already loggged-in
                var profiles = MonoService.Instance.GetProfiles();
                // With no profiles at all, the error is shown and communication stops before any
                // login request is sent.
                if (profiles == null || !profiles.Any())
                {
                    string title = MApplication.Translate("Error", "Error");
                    string message = MApplication.Translate("NoMonoMOT_Profiles", "The user has not any MonoMOT profile");
                    MApplication.Instance.ShowMessage(title, message);

                    MLApplication.MLInstance.StopCommunicationManager();
                    return EventResult.Canceled();
                }


                //if there are more than one profiles try with last stored profile
                user.Profile = null;
                // A stored profile is used only when there are several and the stored one is among
                // them. For example, with ["A","B"] and stored "B", "B" is chosen; with stored
                // "C", or with a single profile, user.Profile stays null.
                if (profiles.Count > 1)
                {
                    //app has stored last profile
                    string lastUsedProfile = MLApplication.MLInstance.Preferences.Profile;
                    if (profiles.FirstOrDefault(x => x == lastUsedProfile) != null)
                    {
                        Logger.info($"{this} - Last user profile : {lastUsedProfile}");
                        user.Profile = lastUsedProfile;
                        Profile = lastUsedProfile;
                    }
                }


                MLoginRequest request = CreateLoginRequest(false);
                MDeviceInfo platformInfos = MLApplication.MLInstance.GetPlatformInfos();
                // Uses the event's cancellation token, so cancelling the event can stop the
                // request.
                loginResult = MLApplication.MLInstance.MonoService.DoCancellableLogin(ev.CancellationToken, request, appInfo, platformInfos);
            }

            catch (CommunicationException ex)
            {
                // Only CommunicationException is caught here; other exceptions leave this method.
                // A caught error is shown, and the event is cancelled.
                HandleLongTokenLoginException(ex);
                return EvviRel.AppBase.EventResult.Canceled();
            }

            // Runs with loginResult still null if DoCancellableLogin returned null;
            // HandleLongTokenLoginResult then only stores the resource model.
            HandleLongTokenLoginResult(user, loginResult);
            return EventResult.OK(loginResult);
        }

       
        protected virtual void HandleLongTokenLoginException(CommunicationException ex)
        {
           
            Logger.error($"{this}.HandleLongTokenLoginException: Code:'{ex?.Code}' - {ex?.Message}");
            Logger.error(ex);

            string title = MApplication.Translate("Error", "Error");
            string message = "";
            // Every branch queues its message with PostponeExecuteInUI instead of showing it
            // directly.
            switch (ex.Code)
            {
                 
                case ErrorCodes.LOGIN_INVALID_PASSWORD:
                    {
                        message = MApplication.Translate("AccessDenied", "Access denied");
                        //Internet is working.                      
                        MApplication.Instance.PostponeExecuteInUI(() =>
                        {
                            MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                        });
                        break;
                    }

                // Both codes get the same long-token message; ex.Message is passed to Translate as
                // an extra argument.
                case 20074:
                case 20075:
                    {
                        //long token is wrong for example - it should not happen. 
                        message = MApplication.Translate("MOTLongTokenNotFound", "MOT long token not found or not correct. Please ask your administrator to reactivate it.", ex.Message);
                        //Internet is working.                      
                        MApplication.Instance.PostponeExecuteInUI(() =>
                        {
                            MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                        });
                        break;
                    }

                default:
                    {
                        // Any other code shows the exception's own message.
                        MApplication.Instance.PostponeExecuteInUI(() =>
                        {
                            //for all other exceptions                        
                            MApplication.Instance.ShowMessage(title, ex.Message, MessageType.Error);
                        });
                        break;
                    }
            }
        }


        protected virtual void HandleLongTokenLoginResult(MUserInfo user, MLoginInfo loginResult)
        {
            //if user has valid long token - we have to login with long token
            if (loginResult != null)
            {
                // Takes the session token and the username from the server response, overriding
                // what was typed.
                user.SessionToken = loginResult.SessionToken;
                user.Username = loginResult.User.Username;
                MLApplication.MLInstance.ResourceModel.SetUserInfo(user, false);

                // The comparison is case-sensitive and does not trim. Any difference from the
                // stored username clears all cached data before the session is created.
                if (MLApplication.MLInstance.Preferences.Username != null && !MLApplication.MLInstance.Preferences.Username.Equals(Username))
                {
                    MLApplication.MLInstance.ClearAll();
                }
                MSessionInfo sessionInfo = MLApplication.MLInstance.CreateSessionInfo(loginResult);
                // User info is set twice: first without session info, then with the session built
                // from this response.
                MLApplication.MLInstance.ResourceModel.SetUserInfo(user, true, sessionInfo);
            }



            // Runs even when loginResult is null.
            MLApplication.MLInstance.ResourceModel.Store();

        }

        protected virtual MLongLoginInfo PreLogin(CancellationToken? ct, MUserInfo user)
        {
            // Without a stored long token, null is returned and no server call is made.
            if (String.IsNullOrEmpty(LongSessionTokenStorage.Instance.GetLongToken()))
            {
                Logger.error("Long token missing!!");
                return null;
            }
            MLoginRequest request = CreateLoginRequest(true);
            MLongLoginInfo loginInfo = MLApplication.MLInstance.MonoService.DoPrelogin(ct, request);
            // The flag is stored, and the main communication manager is activated, even when the
            // prelogin returns null.
            MLApplication.MLInstance.Preferences.StoreValue("LONG_TOKEN_RESOURCE", "true");

            MLApplication.MLInstance.MainCommunicationManager.Activate();
            MLApplication.MLInstance.MainCommunicationManager.NotifySessionExpired(DateTime.Now);

            if (loginInfo == null)
            {
                return null;
            }

            user.SessionToken = loginInfo.SessionToken;

            MLApplication.MLInstance.ResourceModel.SetUserInfo(user, false);
            // Cancellation is checked before each follow-up step. If the token is cancelled
            // between the two checks, the new long token is saved but not confirmed.
            if (ct == null || !ct.Value.IsCancellationRequested)
            {
                // Replaces the stored long token with the rotated one that the server returned.
                LongSessionTokenStorage.Instance.ReplaceLongTokenAndExpire(loginInfo.NewLongToken, loginInfo.NewLongTokenExpires.Value);
            }

            if (ct == null || !ct.Value.IsCancellationRequested)
            {
                MConfirmLongSessionRequest confirmRequest = new MConfirmLongSessionRequest { Guid = MLApplication.MLInstance.DeviceGuid };
                MLApplication.MLInstance.MonoService.ConfirmLongToken(ct, confirmRequest);
            }

            return loginInfo;
        }

        protected virtual MLoginRequest CreateLoginRequest(bool prelogin)
        {
            // Every request carries the current long token, the device GUID and the local time.
            return new MLoginRequest
            {
                Username = _username,
                MotTime = DateTime.Now,
                Token = LongSessionTokenStorage.Instance.GetLongToken(),
                Guid = MLApplication.MLInstance.DeviceGuid,
                AppInfo = MLApplication.MLInstance.GetApplicationInfo()
            };
        }
        /// <summary>
        /// Use to decide if login login as username+password or as corporate login
        /// </summary>
        /// <remarks>
        /// Note that userdata calls this - this is called from xamarin bottom nav bar action - don't change the signature
        /// </remarks>
        public virtual void ExecuteLogin(object userData = null)
        {
            object userd = userData;
            // Only an object of exactly type SSOContext counts as corporate; any other value, such
            // as the boolean from biometric login, is passed through unchanged.
            if (userData != null && userData.GetType().Equals(typeof(SSOContext)))
            {
                userd = userData as SSOContext;
            }
            // If a test server address is stored for this username, it becomes the selected server
            // before the event starts.
            if (MLApplication.MLInstance.GetStoreTestServrAddress(Username) != null)
            {
                MLApplication.MLInstance.Preferences.SelectedServerAddress = MLApplication.MLInstance.GetStoreTestServrAddress(Username);
            }
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(OnLoginPre, OnLoginBack, OnLoginPost), userd);
        }
        /// <summary>
        /// called before executing login process. Returning false in MEvent
        /// will cause login process to cancel.
        /// </summary>
        /// <remarks>
        /// This method is invoked from ExecuteEvent method.</remarks>
        /// 
        /// <param name="ev">The event.</param>
        public virtual EventResult OnLoginPre(MEvent ev)
        {

            // For SSO, the context becomes the result value, and OnLoginBack reads it from
            // param.ResultValue to detect a corporate login.
            if (ev.Additional != null && ev.Additional.GetType().Equals(typeof(SSOContext)))
            {
                // username was checked in SSO login before - don't need here.
                return EventResult.OK(ev.Additional as SSOContext);
            }

            // A username is required, plus either a password or a second factor. For example, a
            // username with an empty password and a second factor "123456" goes ahead. Returning
            // Canceled stops the event without a message.
            if (Username.IsNullOrEmpty() || (Password.IsNullOrEmpty() && SecondFactor.IsNullOrEmpty()))
            {
                return EventResult.Canceled();
            }

            // Trimming goes through the setter, so "bob " becoming "bob" clears the profile list,
            // and profiles are fetched again in OnLoginBack.
            Username = Username.Trim();

            UserLoggedIn = false;
            return EventResult.OK(null);
        }
        /// <summary>
        /// Calls the MainService. In case of success, navigation to main screen
        /// is requested</summary>
        ///                 
        /// <remarks>
        /// This method is invoked from ExecuteEvent method.</remarks>
        /// 
        /// <param name="ev">Event object</param>
        /// <param name="param">
        /// Parameters to event</param>
        /// 
        /// <returns>
        /// 
        /// login or requesting tan step result</returns>

        public virtual EventResult OnLoginBack(MEvent ev, EventResult param)
        {
            MLApplication.MLInstance.InitializeCommunicationManager(false);
            TelemetryManager.Instance.StartMetricTime(TelemetryManager.LoginTime, false);
            MApplicationInfo appInfo = MLApplication.MLInstance.GetApplicationInfo();
            MLoginInfo loginResult = null;

            bool corporateLogin = false;
            // The corporate flag comes from the result value that OnLoginPre produced.
            if (param.ResultValue != null && param.ResultValue.GetType().Equals(typeof(SSOContext)))
            {
                corporateLogin = true;
            }

            // PrepareLogin returns false when the version check has taken over; ExecuteLogin is
            // then run again later from that check's callback.
            if (!PrepareLogin(corporateLogin))
            {
                return EventResult.Canceled();
            }

            NlsSynchronizationHandler.Enabled = true;

            try
            {
                // Returns false when no profile exists or the user still has to choose one from
                // several; the login then stops without calling DoLogin.
                if (!HandleLoginProfile(corporateLogin))
                {
                    return EventResult.Canceled();
                }

                MDeviceInfo platformInfos = MLApplication.MLInstance.GetPlatformInfos();
                loginResult = MLApplication.MLInstance.MonoService.DoLogin(appInfo, platformInfos);
            }
            catch (CommunicationException ex)
            {
                if (ex.Code == ErrorCodes.LOGIN_TAN_STEP_NEEDED)
                {
                    // Returning null keeps the login screen as it is and only shows the
                    // second-factor field. When TOTP is enabled, a fresh token is filled in for
                    // the next attempt.
                    MApplication.Instance.PostponeExecuteInUI(() => SecondFactorEnabled = true);

                    //set next valid token
                    if (TOTPHandler.Instance.TimeBasedOneTimePasswordEnabled)
                        this.SecondFactor = TOTPHandler.Instance.GetNewTOTPToken();
                    return null; //do not change state just enable 2 step authentication
                }
                else if (ex.Code == ErrorCodes.LOGIN_INVALID_PASSWORD)
                {
                    string title = MApplication.Translate("Error", "Error");
                    string message = MApplication.Translate("AccessDenied", "Access denied");
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);

                    //stop communication
                    MLApplication.MLInstance.StopCommunicationManager();

                    // After a wrong password, the second factor and the profile data are reset, so
                    // the next attempt fetches profiles and a session again.
                    SecondFactor = null;
                    SecondFactorEnabled = false;
                    Profiles.Clear();
                    Profile = null;


                    return EventResult.Canceled();
                }
                else if (ex.Code == ErrorCodes.LOGIN_VALIDATION_EXCEPTION)
                {
                    string title = MApplication.Translate("Error", "Error");
                    string message = ex.Message;
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                    //stop communication
                    MLApplication.MLInstance.StopCommunicationManager();
                    return EventResult.Canceled();
                }



                // Other codes are rethrown to the caller of this step.
                throw;
            }

            if (loginResult != null)
            {
                Preferences preferences = MLApplication.MLInstance.Preferences;

                // The cache is cleared when the server asks for it, or when the stored username
                // differs after trimming and ignoring case, or when a stored language or country
                // differs from the result. For example, stored "Bob" against typed "bob " does not
                // clear, but stored language "de" against a result of "en" does.
                if ((loginResult.User != null && loginResult.User.ClearCacheRequest) || !String.IsNullOrEmpty(preferences.Username) && !String.Equals(preferences.Username.Trim(), Username?.Trim(), StringComparison.CurrentCultureIgnoreCase)
                    || (!String.IsNullOrEmpty(preferences.Language) && !String.Equals(preferences.Language, loginResult.Language)) || (!String.IsNullOrEmpty(preferences.Country) && !String.Equals(preferences.Country, loginResult.Countrycode)))
                {
                    MLApplication.MLInstance.ClearAll();
                    MonoService.Instance.SetCacheCleared(new ClearCacheResultHandler());
                    loginResult.User.ClearCacheRequest = false;
                }

                MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
                if (!corporateLogin)
                {
                    // For password logins the session token comes from tmpSessionInfo, set by
                    // CreateSession; an SSO login keeps the token set in
                    // OnSSOAuthenticationResult.
                    userInfo.SessionToken = tmpSessionInfo.SessionToken;
                }
                // The password is never kept in the stored user info. A used second factor is kept
                // only as the mask "***".
                userInfo.Password = null;
                if (!MLApplication.MLInstance.ResourceModel.UserInfo.SecondFactor.IsNullOrEmpty())
                {
                    userInfo.SecondFactor = "***";
                }
                else
                {
                    userInfo.SecondFactor = null;
                }

                MLApplication.MLInstance.ResourceModel.SetUserInfo(userInfo, true, tmpSessionInfo);
            }

            MLApplication.MLInstance.ResourceModel.Store();

            if (LongTokenEnabled && !CorporateLoginEnabled)
            {
                MLongSessionRequest longSessionRequest = CreateLongSessionRequest();
                longSessionRequest.Guid = MLApplication.MLInstance.DeviceGuid;
                MLongSessionResponse longSessionResponse = null;
                try
                {
                    // A failure to create the long session is only logged. The finally block still
                    // stores the response, which may be null, and sets the LONG_TOKEN_RESOURCE
                    // flag.
                    longSessionResponse = MLApplication.MLInstance.MonoService.CreateLongSession(longSessionRequest);
                }
                catch (Exception ex)
                {
                    Logger.error(ex);
                }
                finally
                {
                    MLApplication.MLInstance.StoreLongSessionTokenInfo(longSessionResponse);
                    MLApplication.MLInstance.Preferences.StoreValue("LONG_TOKEN_RESOURCE", "true");
                }
            }

            return EventResult.OK(loginResult);
        }

        protected virtual MLongSessionRequest CreateLongSessionRequest()
        {
            // Returns an empty request that subclasses can fill; OnLoginBack adds the device GUID.
            return new MLongSessionRequest();
        }

        protected bool PrepareLogin(bool corporateLogin)
        {
            // Corporate logins skip all of this and always return true.
            if (!corporateLogin)
            {
                // With no profile chosen yet, this is a first pass. The user info is reset to
                // empty so that the version check runs without credentials.
                if (String.IsNullOrEmpty(Profile))
                {
                    //try to get profile list from store login version if exists
                    //user info must be set when driver config is used to login
                    MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo { Username = null, Password = null }, false);
                    //preload user info to get motVersion if provided
                    if (MLApplication.MLInstance.ApplicationVersionManager.VerifyInitialMotVersion(true, () => { ExecuteLogin(); }) == false)
                    {
                        MLApplication.MLInstance.Preferences.Username = MLApplication.MLInstance.SaveLastUsername ? Username : null;
                        ///login will start again from ExecuteLogin after the store login version
                        return false;
                    }

                    // Changed credentials, or no user info, throw away the earlier profile and
                    // second-factor choice, so they are not sent with another user's login.
                    if (MLApplication.MLInstance.ResourceModel.UserInfo == null || Username != lastUsedUsername || Password != lastUsedPassword)
                    {
                        Profile = null;
                        SecondFactor = null;
                    }

                    lastUsedUsername = Username;
                    lastUsedPassword = Password;

                    MLApplication.MLInstance.ResourceModel.SetUserInfo(new MUserInfo { Username = Username, Password = Password, SecondFactor = SecondFactor, Profile = Profile }, false);
                }
                else
                {
                    // A profile is already chosen, as on the second pass after ChooseProfile, so
                    // only that profile is written into the existing user info.
                    MLApplication.MLInstance.ResourceModel.UserInfo.Profile = Profile;
                }
            }

            return true;
        }

        protected virtual bool HandleLoginProfile(bool corporateLogin)
        {
            if (corporateLogin)
            {
                return true;
            }

            // A chosen profile means profiles and a session were fetched on an earlier pass, so no
            // new request is needed.
            if (!String.IsNullOrEmpty(Profile))
            {
                return true;
            }

            Profiles.Clear();
            // A single call returns both the profile list and a new session.
            MProfilesAndSessionResult profilesAndSession = MonoService.Instance.GetProfilesAndCreateSession();

            return HandleProfilesAndSessionResult(profilesAndSession);
        }

        protected virtual bool HandleProfilesAndSessionResult(MProfilesAndSessionResult profilesAndSession)
        {
            // A null result and an empty or null profile list are treated the same: an error is
            // shown, communication stops, and false is returned.
            if (profilesAndSession == null || !profilesAndSession.Profiles.OrEmptyIfNull().Any())
            {
                string title = MApplication.Translate("Error", "Error");
                string message = MApplication.Translate("NoMonoMOT_Profiles", "The user has not any MonoMOT profile");
                MApplication.Instance.ShowMessage(title, message, MessageType.Error);

                MLApplication.MLInstance.StopCommunicationManager();
                return false;
            }

            // The session is created before the profile count is checked, so it is kept for the
            // second pass after the user picks a profile.
            CreateSession(profilesAndSession);

            // With more than one profile the user must choose, so false is returned at once while
            // ChooseProfile fills the list asynchronously. With exactly one profile it is selected
            // straight away.
            if (profilesAndSession.Profiles.OrEmptyIfNull().Count() > 1)
            {
                ChooseProfile(profilesAndSession.Profiles);
                return false;
            }

            Profiles.Set(profilesAndSession.Profiles);
            Profile = Profiles[0];
            return true;
        }

        protected void CreateSession(MProfilesAndSessionResult profilesAndSession)
        {
            // The session info is kept in tmpSessionInfo for OnLoginBack.
            tmpSessionInfo = MLApplication.MLInstance.CreateSessionInfo(profilesAndSession.SessionInfo);

            MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
            // An existing session token is never overwritten. Only when a new non-empty token is
            // set are the password dropped and the second factor masked.
            if (userInfo.SessionToken == null)
            {
                userInfo.SessionToken = tmpSessionInfo.SessionToken;
                if (!String.IsNullOrEmpty(tmpSessionInfo.SessionToken))
                {
                    userInfo.Password = null;
                    if (!MLApplication.MLInstance.ResourceModel.UserInfo.SecondFactor.IsNullOrEmpty())
                    {
                        userInfo.SecondFactor = "***";
                    }
                    else
                    {
                        userInfo.SecondFactor = null;
                    }
                }
            }
            userInfo.Profile = Profile;

            MLApplication.MLInstance.ResourceModel.SetUserInfo(userInfo, false, tmpSessionInfo);
        }


        /// <summary>
        /// Enter in the page's username, password or second-factor field ($root.onPressEnter):
        /// logs in as the login button does.
        /// </summary>
        public void onPressEnter()
        {
            // Goes through the command, so nothing happens while LoginCommand is disabled because
            // no server is selected.
            if (LoginCommand.CanExecute(null))
                LoginCommand.Execute(null);
        }

        /// <summary>
        /// Does corporate login request
        /// </summary>
        public void DoCorporateLogin()
        {
            //InitializeCommunicationManager at his point to make login as quick as possible.

            MApplication.Instance.PostponeExecuteBack(() =>
            {
                // Runs through PostponeExecuteBack, so the communication setup and version check
                // stay off the caller.
                MLApplication.MLInstance.InitializeCommunicationManager();

                // If the initial version check fails, the user is logged out instead of starting
                // SSO.
                if (!MLApplication.MLInstance.ApplicationVersionManager.VerifyInitialMotVersion(true))
                {
                        MLApplication.MLInstance.Logout();
                        return;
                }

                Logger.info("LoginViewModel.DoCorporateLogin");
                // Repeated taps within the timer interval are ignored; _busy is set here and
                // cleared only by the timer tick.
                if (_busy)
                {
                    Logger.warn($"LoginViewModel.DoOidcLogin: another 'DoOidcLogin' process already started");
                    return;
                }

                _busy = true;
                MultiClickPreventTimer = new EvviRel.AppBase.Utilities.Timer(2000) { RaiseAtStartup = false };
                MultiClickPreventTimer.Tick += OnMultiClickPreventTimer;
                MultiClickPreventTimer.Start();


                // SSO completion arrives later in OnSSOAuthenticationResult, the callback
                // registered in the constructor.
                SSOContext.Instance.StartSSO();

            }, true);
        }

        private void OnMultiClickPreventTimer(object sender, EventArgs e)
        {
            // Stops the timer and drops it, so each DoCorporateLogin gets a fresh timer.
            MultiClickPreventTimer.Stop();
            MultiClickPreventTimer = null;
            _busy = false;
        }
        #endregion login

        #region PROFILE SELECTION

        /// <summary>
        /// async void, so the caller gets control back at the await and can't wait for the
        /// selection or catch its errors.
        /// </summary>
        private async void ChooseProfile(List<string> profiles)
        {
            Profiles.Set(profiles);
            // add delay to give collection a chance to be validated in UI (code behind uses delayed validation)
            // this fixes following flow issues: received Profiles, UI not validated, profile.set => wrong selection (first item was selected)
            await System.Threading.Tasks.Task.Delay(100);
            // Looks up the stored default profile. When it is found, it is selected and moved to
            // the front of the list passed in; otherwise nothing is selected.
            int pos = profiles.IndexOf(MLApplication.MLInstance.Preferences.GetStoredValue(MLDefaultProfileSelectionVM.DEFAULT_PROFILE, null));
            if (pos >= 0)
            {
                Profile = pos >= 0 ? profiles[pos] : profiles[0];
                profiles.Remove(Profile);
                profiles.Insert(0, Profile);
            }
            // Communication stops after the choice. The next login then takes the branch of
            // PrepareLogin and HandleLoginProfile that has a profile, and reuses the session.
            MLApplication.MLInstance.StopCommunicationManager();
        }
        #endregion profile selection

        #region POST LOGIN
        /// <summary>
        /// Called after executing login process successfull
        /// </summary>
        public virtual void OnLoginPost(MEvent ev, EventResult param)
        {
            // Any result that is not an MLoginInfo, including a cancelled or null result, skips
            // the whole post step.
            MLoginInfo loginResult = param.ResultValue as MLoginInfo;

            if (loginResult != null)
            {
                // Records whether this session came from SSO, based on the SSOContext passed
                // through as ev.Additional.
                if (ev.Additional != null && ev.Additional.GetType().Equals(typeof(SSOContext)))
                    MLApplication.MLInstance.Preferences.StoreValue("OIDC_LOGGED_IN", "1");
                else
                    MLApplication.MLInstance.Preferences.StoreValue("OIDC_LOGGED_IN", "0");

                // True only when the login came from ExecuteBiometricLogin; in that case the
                // password is already encrypted, and no offer is made.
                bool? savePassWithBiometricEncrypt = ev.Additional as bool?;
                if (BiometricLoginSupported && BiometricLoginEnabled() && MApplication.Instance.Platform.BiometricAssistedEncrypt != null && !BiometricLoginRejected())
                {
                    if (savePassWithBiometricEncrypt != true)
                    {
                        #region BIOMETRIC LOGIN NOT REJECTED and PASSWORD SAVED FIRST TIME CREATE KEY AND SAVE PASS WITH ENCRYPT
                        MEventHandler OnYes = new MEventHandler((evv) =>
                        {
                            MLApplication.MLInstance.Preferences.SecureStoreValue(BIO_METRIC_LOGIN_REJECTED, "0");
                            var user = MLApplication.MLInstance.Preferences.GetSecuredStoredValue<string>("LastUser", "");
                            // On "Yes" the flag is cleared and the current Password is encrypted
                            // under the biometric key. The result is stored as LastCipherPassword,
                            // which ExecuteBiometricLogin decrypts later.
                            MApplication.Instance.Platform.BiometricAssistedEncrypt.AuthenticateAndEncrypt(Password, BIOMETRIC_LOGIN_KEY,
                                "Biometric login", MApplication.Translate("BiometricLogin.SaveLogisAs", "Next time login as {0}", user), "Not now",
                                (EncryptedData encrypted) =>
                                {
                                    MLApplication.MLInstance.Preferences.StoreValue("LastCipherPassword", encrypted.ToString());
                                });

                            return null;
                        });


                        MEventHandler OnNo = new MEventHandler((evv) =>
                        {
                            // On "No", "1" is stored, so BiometricLoginRejected stops the
                            // constructor's auto-start and this offer until the user starts
                            // biometric login by hand.
                            MLApplication.MLInstance.Preferences.StoreValue(BIO_METRIC_LOGIN_REJECTED, "1");
                            return null;
                        });

                        // The dialog is shown, and OnLoginSuccessfull below runs without waiting
                        // for the answer.
                        MApplication.Instance.ShowYesNoCancelMessage("Confirm", "Do you want use biometric login?",
                                                        OnYes, OnNo, null, null);


                        #endregion
                    }
                }


                OnLoginSuccessfull(loginResult);
            }
        }

        protected virtual void OnLoginSuccessfull(MLoginInfo loginResult)
        {
            // Marks the user as logged in. OnLoginPre sets this back to false at the start of the
            // next password login.
            UserLoggedIn = true;

            ParametersStorage.Instance.Set(loginResult.Parameters);

            // Resets the stored checksum table to empty.
            SmallStuffStorage.Instance.Store("SMALL_STUFF_CRC", 0, new Dictionary<int, long>());

            // The username is kept only when SaveLastUsername is on; otherwise it is cleared.
            MLApplication.MLInstance.Preferences.Username = MLApplication.MLInstance.SaveLastUsername ? Username : null;

            if (MLApplication.MLInstance.SaveLastPassword)
            {
                MLApplication.MLInstance.Preferences.SecureStoreValue("LastUser", Username);
                // Username and password are saved in secure storage, which the constructor reads
                // to prefill the password for the same user.
                MLApplication.MLInstance.Preferences.SecureStoreValue("LastPassword", Password);
            }

            UpdateLanguage(loginResult);
            MLApplication.MLInstance.Preferences.WorkingCountry = loginResult.WorkingCountry;

            MLApplication.MLInstance.ResourceModel.User = loginResult.User;

            MLApplication.MLInstance.ResourceModel.SetGrantedRoles(loginResult.Grants);

            if (MApplication.Instance.Nls != null)
            {
                // The locale is set from the preferences that UpdateLanguage has just written, so
                // that call must come first.
                MApplication.Instance.Nls.SetLocale(MLApplication.MLInstance.Preferences.Language, MLApplication.MLInstance.Preferences.Country);
            }

            // Hands control to the application-level success handling as the last step.
            MLApplication.MLInstance.OnLoginSuccessfull(true);
        }

        protected virtual void UpdateLanguage(MLoginInfo loginResult)
        {
            // Takes language and country from the server result; subclasses can override this to
            // change how the language is chosen.
            MLApplication.MLInstance.Preferences.UpdateLanguage(loginResult.Language, loginResult.Countrycode, false);
        }

        #endregion POST LOGIN

        #region OVERRIDE
        /// <summary>
        /// Defines _cmproutine related stuffs
        /// </summary>       
        public override void AssignMenuCommands(XScreen xcs)
        {
        }

        private void OnDBEvent(Object sender, DatabaseEvent e)
        {
            switch (e.EventType)
            {
                case DatabaseEventType.LongToken_Updated:
                    // A long-token update can change IsLongTokenAvailable, so bindings are told to
                    // read it again.
                    OnPropertyChanged("IsLongTokenAvailable");
                    break;
            }
        }

        /// <summary>
        /// The method is called by XApplication after current screen is shown. The method
        /// signature is inherited from <see cref="XViewModel"/></summary>
        /// 
        /// <param name="screen">
        /// Current screen information</param>
        /// 
        /// <param name="direction">
        /// The direction from which the screen has been activated.</param>
        public override void Activated(XScreen screen, ActivationDirection direction)
        {
            // Raises a change notification for "LongTokenValid" each time the screen becomes
            // active.
            OnPropertyChanged("LongTokenValid");
        }

        public void DoLongTokenLogin()
        {
            // Public entry point for the long-token login, taking the same path as
            // ExecuteLongTokenLogin.
            ExecuteLongTokenLogin();
        }

        #endregion OVERRIDE
    }
}
