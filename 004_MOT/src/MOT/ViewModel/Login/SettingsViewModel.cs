/*
 * View model for the settings page. The constructor copies the stored server list, the selected
 * address, the photo resolution and the feature flags into bindable properties, and wires each
 * button to a command. The page's edits stay in fields until one of three methods writes them back
 * to preferences: Deactivated, OnSaveSettings or the send-log step. Most actions run through
 * platform events, where the second delegate does the work. The forgot-password request is a
 * blocking form POST built from the stored server address.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Storage;
using EvviRel.AppBase.otp;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.WebView;
using MOT.Model;
using MOT.ViewModel.InventoryCounting;

namespace MOT.ViewModel.Login
{
    public class SettingsViewModel : XViewModel
    {
        protected MMenuCommand miCancel;
        protected MMenuCommand miConfirm;

        private string _username;
        private string _password;
        /// <summary>
        /// Backing field for TOTPUri. The preference keeps the handler's result for this value, not
        /// the raw value.
        /// </summary>
        private string totpuri;
        private bool _showClearCertificate;
        private bool _ShowForgotPassword;
        private string _serverAddress;
        /// <summary>
        /// Counts clicks on the address label. From the tenth click on, OnAddressClick adds the
        /// test servers to the list.
        /// </summary>
        private int NOfAddressClick;

        /// <summary>
        /// Header and message for the clear-cache notice. They are translated on the first clear
        /// and reused after that.
        /// </summary>
        private string _tmpClearCacheHeader;
        private string _tmpClearCacheMsg;

        public RelayCommand SaveSettingsCommand { get; private set; }
        public RelayCommand ClearCacheCommand { get; private set; }
        public RelayCommand SendLogToServerCommand { get; private set; }
        public RelayCommand ClearClientCertificatesCommand { get; private set; }
        public RelayCommand ClearAttachmentsCommand{ get; private set; }
        public RelayCommand BarcodeScannerConfigCommand { get; private set; }

        /// <summary>
        /// Virtual, so subclasses can override it. The constructor sets it from AppConfig, and it
        /// is false when there is no config.
        /// </summary>
        public virtual bool ServerAddressEditable { get; set; }

        public RelayCommand ForgotPasswordCommand { get; private set; }

        public List<MLOVEntry> PhotoResolutions { get; set; }

        public string Username {
            get { return _username; }
            set { this.SetProperty(ref _username, value); }
        }

        public string Password {
            get { return _password; }
            set { this.SetProperty(ref _password, value); }
        }

        public bool TOTPEnabled {
            get {
                return TOTPHandler.Instance.TimeBasedOneTimePasswordEnabled;
            }
        }

        /// <summary>
        /// Setting the value raises the change first, then passes the value to the TOTP handler
        /// with false, then stores the handler's result under the "totpuri" preference.
        /// </summary>
        public string TOTPUri
        {
            get { return totpuri; }
            set { this.SetProperty(ref totpuri, value);
                var result = TOTPHandler.Instance.SetTOTPData(value, false);
                MLApplication.MLInstance.Preferences.StoreValue("totpuri", result); 
            }
        }

        public bool ShowClearCertificate {
            get { return _showClearCertificate; }
            set { this.SetProperty(ref _showClearCertificate, value); }
        }

        public bool ShowForgotPassword
        {
            get { return _ShowForgotPassword; }
            set { this.SetProperty(ref _ShowForgotPassword, value); }
        }

        public List<ForceLayoutOption> ForceLayoutOptions { get; private set; }

        /// <summary>
        /// Has no backing field. It reads and writes the preference directly, so a change is stored
        /// at once, unlike ServerAddress, which is written back only on deactivation or save.
        /// </summary>
        public LayoutOptionType SelectedForceLayout
        {
            get => MLApplication.MLInstance.Preferences.SelectedForceLayout;
            set => MLApplication.MLInstance.Preferences.SelectedForceLayout = value;
        }

        /// <summary>
        /// The medium entry, with code "1". It is the middle item of PhotoResolutions and the
        /// fallback code when Deactivated finds PhotoResolution null. Being static, it is
        /// translated once, when the type is first used.
        /// </summary>
        private static readonly MLOVEntry DefaultResolution = new MLOVEntry
        {
            Code = "1",
            Text = MApplication.Translate("Settings_MediumPhotoResolution", "Medium")
        };

        public string ServerAddress {
            get { return _serverAddress; }
            set { this.SetProperty(ref _serverAddress, value); }
        }

        public ObservableRangeCollection<ServerAddress> ServerAddresses { get; set; }

        public string ApplicationVersion { get; set; }

        public string PhotoResolution { get; set; }

        /// <summary>
        /// Starts from the stored settings: the server list and selected address, the stored photo
        /// resolution, and the commands of the page's buttons.
        /// </summary>
        public SettingsViewModel()
        {
            SaveSettingsCommand = new RelayCommand(OnSaveSettings);
            ClearCacheCommand = new RelayCommand(OnClearCache);
            SendLogToServerCommand = new RelayCommand(OnSendLogToServer);
            ClearClientCertificatesCommand = new RelayCommand(OnClearClientCertificates);
            ClearAttachmentsCommand = new RelayCommand(OnClearAttachments);
            BarcodeScannerConfigCommand = new RelayCommand(OpenBarcodeScannerConfig);
            ForgotPasswordCommand = new RelayCommand(OnForgotPasswordCommand);

            // Null-conditional: a missing AppConfig makes the address read-only.
            ServerAddressEditable = MLApplication.MLInstance.AppConfig?.ServerAddressEditable ?? false;
            // Wraps the stored addresses in an observable collection, so the list can be replaced
            // later and the page sees the change.
            ServerAddresses = new ObservableRangeCollection<ServerAddress>(MLApplication.MLInstance.Preferences.ServerAddresses);
            ServerAddress = MLApplication.MLInstance.Preferences.SelectedServerAddress;
            ShowClearCertificate = MLApplication.MLInstance.EnableClearCertificateOnSettingView;
            ShowForgotPassword = MLApplication.MLInstance.ShowForgotPassword;
            ApplicationVersion = MApplication.Instance.Platform.ApplicationVersion;

            // Each entry's code is the enum value as a string. PhotoResolution holds the code of
            // the chosen entry, so it can be parsed back to an int on deactivation.
            PhotoResolutions = new List<MLOVEntry>
            {
                new MLOVEntry { Code = ((int)PhotoResolutionConst.Low).ToString(), Text = MApplication.Translate("Settings_LowPhotoResolution", "Low") },
                DefaultResolution,
                new MLOVEntry { Code = ((int)PhotoResolutionConst.High).ToString(), Text = MApplication.Translate("Settings_HighPhotoResolution", "High") }
            };
            // The stored int becomes a string, so it matches one of the entry codes above.
            PhotoResolution = MLApplication.MLInstance.Preferences.PhotoResolution.ToString();
        }

        /// <summary>
        /// A row of the page's server list was chosen.
        /// </summary>
        public void SelectAddress(ServerAddress address)
        {
            // Only the address string is kept. The choice stays on the page until it is saved or
            // the page is deactivated.
            ServerAddress = address.Address;
        }

        public override void Deactivated(XScreen screen)
        {
            // Writes the address only when it differs from the stored one. The photo resolution is
            // always written.
            if (ServerAddress != MLApplication.MLInstance.Preferences.SelectedServerAddress) {
                MLApplication.MLInstance.Preferences.SelectedServerAddress = ServerAddress;
            }

            // Null falls back to "1", medium. For example, "2" is stored as 2. A value that is not
            // numeric makes int.Parse throw.
            MLApplication.MLInstance.Preferences.PhotoResolution = int.Parse(PhotoResolution ?? DefaultResolution.Code);
        }

        public void OnAddressClick()
        {
            Logger.info("Address click");

            NOfAddressClick++;

            // At ten clicks and on every click after, the stored test addresses are appended to
            // the stored list, and the shown list is replaced with the result.
            if( NOfAddressClick >= 10 ) {
                var addresses = MLApplication.MLInstance.Preferences.ServerAddresses;
                addresses.AddRange( MLApplication.MLInstance.Preferences.TestServerAddresses );

                ServerAddresses.Set( addresses );
            }
        }

        public void OnChangeLocation()
        {
            // The dialog is given this page's ServerAddresses collection, so it lists the same
            // entries.
            var mDialog = new MLChangeServerDialogViewModel( ServerAddresses );
            mDialog.OnCallBackEntrySelected = ( sAdd ) =>
            {
                // Picking the address already shown changes nothing. Any other pick replaces
                // ServerAddress, which is persisted later.
                if( ServerAddress != null && ServerAddress == sAdd.Address )
                    return;

                ServerAddress = sAdd.Address;
            };

            // The dialog is a web view of the HTML page, with mDialog as both its view model and
            // its handler.
            XDialog changeServerAddress = new XDialog( MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy( "/settings/ChangeServerAddressDialogView.html", mDialog, new WebViewHandler(mDialog) ), mDialog );
            XApplication.Instance.NavigateToDialog( changeServerAddress, mDialog );
        }

        private void OnClearCache(object userdata)
        {
            // The event has no pre step. OnClearCacheBack does the clearing.
            MApplication.Instance.Platform.ExecuteEvent( new MEventHandler( null, OnClearCacheBack ), null);
        }

        private EventResult OnClearCacheBack(MEvent ev, EventResult param)
        {
            if( _tmpClearCacheMsg.IsNullOrEmpty() ) {
                _tmpClearCacheHeader = MApplication.Translate( "Information", "Information" );
                _tmpClearCacheMsg = MApplication.Translate( "ClearCacheMessage", "All local cached data successfully cleared" );
            }

            // Clears everything first. The notice is shown only if ClearAll returns.
            MLApplication.MLInstance.ClearAll();

            MApplication.Instance.ShowMessage(_tmpClearCacheHeader, _tmpClearCacheMsg);
            return null;
        }

        /// <summary>
        /// Enter in the send-log credentials ($root.onPressEnter): sends the log as the Send button
        /// does.
        /// </summary>
        public void onPressEnter()
        {
            // Checks CanExecute first, so Enter does nothing when the command is disabled.
            if (SendLogToServerCommand.CanExecute(null))
                SendLogToServerCommand.Execute(null);
        }

        private void OnSendLogToServer(object userdata)
        {
            MApplication.Instance.Platform.ExecuteEvent( new MEventHandler( null, OnSendLogBack ), null );
        }

        private EventResult OnSendLogBack(MEvent ev, EventResult param)
        {
            // Stores the page's address before sending, so a choice not yet saved is in
            // preferences when SendLogToServer runs.
            if( MLApplication.MLInstance.Preferences.SelectedServerAddress != ServerAddress ) {
                MLApplication.MLInstance.Preferences.SelectedServerAddress = ServerAddress;
            }

            MLApplication.MLInstance.SendLogToServer( Username, Password, true );

            return null;
        }

        private void OnForgotPasswordCommand(object userdata)
        {
            MApplication.Instance.Platform.ExecuteEvent( new MEventHandler( OnForgotPasswordPre, OnForgotPasswordBack ), null );
        }

        private EventResult OnForgotPasswordPre(MEvent ev)
        { 
            // Pre step: an empty or null username shows an error and cancels, so
            // OnForgotPasswordBack never runs.
            if(Username.IsNullOrEmpty()) {
                MApplication.Instance.ShowMessage( MApplication.Translate( "Error", "Error" ), MApplication.Translate( "Settings_InvalidEmail", "Please add a valid username" ) );
                return EventResult.Canceled();
            }

            return EventResult.OK(null);
        }

        private EventResult OnForgotPasswordBack(MEvent ev, EventResult param)
        {
            // Sends to the stored SelectedServerAddress, not the address currently shown on the
            // page.
            SendForgotPassword(MLApplication.MLInstance.Preferences.SelectedServerAddress, Username);
            return null;
        }

        private static string FixUrl(string value)
        {
            value = value.Trim();
            if (!value.EndsWith("/mRic-app/auths"))
            {
                if (value.EndsWith("/"))
                {
                    value = value.Substring(0, value.Length - 1);
                }

                value = value + "/mRic-app/auths";
            }

            return value;
        }

        public void SendForgotPassword(string url, string userName = null)
        {
            var request = Uri.EscapeUriString(FixUrl(url));
            // The false passed to HttpClient leaves the platform handler undisposed when the
            // client is disposed.
            HttpMessageHandler httpClientHandler = MApplication.Instance.Platform.ConnectionBuilder.CreateCustomHttpMessageHandler();
            try
            {
                using (var httpClient = new HttpClient(httpClientHandler, false))
                {
                    // Waits up to 120 seconds. With ExpectContinue off, the body is sent without
                    // waiting for a 100-Continue reply.
                    httpClient.Timeout = TimeSpan.FromSeconds(120);
                    httpClient.DefaultRequestHeaders.ExpectContinue = false;

                    using (var message = new HttpRequestMessage(HttpMethod.Post, new Uri(request)))
                    {
                        // The form body sends the fixed action "reset_pw_start" and the username
                        // taken from the Username property.
                        message.Content = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            {"action", "reset_pw_start"},
                            {"username", Username}
                        });

                        Logger.info($"{this} Send forgot password...");
                        // .Result blocks the caller until the headers arrive. ResponseHeadersRead
                        // means the response body is never read.
                        using (var responseMessage =
                            httpClient.SendAsync(message, HttpCompletionOption.ResponseHeadersRead).Result)
                        {
                            Logger.info($"{this} Server has response.");
                            // Handling by status: 200 shows a success message; 403 throws
                            // UnauthorizedAccessException; 408 is only logged, with no message and
                            // no exception; any other status throws UploaderCommunicationException
                            // carrying the status code.
                            if (responseMessage.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                Logger.info($"{this} forgot password response not OK!");

                                if (responseMessage.StatusCode == System.Net.HttpStatusCode.Forbidden)
                                    throw new UnauthorizedAccessException("Session expired");
                                if (responseMessage.StatusCode != System.Net.HttpStatusCode.RequestTimeout)
                                {
                                    Logger.error( $"Error: {responseMessage.StatusCode}\n {responseMessage.ToString()}");
                                    throw new UploaderCommunicationException((int) responseMessage.StatusCode,
                                        MApplication.Translate("ForgotPasswordBadRequesr", "Forgot password server error"));
                                }
                                
                                Logger.error($"RequestTimeout : {responseMessage.StatusCode}\n {responseMessage.ToString()}");
                            }
                            else
                            {
                                MLApplication.MLInstance.ShowMessage(MApplication.Translate( "Information", "Information" ), MApplication.Translate("RequestSentSuccessfully", "Request successfully sent"));
                            }
                        }
                    }
                }
            }
            catch (System.Net.WebException e)
            {
                // A WebException is wrapped with code -1. CommunicationException,
                // TaskCanceledException and UnauthorizedAccessException are rethrown unchanged,
                // and anything else is wrapped in a CommunicationException.
                Logger.error(e);
                throw new CommunicationException(-1, e.Message, e);
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.info("Send forgot password Error:");
                Logger.error(ex);
                throw new CommunicationException(ex.Message);
            }
        }

        private void OnClearClientCertificates(object userdata)
        {
            try {
                // On failure the error is shown and the exception is rethrown, so the success
                // message appears only when clearing returns normally.
                MApplication.Instance.Platform.ClearClientCertificate();
            } catch( Exception ex ) {
                MApplication.Instance.ShowMessage( MApplication.Translate( "Error", "Error" ), ex.Message, MessageType.Error );
                throw;
            }

            MApplication.Instance.ShowMessage( MApplication.Translate( "Information", "Information" ), MApplication.Translate( "ClearClientCertificate", "Client Certification successfully cleared" ) );
        }

        private void OnClearAttachments(object userdata)
        {
            try {
                // Same pattern as clearing certificates: the error is shown, then rethrown, and
                // success is reported only without an exception.
                MApplication.Instance.Platform.FileSystemService.RemoveAllAttachmentTempFiles();
            } catch( Exception ex ) {
                MApplication.Instance.ShowMessage( MApplication.Translate( "Error", "Error" ), ex.Message, MessageType.Error );
                throw;
            }

            MApplication.Instance.ShowMessage( MApplication.Translate( "Information", "Information" ), MApplication.Translate( "ClearAttachments", "Attachments successfully cleared" ) );
        }
        
        private void OpenBarcodeScannerConfig(object userData = null)
        {
            // The config page's view model comes from the factory and is shown as a web view
            // screen, navigated with NavigationType.Back.
            var barcodeScannerConfigPage = MLApplication.MLInstance.MLViewModelFactory.CreateBarcodeScannerConfig();
            var webView = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/settings/BarcodeScannerConfigView.html", barcodeScannerConfigPage);
            webView.HorizontalAlign = HorizontalAlignMode.Normal;
            XApplication.Instance.NavigateTo(webView, NavigationType.Back);
        }
        
        public virtual void OnSaveSettings(object userDate)
        {
            // Writes only the address, then closes this dialog. The photo resolution is written
            // when the page is deactivated.
            MLApplication.MLInstance.Preferences.SelectedServerAddress = ServerAddress;
            XApplication.Instance.CloseDialog( this, false );
        }

        /// <summary>
        /// Empty: this screen assigns no menu commands.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}
