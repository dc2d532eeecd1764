/*
 * Implements the Windows desktop side of the shared platform interface as one instance, published
 * through the static Instance. The shared application layer calls it for dialogs, navigation,
 * files, databases, camera, barcode scanning, push notifications, printing and serial ports. The
 * constructor creates the writable data path, the file system service, logging, the event and
 * navigation handlers, the connection builder and the TLS settings in that order, so later members
 * can rely on them. Many dialog and navigation members pass through ExecuteInUiThread, which runs
 * an action at once on the UI thread or hands it to the event handler otherwise. Screen and dialog
 * members branch on MApplication.Instance.UIXStyleEnabled, choosing desktop web-view proxies or
 * the older form-based controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using CefSharp;
using MetroFramework;
using MetroFramework.Drawing;

using AForge.Video;
using AForge.Video.DirectShow;

using ZXing;
using ZXing.Common;

using CredentialManagement;

using Newtonsoft.Json;

using EvviRel.AppBase;
using EvviRel.AppBase.Biometric;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Nfc;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.Statistics;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utils.GPS;
using EvviRel.AppBase.ViewModel;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

using EvviRel.IOS.Database;

using EvviRel.Push;
using EvviRel.Push.Message;


using Platform_Win.Log;
using Logger = EvviRel.AppBase.Log.Logger;
using Platform_Win.Utils;
using Platform_Win.Notifications;
using Platform_Win.Communication;
using Platform_Win.Controls;
using Platform_Win.Controls.WebView;



namespace Platform_Win
{
	public class WinPlatform : IPlatform
	{
		
		#region IPlatform
		/// <summary>
		/// Assigned as the first step of the constructor, so code reached from the rest of the
		/// constructor already sees this instance; constructing a second platform replaces it.
		/// </summary>
		public static WinPlatform Instance { get; private set; }
		
		public EvviRel.AppBase.NavigationHandler NavigationHandler { get; set; }
		public EvviRel.AppBase.IEventHandler EventHandler { get; private set; }

		/// <summary>
		/// Created lazily on the first read of GPSLocator and reused afterwards; derived classes
		/// can override the virtual property to supply another locator.
		/// </summary>
		private EvviRel.AppBase.Utils.GPS.GPSLocator _gpsLocator;
		public virtual EvviRel.AppBase.Utils.GPS.GPSLocator GPSLocator
		{
			get
			{
				if( _gpsLocator == null )
				{
					_gpsLocator = new Platform_Win.Util.GpsWinLocator();
				}

				return _gpsLocator;
			}
		}

		/// <summary>
		/// A desktop window is treated as landscape at all times, and IsPortrait is its fixed
		/// opposite.
		/// </summary>
		public bool IsLandscape
		{
			get
			{
				return true;
			}
		}

		public bool IsPortrait
		{
			get
			{
				return false;
			}
		}

		private readonly IFileSystemService _fileSystemService;
		public IFileSystemService FileSystemService 
		{
			get
			{
				return _fileSystemService;
			}
		}

		public BaseBattery Battery { get; private set; }

		private WinAudioManager _winAudioManager = new WinAudioManager();

		/// <summary>
		/// No NFC manager exists on this platform, so callers get null and must check for it.
		/// </summary>
		public INfcManager NfcManager
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Each read builds a new GMapUtils, so state set on one instance is not seen through the
		/// next read.
		/// </summary>
		public virtual GMapUtils GMapUtils
		{
			get
			{
				return new GMapUtils();
			}
		}
		#endregion

		#region ----To be confirmed----
		public bool OrderBarMenuButtonsDescending 
		{
		  set; get;
		}
		#endregion

		/// <summary>
		/// Handed out by BarcodeFeedback. It is built once with a null argument and shared by every
		/// caller.
		/// </summary>
		private IBarCodeFeedback bcf = new WinBarCodeFeedback(null);

		public WinPlatform()
		{
			Instance = this;
			// The data path is resolved before the file system service is created, because the
			// database methods build their paths from ApplicationDataPath. Its log lines run
			// before the appenders below are installed.
			SetApplicationDataPath();
			_fileSystemService = CreateWinFileSystemService();
			// Removes the ./tmp and ./download folders with all their contents on every start.
			// Both are resolved against the current working directory, not the data path.
			CleanUpdateFiles();

			Logger.installAppender( new WPFNLogAppender() );
			Logger.installAppender( new Platform_WPF.Log.WPFLogAppender() );

			// Event and navigation handlers must exist before any dialog or navigation member is
			// used, since those members call straight into them.
			EventHandler = new WinEventHandler();
			NavigationHandler = new NavigationHandler(); 

			// CreateConnectionBuilder is virtual, so a derived platform's override runs here
			// before that derived class's own constructor body has run.
			ConnectionBuilder = CreateConnectionBuilder();
			CertificateLoader().LoadSSLCertificate();

			//UriParser used to open attachments from distribution service
			UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);

			//add unhandled thread exception and unhandled exception catcher
			System.Windows.Forms.Application.ThreadException += HandleUnhandledThreadExceptions;
			// Exceptions escaping any thread are logged here. Logging them does not keep the
			// process from ending.
			AppDomain.CurrentDomain.UnhandledException += HandleUnhandledExceptions;

			// Overwrites the process-wide protocol set used by ServicePointManager-based
			// connections, allowing TLS 1.0, 1.1 and 1.2.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			Battery = new WinBattery();
		}
		
		/// <summary>
		/// this one allow classes inheriting from WinPlatform to inject a derived type
		protected virtual IFileSystemService CreateWinFileSystemService()
		{
			return new WinFileSystemService();
		}
		/// <summary>
		/// Factory hook called from the constructor. An override must not depend on state its own
		/// class sets in its constructor body.
		/// </summary>
		protected virtual WinConnectionBuilder CreateConnectionBuilder()
		{
			return new WinConnectionBuilder();
		}

		/// <summary>
		/// The thrown object may be null or may not derive from Exception, so each case is logged
		/// in its own form.
		/// </summary>
		private void HandleUnhandledExceptions( object sender, UnhandledExceptionEventArgs e )
		{
			if( e.ExceptionObject == null )
			{
				Logger.error( "Undefined Error" );
			}
			else if( !(e.ExceptionObject is Exception ex ) )
			{
				Logger.error( e.ExceptionObject.ToString() );
			}
			else
			{
				Logger.error( ex );
				Logger.error( ex );
			}
		}

		/// <summary>
		/// Logs the WinForms thread exception and then its stack trace as a separate entry.
		/// </summary>
		private void HandleUnhandledThreadExceptions( object sender, ThreadExceptionEventArgs e )
		{
			Logger.error( e.Exception );
			Logger.error( e.Exception.StackTrace );
		}

		/// <summary>
		/// Captures the calling thread's stack at the point of the call, including this method's
		/// own frame, and returns it as text.
		/// </summary>
		public string StackTrace()
		{
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
			return st.ToString();
		}

		/// <summary>
		/// An executable under the user's local application data folder keeps its own base
		/// directory as data path. Any other location, such as a network share, gets a per-user
		/// folder named after the executable under local application data, created if missing. A
		/// base_dir command-line argument overrides both.
		/// </summary>
		private static void SetApplicationDataPath()
		{
			string[] args = Environment.GetCommandLineArgs();

			var localAppData =
				Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
			Logger.info( "Appdata path:" + localAppData );
			var currentExe = System.Windows.Forms.Application.ExecutablePath;
			Logger.info( "Current executable path:" + currentExe );
			var appDir = AppDomain.CurrentDomain.BaseDirectory;
			Logger.info( "App dir:" + appDir );
			var appname = System.IO.Path.GetFileNameWithoutExtension( System.Windows.Forms.Application.ExecutablePath );
			Logger.info( "App name:" + appname );
			if( currentExe.StartsWith( localAppData ) )
			{
				//basically published to users app-data, use this location
				ApplicationDataPath = appDir;
				Logger.info( "ApplicationData path:" + ApplicationDataPath );
			}
			else
			{
				//current exe runs from a network share, execution depends on window .net 3.5.+ security,
				//change the writable path to be %appdata%
				ApplicationDataPath = System.IO.Path.Combine( localAppData, appname );

				if( Process.GetCurrentProcess().ProcessName.Contains( ".vshost" ) )
				{
					throw new Exception( "Disable visual studio hosting process" );
				}
				//it will be created in contructors of settings and file system service
				//as early as possible
				ApplicationDataPath = ApplicationDataPath.Replace( ".vshost", "" );

				if( !Directory.Exists( ApplicationDataPath ) )
				{
					Directory.CreateDirectory( ApplicationDataPath );
				}
			}

			// Matches the first argument containing base_dir anywhere, not only at its start. For
			// base_dir=D:\data, the text after the first '=', up to any second '=', is trimmed and
			// becomes the path, and that folder is created if missing.
			var path = args.FirstOrDefault( x => x.Contains( "base_dir" ) );
			if (path != null)
			{
				var newPath = path.Split( '=' )[1].Trim();
				if( !Directory.Exists( newPath ) )
				{
					Directory.CreateDirectory( newPath );
				}

				ApplicationDataPath = newPath;
			}

		}
		/// <summary>
		/// Static and set on every constructor call; GetDatabasePath combines database identifiers
		/// with it.
		/// </summary>
		public static string ApplicationDataPath { get; private set; }

		private void CleanUpdateFiles()
		{
			DirectoryInfo tmp = new DirectoryInfo( "./tmp" );
			if (tmp.Exists)
				tmp.Delete(true);
			DirectoryInfo download = new DirectoryInfo( "./download" );
			if (download.Exists)
				download.Delete(true);
		}
		/// <summary>
		/// This is the managed id of the calling thread, not the operating system thread id.
		/// </summary>
		public int CurrentThreadId
		{
			get { return Thread.CurrentThread.ManagedThreadId; }
		}

		public void throwException( string text )
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Fixed application type code; derived platforms can override it.
		/// </summary>
		public virtual int ApplicationType
		{
			get { return 135; }
		}

		/// <summary>
		/// Tri-state flag: only an explicit true trims a zero revision, while null and false keep
		/// all four parts.
		/// </summary>
		public bool? RemoveApplicationVersionRevision { set; get; }

		public virtual string ApplicationVersion
		{
			get
			{
				Assembly assembly = Assembly.GetEntryAssembly();

				if (assembly == null)
					return null;

				Version v = assembly.GetName().Version;
				if (v == null)
					return null;

				if (v.Revision == 0 && RemoveApplicationVersionRevision.HasValue && RemoveApplicationVersionRevision.Value)
					return v.ToString(3);

				return v.ToString();
			}
		}

		/// <summary>
		/// Set only through SetApplicationEndpoint. InitializePush uses it as the push client id
		/// and does nothing while it is empty.
		/// </summary>
		private string _ApplicationEndpoint;
		public string ApplicationEndpoint 
		{ 
			get
			{
				return _ApplicationEndpoint; 
			}
		}

		/// <summary>
		/// GetFileNameWithoutExtension first drops the text after the last dot of the product name.
		/// Dashes and the remaining dots are then removed and the result lowercased behind mot, so
		/// a product name My-App.Desk gives motmyapp.
		/// </summary>
		public string ApplicationURIScheme
		{
			get
			{
				//NOTES: apps are created from devops using product name
				// product name with dash or dot throws an error when using it as uri scheme
				return "mot" + System.IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ProductName).Replace("-","").Replace(".","").ToLower();
			}
		}

		public void SetApplicationEndpoint(string value)
		{
			_ApplicationEndpoint = value;
		}

		public bool EnableMultiChooiseBarcode { set; get; }

		#region Push Notifications
		/// <summary>
		/// Invoked once per incoming push notification, with that notification's content.
		/// </summary>
		public OnPushEndpiointObtainedDelegate OnPushEndpiointObtained { set; get; }
		public OnPushNotificationReceivedDelegate OnPushNotificationReceived { set; get; }
		#endregion

		#region Connectivity
		public IConnectionBuilder ConnectionBuilder { get; set; }
		#endregion

		#region ObvaVo

		/// <summary>
		/// Created by InitializePush and null until then, which SuspendPush and PushRunning check
		/// for.
		/// </summary>
		private PushClientManager<Platform_WPF.ObvaVo.ObvaVoThread> _client;

		public string ObvaVoAddress { get; set; }
		public string ObvaVoTopic { get; set; }
		
		/// <summary>
		/// Requires ApplicationEndpoint and ObvaVoAddress to be set first; otherwise it returns
		/// without doing anything. Failures while configuring or starting are logged, not thrown.
		/// </summary>
		public void InitializePush()
		{
			if (string.IsNullOrEmpty(ApplicationEndpoint) || string.IsNullOrEmpty(ObvaVoAddress))
				return;

			// The subscribe address follows the standard relative Uri rules. A base ending in
			// /base/ gives .../base/push/subscribe, while one ending in /base without the slash
			// replaces that segment and gives .../push/subscribe.
			try
			{
				//NOTE: we keep ClientSuffix as default
				var ServiceUri = new Uri(new Uri(ObvaVoAddress), "push/subscribe");
				Logger.info("COMPLETE PUSH URI IS: " + ServiceUri?.ToString());
				var configuration = new PushClientManagerConfiguration(new PushSubscription[] { })
				{
					ClientId = ApplicationEndpoint,
					ServiceUri = ServiceUri,
					Timeout = 60
				};
				// The topics are comma-separated. ObvaVoTopic must not be null here, or Split
				// throws and the catch below logs it.
				foreach (var s in ObvaVoTopic.Split(','))
				{
					// Each topic is subscribed with an empty second argument. Spaces around commas
					// are kept, so "a, b" yields the topics a and " b".
					configuration.Subscribe(new PushSubscription(s, ""));
				}

				_client = new PushClientManager<Platform_WPF.ObvaVo.ObvaVoThread>(configuration);
				// The handlers are attached before Start, so notifications, errors and status
				// changes raised once the client runs all reach them.
				_client.NotificationReceived += OnObvaVoNotificationReceived;
				_client.ExceptionThrown += OnObvaVoExceptionThrown;
				_client.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
				{
					Logger.info("PUSH ::: Status: " + _client.Status.ToString());
				};

				// The "notify" type is registered before Start so that incoming notifications can
				// be deserialized as ObvaVoNotification.
				ServerNotification.RegisterNotificationType<Platform_WPF.ObvaVo.ObvaVoNotification>("notify");

				_client.Start();
			}
			catch( Exception ex )
			{
				Logger.error(ex);
			}
		}

		/// <summary>
		/// Casts each notification to the registered ObvaVoNotification type and passes its Content
		/// on, in the order received.
		/// </summary>
		void OnObvaVoNotificationReceived(PushClientManager<Platform_WPF.ObvaVo.ObvaVoThread> clientManager, IEnumerable<ServerNotification> notifications)
		{
			foreach (var notification in notifications)
			{
				var castedNotification = notification as Platform_WPF.ObvaVo.ObvaVoNotification; //convert to your subclass
				OnPushNotificationReceived.Invoke(castedNotification.Content);
			}
		}

		void OnObvaVoExceptionThrown(object sender, ExceptionThrownArgs e)
		{
			Logger.error(e.Exception);
		}

		/// <summary>
		/// Stops the client if one was created. The instance is kept, so PushRunning afterwards
		/// reports its stopped status.
		/// </summary>
		public void SuspendPush()
		{
			if( _client == null )
			{
				return;
			}

			_client.Stop();
		}

		/// <summary>
		/// Returns false both before InitializePush and whenever the client status is anything
		/// other than Running.
		/// </summary>
		public bool PushRunning()
		{
			if( _client == null )
			{
				return false;
			}

			return _client.Status == PushManagerStatus.Running;
		}

		#endregion

		/// <summary>
		/// Routes the wait text to the desktop form in UIX style and to the main form otherwise.
		/// Nothing happens if the chosen form has no main instance yet.
		/// </summary>
		public void SetProgressMessage( string message )
		{
			if (MApplication.Instance.UIXStyleEnabled)
				Controls.DesktopForm.MainInstance?.SetWaitMessage(message);
			else
				Controls.MainForm.MainInstance?.SetWaitMessage( message );
		}

		/// <summary>
		/// Callable from any thread, because the dialog is built and shown through
		/// ExecuteInUiThread.
		/// </summary>
		public void ShowMessageDialog(MessageDialogInfos infos)
		{
			ExecuteInUiThread(() =>
			{
				ShowMessageDialogInUIThread(infos);
			});
		}

		private void ShowMessageDialogInUIThread(MessageDialogInfos infos)
		{

			YesNoCancelDialog d = new Controls.YesNoCancelDialog(infos);
			d.ShowAsDialog(null);
		}

		/// <summary>
		/// Unlike the other message helpers, this overload builds and shows the dialog on the
		/// calling thread, without ExecuteInUiThread.
		/// </summary>
		public void ShowMessage(string title, string message, MEventHandler okHnd, MessageType msgType = default(MessageType))
		{
			YesNoCancelDialog d = new YesNoCancelDialog(new MessageDialogInfos()
			{
				Title = title,
				Message = message,
				PositiveHnd = okHnd,
				PositiveButtonText = MApplication.Translate("Ok", "Ok"),
				PositiveButtonVisible = true,
				CancelButtonVisible = false,
				Type = msgType
			});
			d.PositiveButtonVisible = true;
			d.ShowAsDialog(null);
		}

		/// <summary>
		/// Shows a message with only an Ok button from any thread. No positive handler is passed.
		/// </summary>
		public void ShowMessage(string title, string message, MessageType msgType = default(MessageType))
		{
			var dialogInfo = new MessageDialogInfos()
			{
				Title = title,
				Message = message,
				CancelButtonVisible = false,
				Type = msgType
			};

			ExecuteInUiThread(() =>
			{
				ShowMessageInUIThread(dialogInfo);
			});
		}

		/// <summary>
		/// Forces Ok visible and hides the negative and cancel buttons whatever the infos carried,
		/// then attaches the overridable visibility hook.
		/// </summary>
		private void ShowMessageInUIThread(MessageDialogInfos infos)
		{
			YesNoCancelDialog d = new YesNoCancelDialog(infos);
			d.VisibleChanged += OnYesNoCancelDialogVisibleChanged;
			d.PositiveButtonText = MApplication.Translate("Ok", "Ok");
			d.PositiveButtonVisible = true;
			d.NegativeButtonVisible = false;
			d.CancelButtonVisible = false;
			d.ShowAsDialog(null);
		}

		public void ShowYesNoCancelMessage(string title, string message, MEventHandler yesHnd, MEventHandler noHnd, MEventHandler cancelHnd, object additional)
		{
			ExecuteInUiThread(() =>
			{
				ShowYesNoCancelMessageInUIThread(title, message, yesHnd, noHnd, cancelHnd, additional);
			});
		}

		public void ShowYesNoCancelMessage(string title, string message, string positiveCaption, string negativeCaption, string cancelCaption, MEventHandler yesHnd, MEventHandler noHnd, MEventHandler cancelHnd, object additional)
		{
			ExecuteInUiThread(() =>
			{
				ShowYesNoCancelMessageInUIThread(title, message, positiveCaption, negativeCaption, cancelCaption, yesHnd, noHnd, cancelHnd, additional);
			});
		}

		/// <summary>
		/// The positive button shows only with a yes handler. The negative and cancel buttons show
		/// when either their caption or their handler is given, so a caption alone still shows the
		/// button.
		/// </summary>
		private void ShowYesNoCancelMessageInUIThread(string title, string message, string positiveCaption, string negativeCaption, string cancelCaption, MEventHandler yesHnd, MEventHandler noHnd, MEventHandler cancelHnd, object additional)
		{
			YesNoCancelDialog d = new YesNoCancelDialog(new MessageDialogInfos()
			{
				Title = title,
				Message = message,
				PositiveHnd = yesHnd,
				NegativeHnd = noHnd,
				CancelHnd = cancelHnd,
				Additional = additional,
				PositiveButtonText = positiveCaption,
				NegativeButtonText = negativeCaption,
				CancelButtonText = cancelCaption
			});
			d.PositiveButtonVisible = yesHnd != null;
			d.NegativeButtonVisible = negativeCaption != null || noHnd != null;
			d.CancelButtonVisible = cancelCaption != null || cancelHnd != null;
			d.VisibleChanged += OnYesNoCancelDialogVisibleChanged;
			d.ShowAsDialog(null);
		}

		/// <summary>
		/// Uses translated Yes, No and Cancel texts, and shows each button only when its handler is
		/// not null.
		/// </summary>
		private void ShowYesNoCancelMessageInUIThread(string title, string message, MEventHandler yesHnd, MEventHandler noHnd, MEventHandler cancelHnd, object additional)
		{
			YesNoCancelDialog d = new YesNoCancelDialog(new MessageDialogInfos()
			{
				Title = title,
				Message = message,
				PositiveHnd = yesHnd,
				NegativeHnd = noHnd,
				CancelHnd = cancelHnd,
				Additional = additional,
				PositiveButtonText = MApplication.Translate("Yes", "Yes"),
				NegativeButtonText = MApplication.Translate("No", "No"),
				CancelButtonText = MApplication.Translate("Cancel", "Cancel")
			});
			d.PositiveButtonVisible = yesHnd != null;
			d.NegativeButtonVisible = noHnd != null;
			d.CancelButtonVisible = cancelHnd != null;
			d.VisibleChanged += OnYesNoCancelDialogVisibleChanged;
			d.ShowAsDialog(null);
		}

		/// <summary>
		/// In legacy mode the dialog is built on the UI thread, and the returned task completes
		/// when a button callback sets its result.
		/// </summary>
		public async Task<MessageResult> ShowMessageAsync(MessageButton[] buttons, string title, string message)
		{
			// With Legacy View on, the application hands the message to the platform.
			if (MApplication.Instance.UIXStyleEnabled && !MApplication.Instance.UIXStyleForceLegacy)
				return await MApplication.Instance.ShowMessageAsync(buttons, title, message);

			// Completed by the button callbacks below, so awaiting it suspends the caller until
			// the user answers.
			var tcs = new TaskCompletionSource<MessageResult>();

			Instance.ExecuteInUiThread(() =>
			{
				YesNoCancelDialog d = new YesNoCancelDialog(new MessageDialogInfos()
				{
					Title = title,
					Message = message,
					PositiveButtonVisible = false,
					NegativeButtonVisible = false,
					CancelButtonVisible = false
				});

				foreach (var button in buttons)
				{
					switch (button)
					{
						// Ok and Yes share the positive button. If both are passed, the later one
						// wins, and both report MessageResult.cmrPositive.
						case MessageButton.mbOk:
							d.PositiveButtonText = MApplication.Translate("Ok", "Ok");
							d.PositiveButtonVisible = true;
							d.YesCallback = () => { tcs.SetResult(MessageResult.cmrPositive); };
							break;
						case MessageButton.mbYes:
							d.PositiveButtonText = MApplication.Translate("Yes", "Yes");
							d.PositiveButtonVisible = true;
							d.YesCallback = () => { tcs.SetResult(MessageResult.cmrPositive); };
							break;
						case MessageButton.mbNo:
							d.NegativeButtonText = MApplication.Translate("No", "No");
							d.NegativeButtonVisible = true;
							d.NoCallback = () => { tcs.SetResult(MessageResult.cmrNegative); };
							break;
						case MessageButton.mbCancel:
							d.CancelButtonText = MApplication.Translate("Cancel", "Cancel");
							d.CancelButtonVisible = true;
							d.CancelCallback = () => { tcs.SetResult(MessageResult.cmrCanceled); };
							break;
					}
				}

				d.ShowAsDialog(null);
			});

			return await tcs.Task;
		}

		/// <summary>
		/// Ok and Cancel are both shown every time, whether or not their handlers are null.
		/// </summary>
		public void ShowConfirmMessage(string title, string message, MEventHandler okHnd, MEventHandler cancelHnd, object additional = null)
		{
			ExecuteInUiThread(() =>
			{
				ShowConfirmMessageInUIThread(title, message, okHnd, cancelHnd, additional);
			});
		}

		private void ShowConfirmMessageInUIThread(string title, string message, MEventHandler okHnd, MEventHandler cancelHnd, object additional)
		{
			YesNoCancelDialog d = new YesNoCancelDialog(new MessageDialogInfos()
			{
				Title = title,
				Message = message,
				PositiveHnd = okHnd,
				CancelHnd = cancelHnd,
				Additional = additional,
				PositiveButtonText = MApplication.Translate("Ok", "Ok"),
				CancelButtonText = MApplication.Translate("Cancel", "Cancel")
			});
			d.PositiveButtonVisible = true;
			d.CancelButtonVisible = true;
			d.VisibleChanged += OnYesNoCancelDialogVisibleChanged;
			d.ShowAsDialog(null);
		}

		/// <summary>
		/// Empty hook attached to VisibleChanged on dialogs shown by the message helpers; derived
		/// platforms override it to react when such a dialog appears or disappears.
		/// </summary>
		protected virtual void OnYesNoCancelDialogVisibleChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// In UIX style the dialog is shown through the navigation handler on the UI thread;
		/// otherwise XDialog.Show is called directly on the calling thread.
		/// </summary>
		public virtual void ShowDialog(XDialog dialog)
		{
			if (MApplication.Instance.UIXStyleEnabled)
			{
				ExecuteInUiThread(() =>
				{
					NavigationHandler.ShowDialog(dialog);
				});
			}
			else
			{
				dialog.Show();
			}
		}

		/// <summary>
		/// Outside UIX style this does nothing.
		/// </summary>
		public virtual void CloseDialog(XDialog dialog)
		{
			if (MApplication.Instance.UIXStyleEnabled)
			{
				ExecuteInUiThread(() =>
				{
					NavigationHandler.CloseDialog(dialog);
				});
			}
		}

		/// <summary>
		/// Wraps additional in an MEvent and passes it, with the handler, to the event handler
		/// created in the constructor.
		/// </summary>
		public virtual void ExecuteEvent(MEventHandler hnd, object additional = null)
		{
			EventHandler.ExecuteEvent(hnd, new MEvent(additional));
		}

		public void ClearNavigation()
		{
			NavigationHandler.ClearNavigation();
		}

		public void SetMainMenu(XMenuScreen menu)
		{
			NavigationHandler.SetMainMenu(menu);
		}

		/// <summary>
		/// Main menu visibility is neither toggled nor reset on this platform; both calls return at
		/// once.
		/// </summary>
		public void ToggleMainMenuVisibility()
		{
		}

		public void ResetMainMenuVisibility()
		{
		}


		/// <summary>
		/// Defaults to NavigationType.Back when no type is given; the stack change itself happens
		/// through ExecuteInUiThread.
		/// </summary>
		public void SetScreen(XScreen screen, NavigationType type = NavigationType.Back)
		{
			ExecuteInUiThread(() =>
			{
				NavigationHandler.SetScreen(screen, type);
			});
		}

		public void BackToPreviousScreen()
		{
			ExecuteInUiThread(() =>
			{
				NavigationHandler.BackToPreviousScreen();
			}
			);
		}
		public void BackToPreviousScreen(string screenId, bool notifyActivation = true)
		{
			ExecuteInUiThread(() =>
			{
				NavigationHandler.BackToPreviousScreen(screenId, notifyActivation);
			}
			);
		}

		/// <summary>
		/// All four arguments are forwarded unchanged, and onBackCompleted is run by the navigation
		/// handler, not here.
		/// </summary>
		public void BackToPreviousMarker(string marker, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true)
		{
			ExecuteInUiThread(() =>
			{
				NavigationHandler.BackToPreviousMarker(marker, notifyActivation, onBackCompleted, doValidation);
			});
		}

		public void BackToPreviousScreenModel(XViewModel model, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true, bool lastInstack = false)
		{
			ExecuteInUiThread(() =>
			{
				NavigationHandler.BackToPreviousScreenModel(model, notifyActivation, onBackCompleted, doValidation, lastInstack);
			});
		}

		/// <summary>
		/// Unlike the navigation methods above, these queries read the stack on the calling thread
		/// without going through ExecuteInUiThread.
		/// </summary>
		public bool HasScreenByID(string screenId)
		{
			return NavigationHandler.HasScreenByID(screenId);
		}

		public bool HasScreenByStackMarker(string marker)
		{
			return NavigationHandler.HasScreenByStackMarker(marker);
		}

		public XScreen CurrentScreen
		{
			get
			{
				return NavigationHandler.CurrentScreen;
			}
		}

		/// <summary>
		/// Virtual factory. The constructor calls it once to load the SSL certificate, so an
		/// override takes effect during construction.
		/// </summary>
		public virtual CertificateLoader CertificateLoader()
		{
			return new CertificateLoader();
		}

		public int NumScreens()
		{
			return NavigationHandler.ScreenStack.Count;
		}

		/// <summary>
		/// Opens a SQLite database at ApplicationDataPath combined with identifier.
		/// </summary>
		public IDatabase CreateDatabase(string identifier)
		{
			return new LOSqliteDB(GetDatabasePath(identifier));
		}

		/// <summary>
		/// Replaces any existing database and its -journal file with content, and returns the new
		/// file path. The stream is rewound to position 0 before copying, so it must be seekable,
		/// and a partly read stream is still copied whole.
		/// </summary>
		public string CreateDatabase(string identifier, Stream content)
		{
			string dbPath = GetDatabasePath( identifier );
			DeleteDatabase( dbPath );


			using (var fileStream = File.Create(dbPath))
			{
				content.Seek(0, SeekOrigin.Begin);
				content.CopyTo(fileStream);
			}

			return dbPath;
		}

		/// <summary>
		/// Copies sourceFilePath in place of the deleted database and returns the path.
		/// </summary>
		public string CreateDatabase(string identifier, string sourceFilePath)
		{
			string dbPath = GetDatabasePath( identifier );
			DeleteDatabase( dbPath );
			File.Copy( sourceFilePath, dbPath );

			return dbPath;
		}

		/// <summary>
		/// Removes the database and its rollback journal, so a copied-in file is not paired with a
		/// leftover journal.
		/// </summary>
		private void DeleteDatabase(string dbPath)
		{
			File.Delete( dbPath );
			File.Delete( dbPath + "-journal" );
		}


		/// <summary>
		/// identifier is combined as given; an absolute identifier replaces ApplicationDataPath
		/// under Path.Combine rules.
		/// </summary>
		public string GetDatabasePath( string identifier )
		{
			return System.IO.Path.Combine( ApplicationDataPath, identifier );
		}


		/// <summary>
		/// Posts the queue size to the main form asynchronously. The handle check comes first
		/// because BeginInvoke cannot be used before the form's window handle exists, and errors
		/// are swallowed so they never reach the caller.
		/// </summary>
		public void SetQueueStatus( object sender, int messageSize )
		{
			try
			{
				if ( Controls.MainForm.Instance == null || !Controls.MainForm.Instance.IsHandleCreated )
				{
					return;
				}

				Controls.MainForm.Instance?.BeginInvoke(
					new Action( () => 
					{
						Controls.MainForm.MainInstance?.CommQueueSizeChanged( messageSize );
					}
				)); 
			}
			catch ( Exception ) {
			}
		}

		public void AddProgressMessage(string id, string message)
		{
			throw new NotImplementedException();
		}

		public void SetProgessBarMessageStatus(string id, MApplication.WorkProgressStatus status, string newText)
		{
			throw new NotImplementedException();
		}

		public int AvailableWidth()
		{
			throw new NotImplementedException();
		}

		public int AvailableHeight()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The notification members all delegate to the shared WinNotificationManager instance.
		/// </summary>
		public void AddNotification(Notification notification)
		{
		  WinNotificationManager.Instance.AddNotification( notification );
		}

		public void RemoveNotification(Notification notification)
		{
		  WinNotificationManager.Instance.RemoveNotification( notification );
		}

		public void RemoveNotification(string key, int id)
		{
		  WinNotificationManager.Instance.RemoveNotification( key, id );
		}

		public void RemoveNotifications()
		{
		  WinNotificationManager.Instance.RemoveNotifications();
		}

		/// <summary>
		/// Fills OS name and version from Environment.OSVersion, and manufacturer and model from
		/// the WMI Win32_ComputerSystem class. With several result objects the last one wins. Any
		/// failure is logged and null is returned.
		/// </summary>
		public PlatformInfos GetPlatformInfos()
		{
			try
			{
				PlatformInfos infos = new PlatformInfos();
				//working within Windows XP 32 and 64 bit and windows 7 32 and 64 bit.
				// Maybe more versions if they are newer than this.
				//source: https://dotnet-snippets.de/snippet/get-system-version/1407
				OperatingSystem a = Environment.OSVersion;

				infos.OSName = a.Platform.ToString();
				infos.OSVersion = a.VersionString;

				ObjectQuery query2 = new SelectQuery("Select * from Win32_ComputerSystem");
				using (var searcher2 = new ManagementObjectSearcher(query2))
				{
					foreach (ManagementObject process in searcher2.Get())
					{
						process.Get();
						Console.WriteLine("/*********Operating System Information ***************/");
						Console.WriteLine("{0}{1}", "System Manufacturer:", process["Manufacturer"]);
						Console.WriteLine("{0}{1}", " System Model:", process["Model"]);
						infos.Manufacturer = process["Manufacturer"]?.ToString();
						infos.Model = process["Model"]?.ToString();
					}
				}

				return infos;
			}
			catch (Exception ex)
			{
				Logger.error( ex );
				return null;
			}
		}

		/// <summary>
		/// The handler's EventTypeArgs, when it is a string, sets the starting folder. Cancelling
		/// returns without raising the event. The chosen file is opened read-only, and the receiver
		/// owns the open stream.
		/// </summary>
		public void ChooseFile(MEventHandler hnd, FileType fileType)
		{

			var fileDialog = new OpenFileDialog()
			{
				Filter = "All files (*.*)|*.*",
				InitialDirectory = hnd.EventTypeArgs as string
			};
			if (fileDialog.ShowDialog() != DialogResult.OK)
				return;


			EventHandler.ExecuteEvent(hnd, new MEvent(new PlatformFile()
			{
				FullPath = fileDialog.FileName,
				Name = Path.GetFileName(fileDialog.FileName),
				Stream = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read)
			}));
		}

		/// <summary>
		/// Each selected file gets its own read-only stream, with Size taken from the stream
		/// length, and the whole list goes to the handler as one event.
		/// </summary>
		public void ChooseFiles(MEventHandler hnd, FileType fileType)
		{

			var fileDialog = new OpenFileDialog()
			{
				Filter = "All files (*.*)|*.*",
				Multiselect = true,
				InitialDirectory = hnd.EventTypeArgs as string
			};
			if (fileDialog.ShowDialog() != DialogResult.OK)
				return;
			
			List<PlatformFile> files = new List<PlatformFile>();
			for (int i = 0; i < fileDialog.FileNames.Length; ++i)
			{
				PlatformFile f = new PlatformFile();
				f.FullPath = fileDialog.FileNames[i];
				f.Name = Path.GetFileName(fileDialog.FileNames[i]);
				f.Stream = new FileStream(fileDialog.FileNames[i], FileMode.Open, FileAccess.Read);
				f.Size = ( f.Stream != null ? f.Stream.Length : 0 );
				files.Add(f);
			}

			EventHandler.ExecuteEvent(hnd, new MEvent(files));
		}

		public async Task<PlatformFile> ChooseFileAsync()
		{
			// The dialog runs on a dedicated STA thread. The file is opened with
			// FileMode.Open and no access argument, which requests read/write.
			return await RunInStaThread( () =>
				{
					var fileDialog = new OpenFileDialog()
					{
						Filter = "All files (*.*)|*.*"
					};

					if( fileDialog.ShowDialog() != DialogResult.OK )
					{
						return null;
					}

					return new PlatformFile()
					{
						FullPath = fileDialog.FileName,
						Name = Path.GetFileName( fileDialog.FileName ),
						Stream = new FileStream( fileDialog.FileName, FileMode.Open )
					};
				});


		}

		/// <summary>
		/// Runs func on a new single-threaded-apartment thread, which common dialogs require, and
		/// mirrors its return value or exception into the returned task. Being a background thread,
		/// it does not keep the process alive.
		/// </summary>
		private static Task<T> RunInStaThread<T>( Func<T> func )
		{
			var tcs = new TaskCompletionSource<T>();
			var thread = new Thread( () =>
			{
				try
				{
					tcs.SetResult( func() );
				}
				catch( Exception ex )
				{
					tcs.SetException( ex );
				}
			} );
			thread.SetApartmentState( ApartmentState.STA );
			thread.IsBackground = true;
			thread.Start();
			return tcs.Task;
		}

		/// <summary>
		/// Null until IsCameraAvailable first runs, then fixed for the life of the instance, so
		/// later device changes are not re-checked.
		/// </summary>
		private bool? photoCapable;
		//https://stackoverflow.com/a/13979685
		public bool IsCameraAvailable()
		{
			if (!photoCapable.HasValue)
			{
				try
				{
					// Counts DirectShow video input devices; any error during enumeration counts
					// as no camera.
					photoCapable = new FilterInfoCollection(FilterCategory.VideoInputDevice).Count > 0;
				}
				catch
				{
					photoCapable = false;
				}
			}
			return photoCapable == true;
		}

		/// <summary>
		/// maxSize is in kilobytes, and 0 or less becomes 800, so the compressed JPEG aims at 800 *
		/// 1024 = 819200 bytes. Once the dialog completes, the bitmap is saved as JPEG, compressed
		/// and passed to okhnd as the data entry of a dictionary whose thumb entry is null.
		/// ApplicationException is swallowed silently.
		/// </summary>
		public async void CapturePhoto(MEventHandler okhnd, int maxSize)
		{
			if (maxSize <= 0) 
				maxSize = 800;

			try
			{
				var tcs = new TaskCompletionSource<Bitmap>();

				var form = CreateTakePhotoDialog(tcs);

				form.ShowAsDialog();

				await tcs.Task;

				var converter = new ImageConverter();
				Bitmap result = tcs.Task.Result;

				using (var ms = new MemoryStream())
				{
					using (var ts = new MemoryStream())
					{
						result.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
						ms.Seek(0, SeekOrigin.Begin);
						CompressImage(ms, ts, maxSize * 1024);
						byte[] data = ts.ToArray();

						Dictionary<string, object> args = new Dictionary<string, object>()
						{                             { "data", data },
							{ "thumb", null }
						};
						if(okhnd != null)
							MApplication.Instance.Platform.ExecuteEvent( okhnd, args );
					}
				}
			}
			catch (ApplicationException)
			{
				//*Cancel*, don't need to report this
			}
		}
		/// <summary>
		/// Virtual so derived platforms can supply their own capture dialog; that dialog is what
		/// completes tcs.
		/// </summary>
		protected virtual TakePhotoDialog CreateTakePhotoDialog(TaskCompletionSource<Bitmap> tcs)
		{
			return new TakePhotoDialog(tcs);
		}

		/// <summary>
		/// Resizes an encoded image. With one side 0 the other keeps the aspect ratio: a 1600x1200
		/// image with width 800 and height 0 gets height 1200 * 800 / 1600 = 600. Both sides 0
		/// throws. The result is re-encoded in the source image's format.
		/// </summary>
		public byte[] ResizeImage(byte[] body, float width = 0, float height = 0)
		{
			//Convirtiendo a IMAGE...
			Image image = null;
			Stream stream = new MemoryStream(body);
			image = Image.FromStream(stream);

			if (image == null || (height == 0 && width == 0))
				throw new Exception("No valid Image or Size");

			if (height == 0)
				height = (image.Height * width) / image.Width;
			else if (width == 0)
				width = (image.Width * height) / image.Height;

			Bitmap processedImage = new Bitmap((int)width, (int)height);

			using (Graphics graphics = Graphics.FromImage(processedImage))
			{
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				graphics.DrawImage(image, new Rectangle(0, 0, (int)width, (int)height));
			}

			//Pasando imagen en Resolucion a arreglo de bytes
			using (var ms = new MemoryStream())
			{
				processedImage.Save(ms, image.RawFormat);
				return ms.ToArray();
			}
		}
		/// <summary>
		/// Bisects the JPEG quality to find the highest level whose output fits maxSizeInBytes,
		/// then writes that encoding to destination. maxTryies of -1 means no limit on attempts.
		/// </summary>
		public void CompressImage(Stream source, Stream destination, long maxSizeInBytes, int maxTryies = -1)
		{
			// read stream into a new .Net image
			using (var image = Image.FromStream(source))
			{
				// get the image encoder info - used to set JPEG compression level
				var jpegEncoder = ImageCodecInfo.GetImageDecoders().SingleOrDefault(c => c.FormatID == ImageFormat.Jpeg.Guid);
				if (jpegEncoder == null)
					return;

				if (maxTryies == -1)
					maxTryies = int.MaxValue;

				// ok - now we're going to run through several compression levels, 
				// until we get an image that's smaller than our max-number-of-bytes
				var maxCompression = 0;
				// The two bounds are named in reverse: maxCompression is the lower quality bound,
				// moved up after each quality that fits, and minCompression the upper bound, moved
				// down after each quality that is too large. The loop stops when they are
				// adjacent, after about seven encodes from 0 and 100.
				var minCompression = 100;
				var result = new MemoryStream();
				var encoderParams = new EncoderParameters(1);

				var bestQuality = 0;

				// get image size
				var imageSize = source.Length;

				// Capping the limit at the source length means an already small image keeps its
				// original size as the target; source must support Length.
				var tries = 0;
				// set maxSizeInBytes to MAX if it's actually larger than the full image
				maxSizeInBytes = Math.Min(imageSize, maxSizeInBytes);

				// loop - decreasing compression until we get a small enough image
				while ((minCompression - maxCompression) > 1 && tries < maxTryies)
				{
					// Example with a 300000-byte limit: if quality 50 yields 250000 bytes, the
					// lower bound becomes 50 and 75 is tried next; if 75 yields 400000, the upper
					// bound becomes 75 and 62 is tried.
					var tempCompression = (minCompression + maxCompression) / 2;

					// reset memory stream and result stream
					result.Close();
					result = new MemoryStream();

					// set compression level
					var encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, tempCompression);
					encoderParams.Param[0] = encoderParam;

					image.Save(result, jpegEncoder, encoderParams);

					if (result.Length > maxSizeInBytes)
						minCompression = tempCompression;
					else
						maxCompression = tempCompression;

					// Tracks the highest quality seen that fit. If none fits, it stays 0 and the
					// final encode uses quality 0.
					if (result.Length <= maxSizeInBytes && tempCompression > bestQuality)
					{
						bestQuality = tempCompression;
					}

					tries++;
				}

				result.Close();
				result = new MemoryStream();
				var encoderParam2 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, bestQuality);
				encoderParams.Param[0] = encoderParam2;

				// The chosen quality is encoded again because the last loop pass may have tried a
				// level that did not fit.
				image.Save(result, jpegEncoder, encoderParams);

				result.Seek(0, SeekOrigin.Begin);
				result.CopyTo(destination);
				result.Close();
			}
		}

		
		/// <summary>
		/// Returns the uncompressed JPEG in a MemoryStream at position 0, named image.jpg, or null
		/// when the dialog raises ApplicationException.
		/// </summary>
		public async Task<MOTFileInfo> CapturePhotoAsStreamAsync(bool mandatoryExifGeoTag)
		{
			try
			{
                var tcs = new TaskCompletionSource<Bitmap>();
                var form = new Controls.TakePhotoDialog(tcs);
                form.ShowAsDialog();

				await tcs.Task;
                MemoryStream ms = new MemoryStream();
				var bmp = tcs.Task.Result;

				bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
				if(ms.CanSeek)
					ms.Seek(0, SeekOrigin.Begin);

				MOTFileInfo fileInfo = new MOTFileInfo();

				fileInfo.Name = "image.jpg";
				fileInfo.Length = ms.Length;
				fileInfo.Stream = ms;
				return fileInfo;
			}
			catch (ApplicationException ex)
			{
				return null;
			}
		}

		/// <summary>
		/// Shows a not-supported message and returns a null task.
		/// </summary>
		public Task<MOTFileInfo> CaptureVideoAsStreamAsync(bool mandatoryExifGeoTag)
		{
			MApplication.Instance.ShowMessage("",MApplication.Translate("PhotoNotSupported", "This platform don't support taking photos."));
			return null;
		}
		public bool IsUIThread()
		{
			return WinEventHandler.IsUiThread();
		}

		/// <summary>
		/// Names the current thread once: UIThread on the UI thread, defaultName otherwise. Already
		/// named threads are left alone, which also avoids assigning Thread.Name twice, something
		/// the .NET Framework rejects.
		/// </summary>
		public void CheckThreadName( string defaultName )
		{
			if( !string.IsNullOrEmpty( Thread.CurrentThread.Name ) )
			{
				return;
			}

			if( IsUIThread() )
			{
				Thread.CurrentThread.Name = "UIThread";
			}
			else
			{
				Thread.CurrentThread.Name = defaultName;
			}
		}

		/// <summary>
		/// On the UI thread the action runs synchronously before this returns. Elsewhere it is
		/// wrapped in a handler whose pre-delegate runs it, and passed to ExecuteEvent; when and on
		/// which thread it then runs is up to the event handler, so callers cannot assume it has
		/// run on return.
		/// </summary>
		protected void ExecuteInUiThread(Action a)
		{
			if (IsUIThread())
				a();
			else
			{
				MEventHandler hnd = new MEventHandler(new MEventHandler.EventDelegatePre((ev) =>
				{
					a();
					return EvviRel.AppBase.EventResult.Canceled();
				}));

				ExecuteEvent(hnd);
			}
		}

		/// <summary>
		/// In UIX style opens the update view as a dialog on the /AppUpdate.html page registered by
		/// InitNewUIXMapping; otherwise it sets the navigation to the older progress control.
		/// </summary>
		public void AppUpdate(string url, Action<bool> onDoneAction = null, Action onFailsAction = null)
		{
			if (MApplication.Instance.UIXStyleEnabled)
			{
				var vm = new Platform_Win.X.AppUpdate.AppUpdateViewModel(url, onDoneAction, onFailsAction);
				var screen = CreateWebViewDialogProxy("/AppUpdate.html", vm, new WebViewHandler(vm));
				XApplication.Instance.NavigateToDialog(new XDialog(screen, vm), vm);
			}
			else
			{
				XApplication.Instance.NavigateTo(new Controls.AppUpdateProgress(url, onDoneAction, onFailsAction).Render(), NavigationType.Set);
			}
		}

		/// <summary>
		/// Removes the update download folder and its contents if it exists.
		/// </summary>
		public void CleanupAfterAppUpdate()
		{
			var downloadDir = new DirectoryInfo(Controls.AppUpdateProgress.DownloadDirectory);
			if (downloadDir.Exists)
				downloadDir.Delete(true);
		}

		public bool IsPhone()
		{
			return false;
		}

		public string WebGuiPostfix()
		{
			return "_Win";
		}

		/// <summary>
		/// Opens through the shell. If the first attempt throws, environment variables in url are
		/// expanded and the open is retried once, so links containing %ProgramW6432% can open; a
		/// second failure propagates.
		/// </summary>
		public void OpenUrlInBrowser(string url)
		{
			try {
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
			}
			catch(System.Exception)
			{
				//special case for open file:///%ProgramW6432% and open file:///%programfiles(x86)% on 64 bit windows
				url = System.Environment.ExpandEnvironmentVariables(url);
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
			}
		}

		/// <summary>
		/// Returns a no-op action, since launching the browser leaves nothing to close.
		/// </summary>
		public Action OpenOidcUrlInBrowser(string url)
		{
			OpenUrlInBrowser(url);
			return () => { };
		}

		/// <summary>
		/// Single-scan mode: the dialog gets continuous false and a 0 ms delay, and the feedback
		/// argument is dropped before callback is called.
		/// </summary>
		public void ScanBarcode(Action<string> callback, string prefix, string suffix)
		{
			var result = new TaskCompletionSource<Bitmap>();
			var form = new BarcodeScannerDialog((string text, IBarCodeFeedback feedback) => callback(text), prefix, suffix, false, 0);
			form.ShowAsDialog();
		}

		/// <summary>
		/// Subscribing here subscribes to Application.ApplicationExit, so handlers fire when the
		/// WinForms application exits.
		/// </summary>
		public event EventHandler OnSuspendAppEvents
		{
			add
			{
				Application.ApplicationExit += value;
			}
			remove
			{
				Application.ApplicationExit -= value;
			}
		}

		/// <summary>
		/// The client certificate members delegate to the shared ClientCertificateHandler instance.
		/// </summary>
		public void SetupClientCertificateFor(Uri address)
		{
			ClientCertificateHandler.Instance.Setup(address);
		}

		public bool IsClientCertificateInitialized()
		{
			return ClientCertificateHandler.Instance.SetupDone;
		}

		public void ClearClientCertificate()
		{
			ClientCertificateHandler.Instance.Reset();
		}

		public void SendSMS(string number, string text)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Only mailto is handed to the shell, so it must be a complete mailto link; subject and
		/// text are not added to it.
		/// </summary>
		public void SendEmail( string mailto, string subject, string text)
		{
			OpenUrlInBrowser(mailto);
		}

		public void SendEmail(string mailto, string[] mailcc, string subject, string text, byte[] attachment)
		{
			throw new NotImplementedException();
		}


		public void OpenNavigatorToDestination(double latitude, double longitude)
		{
			throw new NotImplementedException();
		}

		public void RecordAudio(MEventHandler hnd)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Shows the wait overlay and returns whatever token WinEventHandler.SetWaitVisible
		/// provides for it.
		/// </summary>
		public virtual CancellationToken? ShowActivityScreen(bool cancellable)
		{
			return WinEventHandler.SetWaitVisible(true, cancellable);
		}
		public void HideActivityScreen()
		{
			WinEventHandler.SetWaitVisible(false, false);
		}

		public void PlayNotificationSound()
		{
			System.Media.SystemSounds.Beep.Play();
		}

		/// <summary>
		/// In UIX style a desktop screen proxy loads the page by name; otherwise a CEF browser
		/// control is built through the overridable CreateCefWebView. Both paths use the page name
		/// as StackMarker, so HasScreenByStackMarker and BackToPreviousMarker can find the screen
		/// by that name. A null handler is replaced by a default one bound to vm.
		/// </summary>
		public virtual XScreen CreateWebViewScreen( string name, XViewModel vm, WebViewHandler handler = null )
		{

			if (handler == null)
				handler = new WebViewHandler(vm);

			if (MApplication.Instance.UIXStyleEnabled)
			{
				var proxy = X.WinFrmXDesktopScreen.NewXScreen();

				proxy.WebViewHandler = handler;
				proxy.Page = name;
				return new XScreen(proxy, vm)
				{
					HorizontalAlign = HorizontalAlignMode.Full,
					StackMarker = name
				};
			}

			X.WinFrmXScreen xProxy = X.WinFrmXScreen.NewXScreen( CreateCefWebView(name, vm, handler) );
			xProxy.WebViewHandler = handler;

			return new XScreen(xProxy, vm)
			{
				HorizontalAlign = HorizontalAlignMode.Full,
				StackMarker = name
			};
		}

		/// <summary>
		/// Makes the same choice as CreateWebViewScreen, but returns the proxy without wrapping it
		/// in an XScreen.
		/// </summary>
		public IBaseScreenProxy CreateWebViewScreenProxy( string name, XViewModel vm, WebViewHandler handler )
		{
			if( handler == null )
			{
				handler = new WebViewHandler( vm );
			}

			if (MApplication.Instance.UIXStyleEnabled)
			{
				var proxy = X.WinFrmXDesktopScreen.NewXScreen();

				proxy.WebViewHandler = handler;
				proxy.Page = name;
				return proxy;
			}

			X.WinFrmXScreen xProxy = X.WinFrmXScreen.NewXScreen(CreateCefWebView(name, vm, handler));
			xProxy.WebViewHandler = handler;
			return xProxy;
		}

		/// <summary>
		/// Dialog counterpart of the screen factories; unlike them, a null handler is passed on as
		/// is.
		/// </summary>
		public IXDialogProxy CreateWebViewDialogProxy(string name, XViewModel vm, WebViewHandler handler)
		{
			if (MApplication.Instance.UIXStyleEnabled)
			{
				var proxy = new X.WinFrmXDesktopDialog();
				proxy.WebViewHandler = handler;
				proxy.Page = name;
				return proxy;
			}
			else
			{
				var proxy = new X.WinFrmXDialog(CreateCefWebView(name, vm, handler));
				proxy.WebViewHandler = handler;
				return proxy;
			}
		}

		protected virtual CefWebView CreateCefWebView(string name, XViewModel vm, WebViewHandler handler)
		{
			return new CefWebView(name, vm, handler);
		}

		public AudioManager AudioManager
		{
			get
			{
				return _winAudioManager;
			}
		}

		/// <summary>
		/// Writes body to a temp file named temp plus fileExtension and asks for a printer. It then
		/// prints through the shell PrintTo verb registered for that extension, with the quoted
		/// printer name as argument. The print process runs in a task and the temp file is deleted
		/// once it ends; an exception before that deletes the file at once.
		/// </summary>
		public void PrintDocument( byte[] body, string fileExtension )
		{
			string tempFile = _fileSystemService.GetFullTempPath( string.Format( "temp{0}", fileExtension ) );
			try
			{
				using( FileStream fs = File.Open( tempFile, FileMode.Create ) )
				{
					fs.Write( body, 0, body.Length );
					fs.Flush();
				}

				var dlg = new PrintDialog();
				if( dlg.ShowDialog() == DialogResult.OK )
				{					
					Task.Run(() =>
					{
						// Start process
						Process p = Process.Start( new ProcessStartInfo( tempFile )
						{
							Arguments = string.Format( "\"{0}\"", dlg.PrinterSettings.PrinterName ),
							CreateNoWindow = true,
							WindowStyle = ProcessWindowStyle.Hidden,
							UseShellExecute = true,
							Verb = "PrintTo"
						} );

						if( p != null )
						{
							p.WaitForExit();
						}
					} ).ContinueWith( t =>
					{
						FileInfo tempFilewww = new FileInfo( tempFile );
						if( tempFilewww.Exists )
						{
							tempFilewww.Delete();
						}
					} );
				}
			}
			catch
			{
				FileInfo tempFilenew = new FileInfo( tempFile );
				if( tempFilenew.Exists )
				{
					tempFilenew.Delete();
				}
			}

		}

		/// <summary>
		/// Desktop serial ports need no runtime permission, so the task always yields true.
		/// </summary>
		public Task<bool> EnsureSerialPortPermission(string port)
		{
			return Task.FromResult(true);
		}

        /// <summary>
        /// Returns the opened port, or null when Open fails.
        /// </summary>
        public ISerialPort CreateSerialPort(string port, int baudRate, SerialPortParity parity, int dataBits, SerialPortStop stopBits)
        {
			var sp = new WinSerialPort();
			if (sp.Open(port, baudRate, parity, dataBits, stopBits))
				return sp;
			else
				return null;
        }

		#region Keyboard Hidden Interface

		public void OpenVirtualKeyboard()
		{ }

		public void CloseVirtualKeyboard()
		{ }

		#endregion

		#region IInvoke
		/// <summary>
		/// Gets the system of ports of the PC.
		/// </summary>
		/// <returns>The port names.</returns>
        Task<string[]> IPlatform.GetPortNames()
        {
			// Called through the interface, this returns the serial port names present on this
			// machine.
			return Task.FromResult(System.IO.Ports.SerialPort.GetPortNames());
		}

        /// <summary>
        /// Called on the class directly, this returns the fixed names COM1 to COM50, whether or not
        /// those ports exist.
        /// </summary>
        public string[] GetPortNames() 
		{ 
			return System.Linq.Enumerable.Range(1,50).Select(p => string.Format("COM{0}", p)).ToArray();
		}

		/// <summary>
		/// Writes the bytes only when the user confirms with a non-empty name; OpenFile on the
		/// dialog creates or overwrites the chosen file.
		/// </summary>
		public void SaveFileDialog( string title, string suggestedFileName, byte[] fileToSave )
		{
			var saveFile = new System.Windows.Forms.SaveFileDialog();

			saveFile.Title = title;
			saveFile.FileName = suggestedFileName;

			var result = saveFile.ShowDialog();

			if( result == DialogResult.OK && saveFile.FileName != "" )
			{
				System.IO.Stream fileStream = saveFile.OpenFile();
				fileStream.Write( fileToSave, 0, fileToSave.Length );
				fileStream.Flush();
				fileStream.Close();
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a value indicating whether this <see cref="T:EvviRel.AppBase.MApplication"/> is in design mode (running in blend
		/// or Visual Studio).
		/// </summary>
		/// <value><c>true</c> if is in design mode; otherwise, <c>false</c>.</value>
		public static bool IsInDesignMode
		{
			get
			{
				// Design mode means LicenseManager reports design time, or the current process
				// name contains devenv.
				bool returnValue = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
				if (!returnValue)
				{
					using (Process currentProcess = Process.GetCurrentProcess())
					{
						returnValue = currentProcess.ProcessName.ToLowerInvariant().Contains("devenv");
					}
				}

				return returnValue;
			}
		}

		/// <summary>
		/// Reads and replaces the navigation handler's stack directly.
		/// </summary>
		public ScreenStack ScreenStack 
		{
			get
			{
				return NavigationHandler.ScreenStack;
			}
			set
			{
				NavigationHandler.ScreenStack = value;
			}
		}

		#endregion

		/// <summary>
		/// Hashes a string, encoded as ASCII unless another encoding is given, or a byte array. Any
		/// other type hashes nothing and yields an empty string; otherwise the result is 64
		/// uppercase hex digits.
		/// </summary>
		public string SHA256Hash(Object value, Encoding encoding = null)
		{
			var sha256 = System.Security.Cryptography.SHA256.Create();
			byte[] bytes = new byte[0];

			if (value.GetType().Equals(typeof(string)))
			{
				if (encoding == null)
					encoding = Encoding.ASCII;
				bytes = sha256.ComputeHash(encoding.GetBytes(value as string));
			}
			else if (value.GetType().Equals(typeof(byte[])))
				bytes = sha256.ComputeHash(value as byte[]);

			return BitConverter.ToString(bytes).Replace("-", string.Empty);
		}

		/// <summary>
		/// A new thread marshals onto the main form's UI thread with Invoke and opens the scanner
		/// in continuous mode. That thread waits until the delegate returns.
		/// </summary>
		public void ContinuousBarcodeScan(Action<string, IBarCodeFeedback> callback, int delayScanToScanInMillis, string prefix, string suffix)
		{
			var t = new Thread(() =>
		 	   MainForm.Instance.Invoke(new Action(() =>
			   {
				   var form = new BarcodeScannerDialog(callback, prefix, suffix, true, delayScanToScanInMillis);
				   form.ShowAsDialog();
			   }))
			);
			t.Start();
		}

		public void ShowPicker(EditDateDialog model)
		{
			throw new NotImplementedException();
		}

		public bool EnableNativeCodeDatePickerIfImplemented { set; get; }

		public string ActiveNetworkStatusDescription()
		{
			return null;
		}

		/// <summary>
		/// Statistics are not collected here, so reset has no effect and the list is always empty.
		/// </summary>
		public List<Statistic> CollecStatistics( bool reset )
		{
			return new List<Statistic>();
		}

		public void StartFlashlight()
		{
		}

		public void StopFlashlight()
		{
		}


		public void StartVibration()
		{
		}

		public void StopVibration()
		{
		}

		public bool AirplaneModeOn
		{
			get { return false; }
		}

		public NetworkType ActiveNetworkType
		{
			get { return NetworkType.Unknown; }
		}

        public IBiometricAssistedEncrypt BiometricAssistedEncrypt {
            get { return null; }
        }

        public ICryptoHelper CryptoHelper
        {
            get { return WinCryptoHelper.Instance; }
        }

		public bool IsTtsSupported
		{
			get { return false; }
		}

        public bool IsOCRSupported {
            get { return false; }
        }

        public void KeyboardAdjustResizeEnable(bool value)
        {

        }
        public IBarCodeFeedback BarcodeFeedback { get { return bcf; } }

        public void ShowVirtualKeyboard()
        {
            var progFiles = System.IO.Path.Combine("C:\\Program Files\\Common Files\\Microsoft Shared\\ink");

            Process.Start(System.IO.Path.Combine(progFiles, "TabTip.exe"));
        }

        public void UpdateBackgroundComponent()
        {
	        Controls.MainForm.MainInstance?.SetBackColor();
        }

		#region TextToSpeech

		public void TextToSpeech(string text, string language, string country)
		{
			throw new NotImplementedException();
		}

		#endregion

		/// <summary>
		/// Plain browser screen for any url without a view model; pageReceived gets the url and
		/// page title. The url doubles as stack marker, and the CEF form screen is used whatever
		/// the UIX setting.
		/// </summary>
		public XScreen CreatePureWebViewScreen(string url, Action<string /*url*/, string /*title*/> pageReceived)
		{
			return new XScreen(X.WinFrmXScreen.NewXScreen(new PureCefWebView(url, pageReceived)), null)
			{
				HorizontalAlign = HorizontalAlignMode.Full,
				StackMarker = url
			};
		}

		public bool IsPhoneCallActive()
		{
			return false;
		}

		public void AskAudioManagerPermission()
		{
		}

		public void StartOCRFromCamera(Action<string> callBack)
		{
			/*NOTE: OCR is not implemented for windows yet*/
		}

		public Task<VideoReference> CaptureVideo(int? maxSizeMb)
		{
			throw new NotImplementedException();
		}

		public void InitNewUIXMapping()
		{
			// Registers the update view under /AppUpdate.html in the web view cache; AppUpdate in
			// UIX style relies on this registration.
			WebViewCacheManager.Instance.AddPage("/AppUpdate.html", new X.AppUpdate.AppUpdateView());
		}

		public void LockOrientation(LoOrientation orientation)
		{
		}

		public void UnlockOrientation()
		{
		}


        public Task<bool> EnsureBluetoothPermission()
        {
			return Task.FromResult(true);
        }

        public ISerialPort CreateBluetoothSerialPort(string address, int baudRate = -1, 
													SerialPortParity parity = SerialPortParity.None,
														int dataBits = -1, 
															SerialPortStop stopBits = SerialPortStop.One)
        {
			// The Bluetooth address is used as a serial port name, and -1 defaults are passed on
			// unchanged.
			return CreateSerialPort(address, baudRate, parity, dataBits, stopBits);
		}
		#region Clipboard

		/// <summary>
		/// Copies the text into clipboard.
		/// </summary>
		/// <param name="text">Text.</param>
		public void CopyTextIntoClipboard(string text)
		{
			// Clipboard access needs an STA thread. The thread is foreground, so the process does
			// not exit before the text is set, but this method returns without waiting for it.
			var t = new System.Threading.Thread(() => System.Windows.Forms.Clipboard.SetText(text));
			t.SetApartmentState(System.Threading.ApartmentState.STA);
			t.IsBackground = false;
			t.Start();
		}
		#endregion


		#region Plugins
		/// <summary>
		/// Empty by default; derived platforms override it to register their plugins.
		/// </summary>
		public virtual void RegisterPlugins()
		{
		}

		#endregion

	}
}
