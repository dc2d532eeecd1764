using System;
using System.Threading.Tasks;
using System.IO;

using Android.Content;
using Android.Content.Res;
using AndroidX.Lifecycle;
using Android.App;
using Android.Media;
using Android.OS;
using Android.Widget;
using Android.Provider;
using Android.Util;
using Android.Views;
using ZXing.Mobile.CameraAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviRel.PlatformAndroid.Connection;
using EvviRel.PlatformAndroid.Skin;
using EvviRel.PlatformAndroid.Utilities;
using EvviRel.PlatformAndroid.Media.Camera;
using EvviRel.PlatformAndroid.Gui;
using NLog;
using EvviRel.AppBase;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.Gui;
using Notification = EvviRel.AppBase.Notifications.Notification;

namespace EvviRel.PlatformAndroid {
    /// <summary>
    /// Platform implementational routines for Android.
    /// </summary>
    public partial class APlatform : IPlatform {
        /// <summary>
        /// Place some text in system clipboard.
        /// </summary>
        /// <param name="text">The text to store.</param>
        void CopyToClipboard(string text) {
            // The label is null; only the plain text is stored and it replaces the current primary
            // clip.
            var clip = ClipData.NewPlainText(null, text);
            clipboardManager.PrimaryClip = clip;
        }

        /// <summary>
        /// Bring up a dialog to let user decide where to save a specific file.
        /// </summary>
        /// <param name="title">Title of save file dialog.</param>
        /// <param name="suggestedFileName">The suggested file name. Use GUIDs by default.</param>
        /// <param name="fileToSave">Byte array of content to save in file.</param>
        public void SaveFileDialog(string title, string suggestedFileName, byte[] fileToSave) {
            // The handler is registered after the activity starts, so it must not need the result
            // before registration completes.
            var handler = new SaveFileActivityResultHandler(title, suggestedFileName, fileToSave);
            handler.StartActivity();
            MainActivity.Instance.RegisterActivityResultListener(handler);
        }

        /// <summary>
        /// Show a message dialog.
        /// </summary>
        /// <returns>The index of the selected button.</returns>
        /// <param name="buttons">The buttons added to the dialog.</param>
        /// <param name="title">The title of the message box.</param>
        /// <param name="message">The message of the message box.</param>
        public async Task<MessageResult> ShowMessageAsync(MessageButton[] buttons, string title, string message) {
            // -1 means no answer yet; buttons map CANCEL to 1, YES and OK to 0, NO to 2.
            int result = new int();
            result = -1;
            MainActivity.Instance.RunOnUiThread(() => {
                using (var builder = new AlertDialog.Builder(MainActivity.Instance, 3)) {
                    builder.SetTitle(title);
                    builder.SetMessage(message);
                    foreach (var b in buttons) {
                        switch (b) {
                            case MessageButton.mbCancel: builder.SetNegativeButton(b.ToString(), (s, e) => result = 1); break;
                            // YES and OK both use the positive slot, so if both are given the one
                            // added later replaces the other's text and handler.
                            case MessageButton.mbYes: builder.SetPositiveButton(b.ToString(), (s, e) => result = 0); break;
                            case MessageButton.mbNo: builder.SetNeutralButton(b.ToString(), (s, e) => result = 2); break;
                            case MessageButton.mbOk: builder.SetPositiveButton(b.ToString(), (s, e) => result = 0); break;
                        }
                    }
                    AlertDialog dlgAlert = builder.Create();
                    dlgAlert.SetIcon(_Microsoft.Android.Resource.Designer.Resource.Drawable.img_logo);
                    dlgAlert.SetCanceledOnTouchOutside(false);
                    // With cancel and outside-touch disabled, the cancel listener below only fires
                    // if the dialog is cancelled in code, so normally a button must be pressed.
                    dlgAlert.SetCancelable(false);
                    dlgAlert.SetOnCancelListener(new AlertCancelListener(() => {
                        result = 1;
                    }));
                    // Every dismissal, by any button, also dismisses the shared progress dialog.
                    dlgAlert.DismissEvent += (sender, e) => {
                        AbstractSkin.ProgressDialog?.Dismiss();
                    };
                    dlgAlert.Show();
                    // Button texts are overwritten after Show because GetButton only returns
                    // buttons once the dialog is shown; any button type not added still has no
                    // handler, so this changes only the label of buttons that exist.
                    dlgAlert.GetButton((int)DialogButtonType.Negative).Text = MApplication.Translate(StringLookup.a(24439), StringLookup.a(24384));
                    dlgAlert.GetButton((int)DialogButtonType.Neutral).Text = MApplication.Translate(StringLookup.a(24440), StringLookup.a(24384));
                    dlgAlert.GetButton((int)DialogButtonType.Positive).Text = MApplication.Translate(StringLookup.a(24441), StringLookup.a(24384));
                }
            });
            // Waits asynchronously until a button or cancel callback sets the result, so the UI
            // thread stays free to show the dialog.
            while (result == -1) {await Task.Delay(250);}
            return result == 0 ? MessageResult.cmrPositive : result == 2 ? MessageResult.cmrNegative : MessageResult.cmrCanceled;
        }

