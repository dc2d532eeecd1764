/*
 * Builds and shows Android alert dialogs from Java runnables, and supplies small holder classes
 * whose fields carry handlers, task sources and settings into callbacks. Each dialog runnable adds
 * a button only for a handler that is set, and falls back to one button that pops the fragment
 * back stack when none is set. The video and photo holders start a capture and then complete a
 * TaskCompletionSource or hand the result to a registered activity-result listener. The remaining
 * holders complete a task with a fixed value, hide a screen, or serve as delegate targets through
 * one shared static instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Bluetooth;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Controls;
using EvviRel.PlatformAndroid.Media.Camera;

namespace EvviRel.PlatformAndroid {
    public partial class APlatform : IPlatform {

        private partial class AlertDialogRunnable : Java.Lang.Object, IRunnable {

            /// <summary>
            /// Builds a custom title view with the title and an optional subtitle, puts MessageText
            /// in the body, adds the buttons, shows the dialog and then adjusts the shown views.
            /// </summary>
            public void Run() {
                EvviRel.AppBase.Log.Logger.info("Alert message: " + this.MessageText);
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.Context);

                #region 1.new layout
                LinearLayout mLayout = new LinearLayout(MainActivity.Context);
                // The layout weight of 1 lets the title block take the spare width; SetPadding
                // takes raw pixels, so the 40-pixel inset shrinks visually on denser screens.
                mLayout.LayoutParameters = new TableLayout.LayoutParams(TableLayout.LayoutParams.WrapContent, TableLayout.LayoutParams.WrapContent, 1);
                mLayout.Orientation = Android.Widget.Orientation.Vertical;
                mLayout.SetPadding(40, 40, 40, 40);
                #endregion
                #region 2.new textView 1
                TextView title = new TextView(MainActivity.Context);

                title.LayoutParameters = new TableLayout.LayoutParams(TableLayout.LayoutParams.MatchParent, TableLayout.LayoutParams.MatchParent, 1);
                title.SetTextColor(Color.Rgb(51, 181, 230));
                title.Gravity = GravityFlags.Left;
                title.SetTextSize(Android.Util.ComplexUnitType.Dip, 25);
                // Ellipsizing at the end together with single-line mode keeps a long title to one
                // row ending in an ellipsis instead of wrapping.
                title.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                title.SetSingleLine(true);
                title.SetText(TitleText, TextView.BufferType.Normal);

                mLayout.AddView(title);
                #endregion
                #region 3.if SubtitleText != null, new TextView 2
                // Only a null subtitle skips the second view; an empty string still adds an empty
                // TextView below the title.
                if (SubtitleText != null) {
                    TextView title2 = new TextView(MainActivity.Context);

                    title2.LayoutParameters = new TableLayout.LayoutParams(TableLayout.LayoutParams.WrapContent, TableLayout.LayoutParams.WrapContent, 1);
                    title2.SetTextSize(Android.Util.ComplexUnitType.Dip, 10);
                    title2.SetTextColor(Color.Rgb(51, 181, 230));
                    title2.Gravity = GravityFlags.Left;
                    title2.SetText(SubtitleText, TextView.BufferType.Normal);

                    mLayout.AddView(title2);
                }
                #endregion

                alert.SetCustomTitle(mLayout);

                alert.SetMessage(MessageText);

                // A handler and an action can both be set for the same button; the builder keeps
                // only the last SetPositiveButton call, so when both are present the action's
                // listener replaces the handler's.
                if (PositiveHandler != null) {
                    alert = alert.SetPositiveButton(MApplication.Translate("OK", "OK"), new DialogClickListener(PositiveHandler, HandlerArgument, MApplication.Translate("OK", "OK")));
                }
                if (PositiveAction != null) {
                    alert = alert.SetPositiveButton(MApplication.Translate("OK", "OK"), new DialogClickListener(PositiveAction, MApplication.Translate("OK", "OK")));
                }
                // Same replacement rule as the positive button: when NegativeAction is set it
                // overrides NegativeHandler.
                if (NegativeHandler != null) {
                    alert = alert.SetNegativeButton(MApplication.Translate("Cancel", "Cancel"), new DialogClickListener(NegativeHandler, HandlerArgument, MApplication.Translate("Cancel", "Cancel")));
                }
                if (NegativeAction != null) {
                    alert = alert.SetNegativeButton(MApplication.Translate("Cancel", "Cancel"), new DialogClickListener(NegativeAction, MApplication.Translate("Cancel", "Cancel")));
                }
                // The fallback neutral "OK" button appears only when all four of the handler and
                // action fields are null, so the dialog always has at least one way out.
                if (PositiveHandler == null && NegativeHandler == null) {
                    if (PositiveAction == null && NegativeAction == null) {
                        var neutral = new MEventHandler(e => {
                            // PopBackStackImmediate throws IllegalStateException when the fragment
                            // manager has already saved its state, for example after the activity
                            // was stopped; the exception is logged and swallowed so the click does
                            // not crash.
                            try {
                                MainActivity.Instance.FragmentManager.PopBackStackImmediate();
                            } catch (IllegalStateException ex) {
                                EvviRel.AppBase.Log.Logger.error("PopBackStackImmediate failed");
                                EvviRel.AppBase.Log.Logger.error(ex);
                            }
                            return null;
                        }, null, null);
                        alert = alert.SetNeutralButton(MApplication.Translate("OK", "OK"), new DialogClickListener(neutral, HandlerArgument, MApplication.Translate("OK", "OK")));
                    }
                }
                // A non-cancelable dialog ignores the back key and outside touches, so one of the
                // buttons above must close it.
                alert.SetCancelable(false);
                AlertDialog dia = alert.Show();

                // Buttons can only be fetched after Show has created the dialog's views; each of
                // the three is tagged even if it was never configured.
                Button positive = dia.GetButton((int)DialogButtonType.Positive);
                Button negative = dia.GetButton((int)DialogButtonType.Negative);
                Button neutral1 = dia.GetButton((int)DialogButtonType.Neutral);

                // The tags are fixed strings, so code that looks for a button by tag does not
                // depend on the translated caption.
                positive.Tag = "OK";
                negative.Tag = "Cancel";
                neutral1.Tag = "Back";

                // The message view is found by the platform id; the null check covers a dialog
                // whose layout has no such view.
                TextView textView = dia.FindViewById(Android.Resource.Id.Message) as TextView;
                if (textView != null) {
                    textView.SetTextIsSelectable(true);
                    // Making the text selectable lets the user copy the message, and Linkify turns
                    // any phone numbers in it into tappable links.
                    Linkify.AddLinks(textView, MatchOptions.PhoneNumbers);
                }
            }
        }

        /// <summary>
        /// Shows a plain-titled dialog with up to three buttons built from the given handlers; all
        /// handlers share one HandlerArgument.
        /// </summary>
        private class TitledAlertDialogRunnable : Java.Lang.Object, IRunnable {
            private string Title;
            private string Message;
            private MEventHandler PositiveHandler;
            private MEventHandler NegativeHandler;
            private MEventHandler NeutralHandler;
            private object HandlerArgument;

            public TitledAlertDialogRunnable(string title, string message, MEventHandler positiveHandler, MEventHandler negativeHandler, MEventHandler neutralHandler, object handlerArgument) {
                this.Title = title;
                this.Message = message;
                this.PositiveHandler = positiveHandler;
                this.NegativeHandler = negativeHandler;
                this.NeutralHandler = neutralHandler;
                this.HandlerArgument = handlerArgument;
            }

            public void Run() {
                EvviRel.AppBase.Log.Logger.info("Alert_ BackScreen:  Message = " + Message);
                AlertDialog.Builder alert1 = new AlertDialog.Builder(MainActivity.Context)
                .SetTitle(Title)
                .SetMessage(Message);
                if (PositiveHandler != null) {
                    alert1 = alert1.SetPositiveButton(MApplication.Translate("OK", "OK"), new DialogClickListener(PositiveHandler, HandlerArgument, MApplication.Translate("OK", "OK")));
                }
                if (NegativeHandler != null) {
                    alert1 = alert1.SetNegativeButton(MApplication.Translate("Cancel", "Cancel"), new DialogClickListener(NegativeHandler, HandlerArgument, MApplication.Translate("Cancel", "Cancel")));
                }
                if (NeutralHandler != null) {
                    // The neutral button gets the fixed caption "Back to Main page"; the handler
                    // decides what a click actually does.
                    alert1 = alert1.SetNeutralButton(MApplication.Translate("Back to Main page", "Back to Main page"), new DialogClickListener(NeutralHandler, HandlerArgument, MApplication.Translate("Back to Main page", "Back to Main page")));
                }
                // When no handler is given, a single "OK" button pops the back stack; unlike
                // AlertDialogRunnable, an IllegalStateException from PopBackStackImmediate is not
                // caught here.
                if (PositiveHandler == null && NegativeHandler == null && NeutralHandler == null) {
                    var neutral = new MEventHandler(e => {
                        MainActivity.Instance.FragmentManager.PopBackStackImmediate();
                        return null;
                    }, null, null);
                    alert1 = alert1.SetNeutralButton(MApplication.Translate("OK", "OK"), new DialogClickListener(neutral, HandlerArgument, MApplication.Translate("OK", "OK")));
                }
                // SetCancelable is not called, so the builder default applies and the dialog can
                // also be dismissed with back or an outside touch, without any handler running.
                alert1.Show();
            }
        }

        /// <summary>
        /// Like TitledAlertDialogRunnable, but every button caption comes from the caller instead
        /// of a fixed translated text.
        /// </summary>
        private class ThreeButtonDialogRunnable : Java.Lang.Object, IRunnable {
            private string Title;
            private string Message;
            private string PositiveText;
            private string NegativeText;
            private string NeutralText;
            private MEventHandler PositiveHandler;
            private MEventHandler NegativeHandler;
            private MEventHandler NeutralHandler;
            private object HandlerArgument;


            public ThreeButtonDialogRunnable(string title, string message, string positiveText, string negativeText, string neutralText, MEventHandler positiveHandler, MEventHandler negativeHandler, MEventHandler neutralHandler, object handlerArgument) {
                this.Title = title;
                this.Message = message;

                this.PositiveText = positiveText;
                this.NegativeText = negativeText;
                this.NeutralText = neutralText;

                this.PositiveHandler = positiveHandler;
                this.NegativeHandler = negativeHandler;
                this.NeutralHandler = neutralHandler;
                this.HandlerArgument = handlerArgument;
            }

            public void Run() {
                EvviRel.AppBase.Log.Logger.info("Alert: " + Message);
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.Context)
                .SetTitle(Title)
                .SetMessage(Message);

                if (PositiveHandler != null) {
                    alert = alert.SetPositiveButton(PositiveText, new DialogClickListener(PositiveHandler, HandlerArgument, PositiveText));
                }
                if (NegativeHandler != null) {
                    alert = alert.SetNegativeButton(NegativeText, new DialogClickListener(NegativeHandler, HandlerArgument, PositiveText));
                }
                if (NeutralHandler != null) {
                    alert = alert.SetNeutralButton(NeutralText, new DialogClickListener(NeutralHandler, HandlerArgument, PositiveText));
                }
                // With no handlers at all, the dialog still gets one translated "Cancel" neutral
                // button that pops the back stack.
                if (PositiveHandler == null && NegativeHandler == null && NeutralHandler == null) {
                    var neutral = new MEventHandler(e => {
                        MainActivity.Instance.FragmentManager.PopBackStackImmediate();
                        return null;
                    }, null, null);
                    alert = alert.SetNeutralButton(MApplication.Translate("Cancel", "Cancel"),
                        new DialogClickListener(neutral, HandlerArgument, MApplication.Translate("Cancel", "Cancel")));
                }
                alert.Show();
            }
        }

        /// <summary>
        /// Every field except Instance5 is static, so the handlers and selectors set here are
        /// shared by the whole process and a later assignment replaces an earlier one.
        /// </summary>
        [Serializable]
        private sealed class BluetoothDeviceHandlers {
            public static MEventHandler.EventDelegatePre PrimaryHandler;
            public static MEventHandler.EventDelegatePre SecondaryHandler;
            public static Action OnReady;
            public static Action OnRetry;
            public static Action OnCancel;
            public static Action OnDone;
            public static Func<BluetoothDevice, int> DeviceRankSelector;
            public static Func<BluetoothDevice, string> DeviceNameSelector;
            /// <summary>
            /// Instance5 is a single shared object, so the instance methods below can be passed as
            /// delegates without creating new objects.
            /// </summary>
            public static readonly BluetoothDeviceHandlers Instance5 = new BluetoothDeviceHandlers();

            /// <summary>
            /// Returns no result, so it can be handed to an MEventHandler when a click should do
            /// nothing.
            /// </summary>
            internal EventResult IgnoreEvent(MEvent e) {
                return null;
            }

            /// <summary>
            /// Does the same back-stack pop as the dialog fallbacks, but with no exception
            /// handling.
            /// </summary>
            internal EventResult PopBackEvent(MEvent e) {
                MainActivity.Instance.FragmentManager.PopBackStackImmediate();
                return null;
            }

            internal void ShowInfoMessage() {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Information", "Information"),
                    MApplication.Translate("Message", "Message"),
                    MessageType.Info);
            }

            internal void ShowErrorMessage() {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("An error occurred.", "An error occurred."),
                    MessageType.Error);
            }

            internal void ShowWarningMessage() {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Warning", "Warning"),
                    MApplication.Translate("Warning message", "Warning message"),
                    MessageType.Error);
            }

            internal void NoOp() {
            }

            /// <summary>
            /// The signature matches DeviceRankSelector; for example, "bm-70" gives 0 because the
            /// upper-cased name starts with "BM", while "Phone" gives 1, and so does a device whose
            /// Name is null.
            /// </summary>
            internal int FilterDeviceByName(BluetoothDevice device) {
                return device.Name == null || !device.Name.ToUpper().StartsWith("BM") ? 1 : 0;
            }

            /// <summary>
            /// Matches the DeviceNameSelector signature, but returns the hardware address rather
            /// than the device name.
            /// </summary>
            internal string GetDeviceAddress(BluetoothDevice device) {
                return device.Address;
            }
        }

        private sealed class CapturePhotoRequest {
            public MEventHandler PhotoResultHandler;
            public int RequestCode;

            /// <summary>
            /// Starts the capture first and then registers the handler with MainActivity so the
            /// activity result reaches it; the handler gets PhotoResultHandler and RequestCode, and
            /// a new handler is created for each call.
            /// </summary>
            internal void StartPhotoCapture() {
                MakePhotoActivityResultHandler resultHandler = new MakePhotoActivityResultHandler(PhotoResultHandler, this.RequestCode);
                resultHandler.StartCapturePhoto();
                MainActivity.Instance.RegisterActivityResultListener(resultHandler);
            }
        }

        private sealed class VideoCaptureController {
            public TaskCompletionSource<VideoReference> VideoTaskSource;
            public int? DefaultCameraMode;

            /// <summary>
            /// Writes a full-screen thumbnail as JPEG at quality 100 into memory, then completes
            /// the task with the opened video file and the thumbnail bytes.
            /// </summary>
            internal void CreateVideoReference(string path) {
                byte[] thumbnail = null;
                using (var stream = new MemoryStream()) {
                    ThumbnailUtils.CreateVideoThumbnail(path, ThumbnailKind.FullScreenKind).Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    thumbnail = stream.GetBuffer();
                }
                // The FileStream opened here is handed to VideoReference and is not disposed in
                // this method, so whoever consumes the reference owns the stream.
                var reference = new VideoReference(File.OpenRead(path), thumbnail);
                // A TaskCompletionSource can be completed once only; calling SetResult after it
                // has been completed or canceled throws InvalidOperationException, so only one of
                // this method and CancelVideoCapture may run per source.
                VideoTaskSource.SetResult(reference);
            }

            internal void OpenCameraScreen() {
                // The camera screen receives CreateVideoReference and CancelVideoCapture as its
                // success and cancel callbacks, so the awaiting task finishes through one of them.
                var screen = new CameraScreen(DefaultCameraMode, CreateVideoReference, CancelVideoCapture);
                XApplication.Instance.NavigateTo(screen, NavigationType.Sub);
            }

            internal void CancelVideoCapture() {
                VideoTaskSource.SetCanceled();
            }

            internal void RequestCameraPermissions() {
                // Both the camera and storage permissions are needed; if either is missing, both
                // are requested together.
                if (!MainActivity.Instance.PermissionGranted(Android.Manifest.Permission.Camera) || !MainActivity.Instance.PermissionGranted(Android.Manifest.Permission.ReadExternalStorage)) {
                    MainActivity.Instance.RequestPermissions(
                        new string[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage },
                        new string[] { MApplication.Translate("", "") },
                        OpenCameraScreen,
                        APlatform.OnVideoPermissionDenied,
                        null);
                    // Returning here keeps the camera screen closed until the permission callback
                    // opens it on grant, or calls OnVideoPermissionDenied on refusal.
                    return;
                }
                OpenCameraScreen();
            }
        }

        /// <summary>
        /// Turns two parameterless callbacks into a bool result for an awaiting task; this class
        /// never cancels the task, and a second call throws because the source is already
        /// completed.
        /// </summary>
        private sealed class BoolTaskSource {
            public TaskCompletionSource<bool> ResultSource;

            internal void SetSuccess() {
                ResultSource.SetResult(true);
            }

            internal void SetFailure() {
                ResultSource.SetResult(false);
            }
        }

        /// <summary>
        /// Completes a dictionary-valued task either with a result or as canceled; only the first
        /// call can succeed.
        /// </summary>
        private sealed class DictionaryTaskSource {
            public TaskCompletionSource<Dictionary<string, object>> ResultSource;

            internal void SetResult(Dictionary<string, object> result) {
                ResultSource.SetResult(result);
            }

            internal void Cancel() {
                ResultSource.SetCanceled();
            }
        }

        /// <summary>
        /// Same behaviour as DictionaryTaskSource, kept as a separate class with its own
        /// ResultSource.
        /// </summary>
        private sealed class AltDictionaryTaskSource {
            public TaskCompletionSource<Dictionary<string, object>> ResultSource;

            internal void SetResult(Dictionary<string, object> result) {
                ResultSource.SetResult(result);
            }

            internal void Cancel() {
                ResultSource.SetCanceled();
            }
        }

        private sealed class HideScreenHandler {
            public Action<bool> OnHide;
            public APlatform Platform;

            /// <summary>
            /// Its signature fits a standard EventHandler, so it can be subscribed to an event
            /// directly; OnHide must be set, and it is told false before the platform hides the
            /// activity screen.
            /// </summary>
            internal void OnHideRequested(object sender, EventArgs e) {
                OnHide(false);
                this.Platform.HideActivityScreen();
            }
        }

        private sealed partial class ScanContextState {
            /// <summary>
            /// The web view stored here is shared by everything that holds the same
            /// ScanContextState instance.
            /// </summary>
            public DroidWebView WebView;
        }
    }
}
