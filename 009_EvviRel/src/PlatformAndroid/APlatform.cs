/*
 * Implements the Android side of the platform interface. Most members hand work either to the main
 * activity (orientation, dialogs, exit, redrawing) or to a NavigationHandler created in the
 * constructor. Each navigation change is followed by RebuildScreen, so the activity redraws the
 * screen that is now current. The NFC manager and GPS locator are created on first access and
 * cached, while the battery, file service and navigation handler are fixed at construction. Dialog
 * helpers post their work to the UI thread and route button clicks through ExecuteEvent to the
 * assigned event handler.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Biometric;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Nfc;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utils.GPS;
using EvviRel.PlatformAndroid.Gui;
using EvviRel.PlatformAndroid.Nfc;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Nfc.CardEmulators;
using Android.Nfc.Tech;
using Android.OS;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using System.Net.Sockets;
using EvviRel.PlatformAndroid.Utilities;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.PlatformAndroid.Utilities.GPS;
using Android.Media;
using System.Linq;
using EvviRel.PlatformAndroid.Skin;

namespace EvviRel.PlatformAndroid
{
    public partial class APlatform : IPlatform
    {
        public IBiometricAssistedEncrypt BiometricAssistedEncrypt
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each read returns the shared AndroidCryptoHelper.Instance rather than creating a helper
        /// per platform object.
        /// </summary>
        public ICryptoHelper CryptoHelper
        {
            get
            {
                return AndroidCryptoHelper.Instance;
            }
        }

        // Should Replace GPSAndroidLocator in the future, use this option if available !
        private static bool useNewGpsLocator;
        /// <summary>
        /// The flag is read only the first time GPSLocator is accessed, so changing it later does
        /// not replace a locator that has already been cached.
        /// </summary>
        public static bool UseNewGPSLocator
        {
            get
            {
                return useNewGpsLocator;
            }
            set
            {
                useNewGpsLocator = value;
            }
        }

        /// <summary>
        /// While this is unset, ExecuteEvent returns without running anything, so dialog button
        /// handlers are silently dropped.
        /// </summary>
        private IEventHandler eventHandler;
        public IEventHandler EventHandler
        {
            get
            {
                return eventHandler;
            }
            internal set
            {
                eventHandler = value;
            }
        }

        private NavigationHandler navigationHandler;
        /// <summary>
        /// The public setter lets callers replace the handler created in the constructor; every
        /// navigation method below dereferences the current value without a null check.
        /// </summary>
        public NavigationHandler NavigationHandler
        {
            get
            {
                return navigationHandler;
            }
            set
            {
                navigationHandler = value;
            }
        }

        private int commQueueSize;
        public int CommQueueSize
        {
            get
            {
                return commQueueSize;
            }
            internal set
            {
                commQueueSize = value;
            }
        }

        AndroidNfcManager nfcManager;
        public INfcManager NfcManager
        {
            get
            {
                // Created on the first read and reused afterwards, so all callers share one
                // manager per platform object.
                if (nfcManager == null)
                {
                    nfcManager = new AndroidNfcManager();
                }
                return nfcManager;
            }
        }

        /// <summary>
        /// A new AGMapUtils object is returned on every read; nothing is cached.
        /// </summary>
        public GMapUtils GMapUtils
        {
            get
            {
                return new PlatformAndroid.Utilities.AGMapUtils();
            }
        }

        GPSLocator gpsLocator;
        public virtual GPSLocator GPSLocator
        {
            get
            {
                // The implementation is chosen once, on first access, from UseNewGPSLocator; the
                // older locator needs the activity context, so the main activity must exist by
                // then.
                if(gpsLocator == null)
                {
                    if(UseNewGPSLocator)
                    {
                        gpsLocator = new NewGpsAndroidLocator();
                    }
                    else
                    {
                        gpsLocator = new GPSAndroidLocator(MainActivity.Context);
                    }
                }
                return gpsLocator;
            }
        }

        /// <summary>
        /// Assigned a DroidBattery in the constructor; the private setter keeps outside code from
        /// replacing it.
        /// </summary>
        private BaseBattery battery;
        public BaseBattery Battery
        {
            get
            {
                return battery;
            }
            private set
            {
                battery = value;
            }
        }

        private EvviRel.AppBase.AudioManager audioManager;

        private Android.Content.ClipboardManager clipboardManager;

        private bool isEnabled;

        /// <summary>
        /// Both orientation queries read the current configuration of the main activity; the private
        /// setters ignore any value.
        /// </summary>
        public bool IsLandscape
        {
            get
            {
                return MainActivity.Instance.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
            }
            private set
            {
            }
        }

        public bool IsPortrait
        {
            get
            {
                return MainActivity.Instance.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Any LoOrientation other than Landscape or Portrait leaves the request as Unspecified,
        /// which has the same effect as UnlockOrientation.
        /// </summary>
        public void LockOrientation(LoOrientation orientation)
        {
            ScreenOrientation screenOrientation = ScreenOrientation.Unspecified;

            if (orientation == LoOrientation.Landscape)
                screenOrientation = ScreenOrientation.Landscape;

            if (orientation == LoOrientation.Portrait)
                screenOrientation = ScreenOrientation.Portrait;

            MainActivity.Instance.RequestedOrientation = screenOrientation;
        }

        /// <summary>
        /// Unspecified hands the choice of orientation back to the system instead of pinning the
        /// activity to one.
        /// </summary>
        public void UnlockOrientation()
        {
            ScreenOrientation screenOrientation = ScreenOrientation.Unspecified;
            MainActivity.Instance.RequestedOrientation = screenOrientation;
        }

        /// <summary>
        /// Set once in the constructor to an AFileService; the property has no setter.
        /// </summary>
        private IFileSystemService fileSystemService;
        public IFileSystemService FileSystemService
        {
            get
            {
                return fileSystemService;
            }
        }

        /// <summary>
        /// Assigned partway through the constructor, so it stays null until a platform object has
        /// been built, and it refers to the most recently built one if more than one is created.
        /// </summary>
        private static APlatform instance;
        public static APlatform Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so the feedback object exists
        /// before any of the setup below.
        /// </summary>
        EvviRel.AppBase.Notifications.IBarCodeFeedback barCodeFeedback = new ABarCodeFeedback();
        public APlatform()
        {
            // The clipboard service is looked up by its service name, and the cast assumes the
            // returned object is the content ClipboardManager type.
            clipboardManager = (Android.Content.ClipboardManager)MainActivity.Context.GetSystemService("clipboard");

            Logger.info("PlatformInfos");

            // Platform details are gathered once and logged piece by piece across the rest of the
            // constructor.
            PlatformInfos platformInfos = GetPlatformInfos();

            AIconProvider.SetUpIcon("alerts_and_states_error", EvviRel.PlatformAndroid.Resource.Drawable.ic_menu_reminder);

            Logger.info("ESN=" + platformInfos.FirmawareVersion);
            Logger.info("OS=" + platformInfos.OSName);
            Logger.info("OSVersion=" + platformInfos.OSVersion);

            fileSystemService = new AFileService();

            // Set Default exception handler
            Java.Lang.Thread.DefaultUncaughtExceptionHandler = new MonoMOTUncaughtExceptionHandler();

            AIconProvider.SetUpIcon("alerts_and_states_mail", EvviRel.PlatformAndroid.Resource.Drawable.mail);

            Logger.info("SDK=" + Android.OS.Build.VERSION.SdkInt);

            // Instance becomes visible here, before Battery and NavigationHandler are assigned in
            // the lines that follow.
            instance = this;

            Battery = new DroidBattery();

            // Navigation methods such as SetScreen and BackToPreviousScreen need this handler to
            // exist, so they must not be called before construction finishes.
            NavigationHandler = new NavigationHandler();

            Logger.info("Model=" + platformInfos.Model);

            Logger.info("Manufacturer=" + platformInfos.Manufacturer);

            Logger.info("ESN=" + platformInfos.ESN);
        }

        /// <summary>
        /// Captures the current managed call stack as text, starting from this method's own frame.
        /// </summary>
        public string StackTrace()
        {
            return new System.Diagnostics.StackTrace().ToString();
        }

        private OnPushEndpiointObtainedDelegate onPushEndpointObtained;
        public OnPushEndpiointObtainedDelegate OnPushEndpiointObtained
        {
            get
            {
                return onPushEndpointObtained;
            }
            set
            {
                onPushEndpointObtained = value;
            }
        }

        private OnPushNotificationReceivedDelegate onPushNotificationReceived;
        public OnPushNotificationReceivedDelegate OnPushNotificationReceived
        {
            get
            {
                return onPushNotificationReceived;
            }
            set
            {
                onPushNotificationReceived = value;
            }
        }

        public void InitializePush()
        {
        }

        public void SuspendPush()
        {
        }

        /// <summary>
        /// The calling thread's looper is compared with the main looper; a thread without a looper
        /// gets null from MyLooper and so reports false.
        /// </summary>
        public bool IsUIThread()
        {
            return Looper.MyLooper() == Looper.MainLooper;
        }

        public int CurrentThreadId
        {
            get
            {
                // The Java thread id is a long, so Convert.ToInt32 throws an OverflowException if
                // the id exceeds the int range.
                return System.Convert.ToInt32(Java.Lang.Thread.CurrentThread().Id);
            }
        }

        /// <summary>
        /// Always throws, so control never returns normally to the caller.
        /// </summary>
        public void throwException(string text)
        {
            throw new SystemException(text);
        }

        public void ClearNavigation()
        {
            NavigationHandler.ClearNavigation();
        }

        public int ApplicationType
        {
            get
            {
                return 140;
            }
        }

        /// <summary>
        /// Looks up the version name of the package that the component belongs to; if the package
        /// manager cannot find that package, null is returned instead of throwing.
        /// </summary>
        public string ApplicationVersion
        {
            get
            {
                try
                {
                    ComponentName ComponentReference = new ComponentName(MainActivity.Context, "com.namobile.lms.MainActivity");
                    return MainActivity.Context.PackageManager.GetPackageInfo(ComponentReference.PackageName, 0).VersionName;
                }
                catch (PackageManager.NameNotFoundException exception)
                {
                    return null;
                }
            }
        }

        public string ApplicationEndpoint
        {
            get
            {
                return null;
            }
        }

        public string ApplicationURIScheme
        {
            get
            {
                string name = MainActivity.Instance.ApplicationInfo.PackageName;
                if(name.Contains('.'))
                {
                    name = name.Split('.').Last();
                }
                if(name.Contains('_'))
                {
                    name = name.Replace("_", "");
                }
                if(name.Contains('-'))
                {
                    name = name.Replace("-", "");
                }
                return "galnoniamobile://" + name.ToLower();
            }
        }

        bool multiChooseBarcodeEnabled = false;
        public bool EnableMultiChooiseBarcode
        {
            get
            {
                return multiChooseBarcodeEnabled;
            }
            set 
            {
                multiChooseBarcodeEnabled = value;
            }
        }

        public void SetMainMenu(XMenuScreen menu)
        {
            NavigationHandler.SetMainMenu(menu);
        }

        public void ToggleMainMenuVisibility()
        {
        }

        public void ResetMainMenuVisibility()
        {
            // Only phone skins have a drawer desktop, so on other devices or skins this does
            // nothing, and the drawer is closed only when it is currently open.
            if(this.IsPhone())
            {
                var app = MainActivity.Instance.AApplication;
                if(app != null 
                && app.Skin is ICSSkinPhone)
                {
                    var skin = app.Skin as ICSSkinPhone;
                    if(skin != null
                    && skin.Desktop != null)
                    {
                        if(skin.Desktop.IsDrawerOpen())
                        {
                            skin.Desktop.CloseMenuDrawer();
                        }
                    }
                }
            }
        }

        public void SetScreen(XScreen screen, NavigationType type = NavigationType.Back)
        {
            // A null screen is still passed to the navigation handler, but it does not trigger a
            // redraw.
            NavigationHandler.SetScreen(screen, type);

            if (screen!=null)
            {
                this.RebuildScreen();
            }
        }

        public void BackToPreviousScreen()
        {
            // With only one screen left, going back would empty the stack, so the user is asked to
            // confirm exiting instead.
            if (NavigationHandler.ScreenStack.Count == 1)
            {
                //Please don't use platform ShowYesNoCancelMessage here, find the called of this method if you need .
                MEventHandler yesHnd = new MEventHandler(ev => { Exit(); return null; });
                // Declining only closes the prompt; the stack and the screen stay as they were.
                MEventHandler noHnd = new MEventHandler(ev => null);
                MApplication.Instance.ShowConfirmMessage(MApplication.Translate("H193_dlg_exit_question", "H193_dlg_exit_question"), MApplication.Translate("H074_bt_exit", "H074_bt_back"), yesHnd, noHnd);
            }
            else
            {
                // With more than one screen on the stack, the handler pops back and the activity
                // then redraws the new current screen.
                NavigationHandler.BackToPreviousScreen();
                this.RebuildScreen();
            }
        }

        public void BackToPreviousScreen(string screenId, bool notifyActivation = true)
        {
            // Unlike the parameterless overload, this never prompts about exiting, and
            // RebuildScreen runs unconditionally after the handler returns.
            NavigationHandler.BackToPreviousScreen(screenId, notifyActivation);
            this.RebuildScreen();
        }

        public void BackToPreviousMarker(string marker, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true)
        {
            // The marker, the validation flag and the completion callback are passed to the
            // handler unchanged, and the redraw always follows.
            NavigationHandler.BackToPreviousMarker(marker, notifyActivation, onBackCompleted, doValidation);
            this.RebuildScreen();
        }

        public void BackToPreviousScreenModel(XViewModel model, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true, bool lastInstack = false)
        {
            // The redraw runs after the handler returns, whatever the handler did with the model
            // and lastInstack.
            NavigationHandler.BackToPreviousScreenModel(model, notifyActivation, onBackCompleted, doValidation, lastInstack);
            this.RebuildScreen();
        }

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

        public void RebuildScreen()
        {
            // All navigation methods here end by calling this, so the activity rebuilds its view
            // from the handler's current screen.
            MainActivity.Instance.rebuildScreen();
        }

        public void Exit()
        {

            // Finishes the activity and removes its task; any exception is swallowed, and the
            // finally block always ends the process with status 0.
            try
            {
                Logger.info("Exit");
                MainActivity.Instance.SetResult(Android.App.Result.Ok);
                Logger.info("FinishAndRemoveTask");
                MainActivity.Instance.FinishAndRemoveTask();
            }
            catch
            {
            }
            finally
            {
                Java.Lang.JavaSystem.Exit(0);
            }
        }

        public void SetProgressMessage(string message)
        {
            // Goes through the application's skin rather than the activity, so the application
            // instance and its skin must already be set.
            AApplication.Instance.Skin.SetWaitMessage(message);
        }

        public void ShowYesNoCancelMessage(string title, string message, string positiveCaption, string negativeCaption, string cancelCaption, MEventHandler yesHnd, MEventHandler noHnd, MEventHandler cancelHnd, object additional)
        {
            // The dialog is posted to the UI thread, so this returns before the dialog is shown or
            // answered.
            MainActivity.Instance.RunOnUiThread(new ThreeButtonDialogRunnable(title, message, positiveCaption, negativeCaption, cancelCaption, yesHnd, noHnd, cancelHnd, additional));
        }

        public void ShowDialog(XDialog dialog)
        {
            // With the UIX style disabled the dialog is shown through the UI thread; otherwise it
            // goes on the screen stack, whose desktop shows it, directly on the calling thread, so
            // callers must already be on the UI thread in that mode.
            if(!MApplication.Instance.UIXStyleEnabled)
            {
                MainActivity.Instance.RunOnUiThread(new Action(() =>
                {
                    try
                    {
                        // Exceptions are caught and logged, so a failing dialog does not escape
                        // from the posted action.
                        dialog.Show();
                    }
                    catch(System.Exception ex)
                    {
                        Logger.error($"{ex} to show Dialog={this}");
                    }
                }));
            }else
            {
                try
                {
                    // Exceptions from the navigation handler are logged here rather than passed
                    // back to the caller.
                    NavigationHandler.ShowDialog(dialog);
                }
                catch(System.Exception ex)
                {
                    Logger.error($"{ex} to show Dialog={this}");
                }
            }
            
        }

        public void ShowDialog(string title, Android.Views.View content, MEventHandler okHnd, MEventHandler cancelHnd)
        {
            MainActivity.Instance.RunOnUiThread(new Action(() =>
            {
                // Builds a native alert dialog with fixed "OK" and "Cancel" captions, and each
                // button sends its handler through ExecuteEvent with no additional data.
                AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(MainActivity.Context);
                dialogBuilder.SetTitle(title);
                dialogBuilder.SetView(content);
                dialogBuilder.SetPositiveButton("OK", delegate(object sender, DialogClickEventArgs args)
                {
                    if (okHnd!=null)
                    {
                        // A null handler leaves the button doing nothing beyond the dialog's
                        // default dismissal.
                        ExecuteEvent(okHnd);
                    }
                });
                dialogBuilder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs args)
                {
                    if (cancelHnd!=null)
                    {
                        ExecuteEvent(cancelHnd);
                    }                  
                });
                dialogBuilder.Show();
            }));
        }

        public void InputDialog(string title, string message, MEventHandler okHnd)
        {
            MainActivity.Instance.RunOnUiThread(new Action(() =>
            {
                AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(MainActivity.Context);
                dialogBuilder.SetTitle(title).SetMessage(message);
                // The edit box is created inside the UI-thread action because Android views must
                // be built on the UI thread.
                EditText input = new EditText(MainActivity.Context);
                dialogBuilder.SetView(input);
                // The entered text is passed to the handler as the event's additional data when
                // OK is clicked.
                dialogBuilder.SetPositiveButton("OK", delegate(object sender, DialogClickEventArgs args)
                {
                    if (okHnd!=null)
                    {
                        ExecuteEvent(okHnd, input.Text);
                    }
                });
                dialogBuilder.Show();
            }));
        }

        public virtual void ExecuteEvent(MEventHandler hnd, object additional = null)
        {
            // EventHandler is copied to a local first, so the null check and the call use the same
            // reference even if the property is reassigned between them.
            IEventHandler evt = EventHandler;

            if (evt==null)
            {
                return;
            }
            // The additional data, possibly null, is wrapped in a new MEvent for each call.
            evt.ExecuteEvent(hnd, new MEvent(additional));
        }
    }
}