        public void ShowConfirmMessage(string title, string message, MEventHandler okHnd, MEventHandler cancelHnd, object additional = null) {
            // A missing cancel handler is replaced with an empty one so the dialog always has one
            // to call.
            if (cancelHnd == null) {
                cancelHnd = new MEventHandler();
            }
            MainActivity.Instance.RunOnUiThread(new AlertDialogRunnable(title, message, okHnd, cancelHnd, additional, MessageType.Info));
        }

        public void ShowYesNoCancelMessage(string title, string message, MEventHandler yesHnd, MEventHandler noHnd, MEventHandler cancelHnd, object additional) {
            MainActivity.Instance.RunOnUiThread(new TitledAlertDialogRunnable(title, message, yesHnd, noHnd, cancelHnd, additional));
        }

        public void AddProgressMessage(string id, string message) {
            AbstractSkin.AddProgressMessage(id, message);
        }

        /// <summary>
        /// Gets the available width for UI elements.
        /// </summary>
        /// <returns>The usable area width.</returns>
        public int AvailableWidth() {
            return MainActivity.Instance.GetWidth();
        }

        /// <summary>
        /// Gets the available height for UI elements.
        /// </summary>
        /// <returns>The usable area height.</returns>
        public int AvailableHeight() {
            return MainActivity.Instance.GetHeight();
        }

