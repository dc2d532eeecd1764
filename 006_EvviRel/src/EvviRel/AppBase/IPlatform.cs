/*
 * Declares the native-platform surface that shared application code calls: messages and dialogs,
 * screen navigation, database creation, device features such as camera, barcode, serial and
 * Bluetooth ports, push, notifications and web view screens. Every member is only a signature, so
 * what each does is decided by the implementing platform class. The message methods are marked
 * obsolete in favor of MApplication calls, but the attribute's second argument is false, so
 * callers still compile with a warning. Many parameters have defaults, such as NavigationType.Back
 * for SetScreen and FileType.Image for file choosing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Nfc;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.ViewModel;
using EvviRel.AppBase.X;
using System.IO;
using System.Text;
using EvviRel.AppBase.Utils.GPS;

namespace EvviRel.AppBase
{
	/// <summary>
	/// A ILP is an interface over the native
	/// target platform on which is executed the
	/// application.
	/// </summary>
	public interface IPlatform
	{
		/// <summary>
		/// Gives access to biometric-gated encryption; IBiometricAssistedEncrypt defines the key
		/// name and the result callbacks.
		/// </summary>
		Biometric.IBiometricAssistedEncrypt BiometricAssistedEncrypt { get; }

		IEventHandler EventHandler { get; }		
		string StackTrace();
		/// <summary>
		/// Settable, so the stack of screens can be replaced as a whole rather than only pushed or
		/// popped through the navigation methods.
		/// </summary>
		ScreenStack ScreenStack { get; set; }
		IFileSystemService FileSystemService { get; }
		AudioManager AudioManager { get; }
		INfcManager NfcManager { get; }
		GMapUtils GMapUtils { get; }
		BaseBattery Battery { get; }
		
		void OpenUrlInBrowser(String url);
		/// <summary>
		/// Unlike OpenUrlInBrowser, this returns an Action; what invoking it does is left to the
		/// implementation.
		/// </summary>
		Action OpenOidcUrlInBrowser(String url);
		int CurrentThreadId { get; }
		void throwException(string text);		

		int ApplicationType { get; }
		string ApplicationVersion { get; }
		string ApplicationEndpoint { get; }
		string ApplicationURIScheme { get; }

		Boolean EnableMultiChooiseBarcode { get; set; }

		Boolean EnableNativeCodeDatePickerIfImplemented { get; set; }

		/// <summary>
		/// The push callbacks are assignable delegate properties, not events, so assigning one
		/// replaces any earlier handler instead of adding to it.
		/// </summary>
		OnPushEndpiointObtainedDelegate OnPushEndpiointObtained { get; set; }
		OnPushNotificationReceivedDelegate OnPushNotificationReceived { get; set; }

		GPSLocator GPSLocator { get; }

		Boolean IsLandscape { get; }

		Boolean IsPortrait { get; }


		NavigationHandler NavigationHandler { get; set; }
		/// <summary>
		/// Settable, so the factory of HttpMessageHandler instances behind connections can be
		/// swapped at runtime.
		/// </summary>
		Communication.IConnectionBuilder ConnectionBuilder { get; set; }

		void InitializePush();

		void SuspendPush();

		#region UI Utilities

		void SetProgressMessage(string message);

		/// <summary>
		/// This will be the preferred one. Use MApplication.ShowMessageDialog
		/// </summary>
		[Obsolete("Use MApplication.ShowMessageDialog", false)]
		void ShowMessageDialog(MessageDialogInfos infos);

		/// <summary>
		/// Use MApplication.ShowMessage
		/// </summary>
		[Obsolete("Use MApplication.ShowMessage", false)]
		void ShowMessage(
			string title,
			string message,			
			MessageType msgType = MessageType.Info);

		/// <summary>
		/// Use MApplication.ShowMessage
		/// </summary>
		[Obsolete("Use MApplication.ShowMessage", false)]
		void ShowMessage(
			string title,
			string message,
			MEventHandler okHnd,
			MessageType msgType);

		/// <summary>
		/// Use MApplication.ShowMessageAsync
		/// </summary>
		[Obsolete("Use MApplication.ShowMessageAsync", false)]
		Task<MessageResult> ShowMessageAsync(	
			MessageButton[] buttons,
			string title,
			string message);

		/// <summary>
		/// Use MApplication.ShowConfirmMessage
		/// </summary>
		[Obsolete("Use MApplication.ShowConfirmMessage", false)]
		void ShowConfirmMessage(
			string title,
			string message,
			MEventHandler okHnd,
			MEventHandler cancelHnd, 
			object additional = null);

		/// <summary>
		/// Use MApplication.ShowYesNoCancelMessage
		/// </summary>
		[Obsolete("Use MApplication.ShowYesNoCancelMessage", false)]
		 void ShowYesNoCancelMessage(
			string title,
			string message,		
			MEventHandler yesHnd,
			MEventHandler noHnd,
			MEventHandler cancelHnd, 
			object additional);

		/// <summary>
		/// Use MApplication.ShowYesNoCancelMessage
		/// </summary>
		[Obsolete("Use MApplication.ShowYesNoCancelMessage", false)]
		void ShowYesNoCancelMessage(
			string title,
			string message,
			string positiveCaption,
		    string negativeCaption,
			string cancelCaption,
			MEventHandler yesHnd,
			MEventHandler noHnd,
			MEventHandler cancelHnd, 
			object additional);

		/// <summary>
		/// CloseDialog takes the same XDialog instance that was passed to ShowDialog, not an
		/// identifier.
		/// </summary>
		void ShowDialog(XDialog dialog);

		void CloseDialog(XDialog dialog);

		void ExecuteEvent(MEventHandler hnd, object additional = null );
		#endregion
		
		#region Navigation
		void ClearNavigation();

		void SetMainMenu(XMenuScreen menu);

		void ToggleMainMenuVisibility();

		void ResetMainMenuVisibility();

		/// <summary>
		/// type defaults to NavigationType.Back; the other values are Set, Substitute and Sub.
		/// </summary>
		void SetScreen(XScreen screen, NavigationType type = NavigationType.Back );

		void BackToPreviousScreen();

		/// <summary>
		/// Overload that targets a screen by its id; notifyActivation defaults to true.
		/// </summary>
		void BackToPreviousScreen(string screenId, bool notifyActivation = true );

		/// <summary>
		/// Marker-based counterpart of the id overload; every optional parameter defaults to true
		/// except onBackCompleted, which defaults to null.
		/// </summary>
		void BackToPreviousMarker(string marker,
			 bool notifyActivation = true,
			 System.Action onBackCompleted = null,
			 bool doValidation = true);

		/// <summary>
		/// Same defaults as BackToPreviousMarker, plus lastInstack, which defaults to false.
		/// </summary>
		void BackToPreviousScreenModel(XViewModel model,
			bool notifyActivation = true,
			System.Action onBackCompleted = null,
			bool doValidation = true,
			bool lastInstack = false);

		/// <summary>
		/// HasScreenByID and HasScreenByStackMarker are the query counterparts of the id and marker
		/// navigation overloads.
		/// </summary>
		bool HasScreenByID(string screenId);

		bool HasScreenByStackMarker(string marker);

		XScreen CurrentScreen { get; }

		int NumScreens();
		#endregion

		#region Database
		/// <summary>
		/// Of the three CreateDatabase overloads only this one returns an IDatabase; the file-path
		/// and Stream overloads return a path string.
		/// </summary>
		IDatabase CreateDatabase( string identifier );

		/// <summary>
		/// Creates the database.
		/// </summary>
		/// <returns>The database toward the identifier is copied.</returns>
		/// <param name="identifier">Identifier of the database including ext.</param>
		/// <param name="sourceFilePath">Source file path.</param>
		string CreateDatabase(string identifier, string sourceFilePath);

		/// <summary>
		/// Creates the database.
		/// </summary>
		/// <returns>The database path from the written memory stream</returns>
		/// <param name="identifier">Identifier.</param>
		/// <param name="content">Content.</param>
		string CreateDatabase(string identifier, Stream content);

		string GetDatabasePath(string identifier);

		#endregion

		#region UI Features
		
		void SetQueueStatus( object sender, int messageSize );

		void AddProgressMessage( string id, string message );


		

		int AvailableWidth();

		int AvailableHeight();

		void AddNotification( Notification notification );

		void RemoveNotification( Notification notification );

		/// <summary>
		/// Removes by key and numeric id instead of by Notification instance.
		/// </summary>
		void RemoveNotification( string key, int id );

		void RemoveNotifications();

		#endregion

		#region Plataform informations

		PlatformInfos GetPlatformInfos();

		#endregion

		#region Mobile
		/// <summary>
		/// Returns nothing, so any chosen file can only come back through hnd; fileType defaults to
		/// FileType.Image, as in ChooseFiles.
		/// </summary>
		void ChooseFile(MEventHandler hnd, FileType fileType = FileType.Image);
		void ChooseFiles(MEventHandler hnd, FileType fileType = FileType.Image);
		/// <summary>
		/// Task-based variant that takes no file type and yields a single PlatformFile.
		/// </summary>
		Task<PlatformFile> ChooseFileAsync();
		bool IsCameraAvailable( );
		/// <summary>
		/// maxSizeMb is nullable, so null is an accepted argument.
		/// </summary>
		Task<VideoReference> CaptureVideo(int? maxSizeMb);
		void CapturePhoto( MEventHandler hnd, int maxSize );

		/// <summary>
		/// width and height both default to 0, so a caller may pass only the image bytes.
		/// </summary>
		byte[] ResizeImage(byte[] body, float width = 0, float height = 0);

		/// <summary>
		/// Writes from source into a separate destination stream; maxTryies defaults to -1.
		/// </summary>
		void CompressImage(Stream source, Stream destination, long maxSizeInBytes, int maxTryies = -1);

		/// <summary>
		/// Both capture-as-stream variants take the same geotag flag and yield an MOTFileInfo.
		/// </summary>
		Task<MOTFileInfo> CapturePhotoAsStreamAsync(bool mandatoryExifGeoTag);

		Task<MOTFileInfo> CaptureVideoAsStreamAsync(bool mandatoryExifGeoTag);

		void RecordAudio( MEventHandler hnd );
		
		bool IsUIThread();

		/// <summary>
		/// onDoneAction receives a bool, onFailsAction nothing; both default to null and may be
		/// omitted.
		/// </summary>
		void AppUpdate( string url, Action<bool> onDoneAction = null, Action onFailsAction = null );
		void CleanupAfterAppUpdate();

		bool IsPhone();

		/// <summary>
		/// prefix and suffix default to null; the scanned value reaches callback as a string.
		/// </summary>
		void ScanBarcode(Action<string> callback, string prefix = null, string suffix = null);

		/// <summary>
		/// A real event, unlike the push delegate properties, so several subscribers can attach at
		/// once.
		/// </summary>
		event EventHandler OnSuspendAppEvents;

		/// <summary>
		/// Only this member of the client certificate group takes an address; the check and clear
		/// members take none.
		/// </summary>
		void SetupClientCertificateFor(Uri address);

		bool IsClientCertificateInitialized();

		void ClearClientCertificate();

		void SendSMS(string number, string text);

		void SendEmail(string mailto, string subject, string text);

		/// <summary>
		/// Overload adding carbon-copy addresses and one attachment as a byte array.
		/// </summary>
		void SendEmail(string mailto, string[] mailcc, string subject, string text, byte[] attachment);

		void OpenNavigatorToDestination(double latitude, double longitude);
		
		#endregion

		#region WebViews

		/// <summary>
		/// The three view-model web view factories share name, view model and an optional
		/// WebViewHandler defaulting to null; they differ only in return type.
		/// </summary>
		IXDialogProxy CreateWebViewDialogProxy(string name, XViewModel vm, WebViewHandler handler = null);

		IBaseScreenProxy CreateWebViewScreenProxy(string name, XViewModel vm, WebViewHandler handler = null);
		
		XScreen CreateWebViewScreen(string name, XViewModel vm, WebViewHandler handler = null);
		

		/// <summary>
		/// Builds a screen from a URL instead of a view model; pageReceived takes two strings and
		/// defaults to null.
		/// </summary>
		XScreen CreatePureWebViewScreen(string url,
							Action<string,string> pageReceived = null);


		#endregion


		#region Activity

		/// <summary>
		/// Returns a nullable token and cancellable defaults to true; HideActivityScreen removes
		/// the screen again.
		/// </summary>
		CancellationToken? ShowActivityScreen( bool cancellable = true );

		void HideActivityScreen();

		#endregion

		#region Audio

		void PlayNotificationSound();

		#endregion

		#region Printing

		void PrintDocument(byte[] body, string fileExtension);

		#endregion

		#region Serial port & Bluetooth port & piccodev

		/// <summary>
		/// Permission checks are asynchronous and yield a bool per request.
		/// </summary>
		Task<Boolean> EnsureSerialPortPermission(String port);

		Task<Boolean> EnsureBluetoothPermission();

		/// <summary>
		/// Every port setting is required here, while the Bluetooth variant below lets callers omit
		/// them with -1 and None defaults.
		/// </summary>
		ISerialPort CreateSerialPort(string port,
		                             int baudRate,
		                             SerialPortParity parity,
		                             int dataBits,
		                             SerialPortStop stopBits);

		ISerialPort CreateBluetoothSerialPort(string address,
		                                      int baudRate = -1,
		                                      SerialPortParity parity = SerialPortParity.None,
		                                      int dataBits = -1,
		                                      SerialPortStop stopBits = SerialPortStop.None);

		Task<string[]> GetPortNames();

		#endregion

		#region Virtual Keyboard

		void OpenVirtualKeyboard();
		void CloseVirtualKeyboard();
		#endregion

		/// <summary>
		/// encoding defaults to null and the value is a plain Object, so any type may be hashed.
		/// </summary>
		string SHA256Hash(Object value, Encoding encoding = null);
		/// <summary>
		/// Continuous scan: a done callback is called after a delay that starts from when scan completed
		/// </summary>
		void ContinuousBarcodeScan(Action<string,IBarCodeFeedback> callback, int delayScanToScanInMillis, string prefix, string suffix);

		void ShowPicker(EditDateDialog model);
		bool AirplaneModeOn { get; }
		/// <summary>
		/// Reports one of the NetworkType values, from None through Unknown.
		/// </summary>
		NetworkType ActiveNetworkType { get; }

		IBarCodeFeedback BarcodeFeedback { get; }

		String ActiveNetworkStatusDescription();

		List<EvviRel.AppBase.Statistics.Statistic> CollecStatistics(bool reset);

		/// <summary>
		/// Flashlight and vibration each come as a start and stop pair.
		/// </summary>
		void StartFlashlight();
		void StopFlashlight();

		void StartVibration();
		void StopVibration();

		void UpdateBackgroundComponent();

		/// <summary>
		/// IsTtsSupported can be checked before TextToSpeech, whose language and country default to
		/// null.
		/// </summary>
		bool IsTtsSupported { get; }
		void TextToSpeech(string text, string language = null, string country = null);

		void KeyboardAdjustResizeEnable(bool value);

		bool IsPhoneCallActive();

		void AskAudioManagerPermission();

		/// <summary>
		/// IsOCRSupported pairs with StartOCRFromCamera, whose recognized text reaches callBack as
		/// a string.
		/// </summary>
		bool IsOCRSupported { get;  }
		void StartOCRFromCamera(Action<string> callBack);

        void InitNewUIXMapping();

        /// <summary>
        /// LockOrientation takes an LoOrientation value; UnlockOrientation takes no argument.
        /// </summary>
        void LockOrientation(LoOrientation orientation);
        void UnlockOrientation();

        void CopyTextIntoClipboard(string text);

        /// <summary>
        /// The content to save is passed as bytes in textToSave, with a title and suggested file
        /// name.
        /// </summary>
        void SaveFileDialog(string title, string suggestedFileName, byte[] textToSave);

		void RegisterPlugins();
	}
}