        public void AddNotification(Notification notification) {
            AppBase.Log.Logger.info(StringLookup.a(17343) + notification.Title +
                StringLookup.a(17397) + notification.Id +
                StringLookup.a(17397) + notification.Key +
                StringLookup.a(17350) + Build.VERSION.SdkInt);
            var intent = new Intent(AApplication.Instance, MainActivity.Instance.Class);
            intent.SetAction(Intent.ActionMain);
            // SingleTop delivers the tap to a running top instance of the main activity instead of
            // stacking a new one.
            intent.AddFlags(ActivityFlags.SingleTop);
            intent.PutExtras(Utilities.Utils.ToBundle(notification.Extra));
            // The notification id is used as request code, so each notification id keeps its own
            // pending intent and extras.
            var pendingIntent = PendingIntent.GetActivity(AApplication.Instance, notification.Id, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
            var notificationManager = (NotificationManager)MainActivity.Context.GetSystemService(Context.NotificationService);
            // From Android 8 (API 26) sound, lights and importance belong to the channel, so a
            // channel named after the key is created before posting; recreating an existing
            // channel does not change its settings.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
                var channel = new NotificationChannel(notification.Key, notification.Key, NotificationImportance.High);
                channel.EnableLights(true);
                channel.SetBypassDnd(true);
                var audioAttributes = new AudioAttributes.Builder().
                    SetContentType(AudioContentType.Sonification).
                    SetLegacyStreamType(Android.Media.Stream.Notification).
                    Build();
                channel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), audioAttributes);
                notificationManager.CreateNotificationChannel(channel);
            }
            var icon = AIconProvider.GetResourceIcon(notification.IconResourceKey);
            // An icon id of zero or less means no resource was found for the key, so the mail icon
            // is used.
            if (icon <= 0) {
                icon = _Microsoft.Android.Resource.Designer.Resource.Drawable.mail;
            }
            var builder = new AndroidX.Core.App.NotificationCompat.Builder(MainActivity.Instance, notification.Key);
            builder.SetContentIntent(pendingIntent);
            builder.SetSmallIcon(icon);
            builder.SetContentTitle(notification.Title);
            builder.SetContentText(notification.Content);
            builder.SetTicker(notification.Content);
            builder.SetAutoCancel(true);
            // Before Android 8 there are no channels, so the sound is set on the notification
            // itself.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) {
                builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
            }
            var builtNotification = builder.Build();
            // Insistent makes the sound repeat until the notification is opened or cancelled.
            if (notification.Insistent) {
                builtNotification.Flags |= NotificationFlags.Insistent;
            }
            notificationManager.Notify(notification.Id, builtNotification);
        }

        public void RemoveNotification(Notification notification) {
            AppBase.Log.Logger.info("+++ REMOVED NOTIFICATION " + notification.Title +
                ", " + notification.Id +
                ", " + notification.Key +
                StringLookup.a(16951) + Build.VERSION.SdkInt);
            var notificationManager = (NotificationManager)AApplication.Instance.GetSystemService(Context.NotificationService);

            // The notification is cancelled by id, matching AddNotification, which posts with id
            // only. From Android 8 its channel is deleted too, which also cancels other
            // notifications posted on that channel.
            notificationManager.Cancel(notification.Id);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
                notificationManager.DeleteNotificationChannel(notification.Key);
            }
        }

        public void RemoveNotification(string key, int id) {
            AppBase.Log.Logger.info("+++ REMOVED NOTIFICATION " + key + "," + id + StringLookup.a(23842) + Build.VERSION.SdkInt);
            var notificationManager = (NotificationManager)AApplication.Instance.GetSystemService(Context.NotificationService);
            notificationManager.Cancel(id);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
                notificationManager.DeleteNotificationChannel(key);
            }
        }

        /// <summary>
        /// Cancels every notification of this app, but leaves channels in place.
        /// </summary>
        public void RemoveNotifications() {
            AppBase.Log.Logger.info("+++ REMOVE ALL NOTIFICATIONS " + Build.VERSION.SdkInt);
            var nm = (NotificationManager)AApplication.Instance.GetSystemService(Context.NotificationService);
            nm.CancelAll();
        }

        public virtual PlatformInfos GetPlatformInfos() {
            return new PlatformInfos() {
                Manufacturer = global::Android.OS.Build.Manufacturer,
                Model = global::Android.OS.Build.Model,
                OSName = StringLookup.a(23748),
                OSVersion = global::Android.OS.Build.VERSION.Release
            };
        }

        /// <summary>
        /// Stores the pending message count and redraws the communication indicator on the main
        /// activity.
        /// </summary>
        public void SetQueueStatus(object sender, int messageSize) {
            CommQueueSize = messageSize;
            MainActivity.Instance.UpdateCommDrawable();
        }

        public bool HasFileChooserSupport() {
            return true;
        }

        /// <summary>
        /// Choose a document file via onboard file manager and return content to caller.
        /// </summary>
        /// <param name="hnd">Handler receiving values.</param>
        /// <param name="fileType">Type of file to choose.</param>
        public void ChooseFile(MEventHandler hnd, FileType fileType) {
            var handler = new FileChooserActivityResultHandler(hnd);
            // false asks for one file; ChooseFiles passes true to allow several.
            handler.StartActivity(false);
            MainActivity.Instance.RegisterActivityResultListener(handler);
        }

        /// <summary>
        /// Choose multiple document files via onboard file manager and return content to caller.
        /// </summary>
        /// <param name="hnd">Handler receiving values.</param>
        /// <param name="fileType">Type of file to choose.</param>
        public void ChooseFiles(MEventHandler hnd, FileType fileType) {
            var handler = new FileChooserActivityResultHandler(hnd);
            handler.StartActivity(true);
            MainActivity.Instance.RegisterActivityResultListener(handler);
        }

        /// <summary>
        /// Choose a document file via onboard file manager and return content to caller.
        /// </summary>
        public async Task<PlatformFile> ChooseFileAsync() {
            int result = new int();
            result = -1;
            var handler = new FileChooserActivityResultHandler((arg) => { result = 0; });
            // Here the listener is registered before the activity starts, the reverse of the order
            // used by the other chooser and save methods.
            MainActivity.Instance.RegisterActivityResultListener(handler);
            handler.StartActivity(false);
            // Waits asynchronously until the chooser callback runs, then always returns null; the
            // chosen file reaches only the handler's callback.
            while (result == -1) { await Task.Delay(250); }
            return null;
        }

        /// <summary>
        /// Record a sound via onboard sound recorder activity.
        /// </summary>
        /// <param name="hnd">The handler that delivers the resulting audio file.</param>
        public void RecordAudio(MEventHandler hnd) {
            var handler = new RecordAudioActivityResultHandler(hnd);
            try {
                handler.StartActivity();
                MainActivity.Instance.RegisterActivityResultListener(handler);
            } catch (Exception) {
                // Any failure to start the recorder, for example when no recorder app is
                // installed, shows an info message instead of throwing; the listener is then not
                // registered.
                MApplication.Instance.ShowMessage(MApplication.Translate(StringLookup.a(23691), StringLookup.a(23691)),
                    MApplication.Translate(StringLookup.a(24428), StringLookup.a(24384)), MessageType.Info);
            }
        }

        /// <summary>
        /// Returns whether a camera is available.
        /// </summary>
        /// <returns><c>true</c>, if camera available, <c>false</c> otherwise.</returns>
        public bool IsCameraAvailable() {
            // Reports true without checking the device.
            return true; // Everyone has a camera!
        }
    }
}
