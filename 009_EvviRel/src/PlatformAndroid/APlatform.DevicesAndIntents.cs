/*
 * Implements the Android side of the platform interface for device features and outgoing intents:
 * barcode scanning, SMS, e-mail, navigation, web view screens and dialogs, the wait overlay,
 * notification sounds, printing, Bluetooth permission and serial ports. Most methods build an
 * Intent and hand it to MainActivity's context or instance, so they need that activity to exist.
 * Barcode scanning picks between an external multi-scanner activity, whose result comes back
 * through a listener registered with AApplication, and the in-app scanner. The web view factories
 * choose between a page-based proxy and a native DroidWebView, depending on MApplication's UIX
 * style flag.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Media;
using Android.OS;
using AndroidX.Core.Content;
using Java.Net;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Barcode;
using EvviRel.PlatformAndroid.Connection;
using EvviRel.PlatformAndroid.Communication;
using EvviRel.PlatformAndroid.Controls;
using EvviRel.PlatformAndroid.Gui.Proxy;
using EvviRel.PlatformAndroid.Gui.X;
using EvviRel.PlatformAndroid.Media.Camera;

namespace EvviRel.PlatformAndroid {
  public partial class APlatform: IPlatform {
    /// <summary>
    /// The external scanner is used only when DoMultiSelectIntent finds the feature enabled and an
    /// app that handles the action. Otherwise the built-in scanner from CreateBarcodeScanner runs
    /// with the same callback, prefix and suffix.
    /// </summary>
    public void ScanBarcode(Action<string> callback, string prefix, string suffix) {
      if (DoMultiSelectIntent()) {
        ScannerActivityResultListener intentResultListener = new ScannerActivityResultListener(callback, prefix, suffix);
        LaunchScannerActivity(intentResultListener);
      } else {
        ScannerResultHandler barCodeResultHandler = new ScannerResultHandler(
            callback, prefix, suffix);
        CreateBarcodeScanner().ScanBarcode(barCodeResultHandler);
      }
    }

    /// <summary>
    /// Always uses the built-in scanner, whatever EnableMultiChooiseBarcode says, and passes true
    /// as the second argument to ScanBarcode, unlike the single scan. The callback also receives an
    /// IBarCodeFeedback.
    /// </summary>
    public void ContinuousBarcodeScan(Action<string, IBarCodeFeedback> callback, int delayScanToScanInMillis,
        string prefix, string suffix) {
      // A null prefix or suffix is written as the word null, so it can be told apart from an empty
      // string in the log.
      AppBase.Log.Logger.info("Barcode Instances:" + (prefix == null ? "null" : prefix)
          + "," + (suffix == null ? "null" : suffix)
          + ", delay:" + delayScanToScanInMillis);

        ScannerResultHandler barCodeResultHandler = new ScannerResultHandler(
              callback, prefix, suffix);
        CreateBarcodeScanner().ScanBarcode(barCodeResultHandler, true);
    }
    /// <summary>
    /// When the flag is off, this returns false without querying the package manager. Otherwise it
    /// returns true only if at least one activity resolves the multi-scanner action.
    /// </summary>
    public bool DoMultiSelectIntent() {
      if (!EnableMultiChooiseBarcode) return false;
      return AvaiableAppOnDeviceForThePassedIntent(
        "de.evvirel.mia.MULTISCANNER");
    }

    private void LaunchScannerActivity(ScannerActivityResultListener intentResultListener) {
      // A null listener makes the call a no-op.
      if (intentResultListener == null) return;
      Intent barCodeScanerIntent = new Intent ("de.evvirel.mia.MULTISCANNER");
      // The listener is registered before the activity starts, so the result delivered for its
      // RequestCode can be routed back to it.
      AApplication.Instance.RegisterActivityResultListener(intentResultListener);
      MainActivity.Instance.StartActivityForResult(barCodeScanerIntent, intentResultListener.RequestCode);
    }

    /// <summary>
    /// Passing 0 as flags asks for no extra filtering, so any resolving activity counts as
    /// available.
    /// </summary>
    public bool AvaiableAppOnDeviceForThePassedIntent(string intentString) {
      Intent intent = new Intent(intentString);
      var list = MainActivity.Instance.PackageManager.QueryIntentActivities(
          intent, 0).ToList();
      return list.Count > 0;
    }
    /// <summary>
    /// Subscriptions go straight to MainActivity.Instance, so each handler attaches to whichever
    /// activity instance is current when add or remove runs.
    /// </summary>
    public event EventHandler OnSuspendAppEvents {
      add {
        MainActivity.Instance.OnSuspendAppEvents += value;
      }
      remove {
        MainActivity.Instance.OnSuspendAppEvents -= value;
      }
    }

    public void SetupClientCertificateFor(Uri address) {
      // The whole address is passed on, so scheme and host are part of the URL built here.
      ClientCertificateHandler.Instance.Setup(new URL(address.AbsoluteUri));

    }
    /// <summary>
    /// Reports true unconditionally, without consulting ClientCertificateHandler.
    /// </summary>
    public bool IsClientCertificateInitialized() {
      return true;
    }

    public void ClearClientCertificate() {
      ClientCertificateHandler.Instance.Reset();
    }

    public void SendSMS(string number, string text) {
      Intent intent;
      // The smsto: URI carries the number and the sms_body extra carries the text, so a messaging
      // app opens with both prefilled for the user.
      var uri = Android.Net.Uri.Parse("smsto:" + number);
      intent = new Intent(Intent.ActionView, uri);
      intent.PutExtra("sms_body", text);
      MainActivity.Context.StartActivity(intent);
    }

    public void SendEmail(string mailto, string subject, string text) {
      // ExtraEmail expects a string array, so the single recipient is wrapped in a one-element
      // array.
      Intent emailIntent = new Intent(Intent.ActionSend);
      emailIntent.SetType("plain/text");
      emailIntent.PutExtra(Intent.ExtraText, text);
      emailIntent.PutExtra(Intent.ExtraSubject, subject);
      emailIntent.PutExtra(Intent.ExtraEmail, new[] { mailto });
      MainActivity.Context.StartActivity(emailIntent);
    }

    public void SendEmail(string mailto, string[] mailcc, string subject,
                          string text, byte[] attachment) {
      Intent i = new Intent(Android.Content.Intent.ActionSend);
      i.SetType("message/rfc822");
      // The attachment always goes to the same temp file name, so each call overwrites the
      // previous file. The content URI from the package's fileprovider authority is what lets the
      // receiving mail app read it.
      Java.IO.File myFile = new Java.IO.File(
          FileSystemService.GetFullTempPath("E-Mail_Temp.hab"));
      Android.Net.Uri data = AndroidX.Core.Content.FileProvider.GetUriForFile(MainActivity.Instance,
            MainActivity.Context.PackageName + ".fileprovider",
            myFile);
      // The file is written before StartActivity, so its content is in place by the time the
      // receiving app opens the URI.
      FileSystemService.WriteTpmFile("E-Mail_Temp.hab", attachment);
      i.PutExtra(Android.Content.Intent.ExtraStream, data);
      i.PutExtra(Android.Content.Intent.ExtraSubject, subject);
      i.PutExtra(Android.Content.Intent.ExtraCc, mailcc);
      i.PutExtra(Android.Content.Intent.ExtraText, text);
      i.PutExtra(Android.Content.Intent.ExtraEmail, new[] { mailto });
      MainActivity.Context.StartActivity(i);
    }

    public void OpenNavigatorToDestination(double latitude, double longitude) {
      Intent navigator;
      // Forcing "." as the decimal separator keeps comma locales from writing 52.52 as 52,52,
      // which would clash with the comma between the two values. For example, 52.52 and 13.40 give
      // q=52.52,13.4.
      var nfi = new NumberFormatInfo();
      nfi.NumberDecimalSeparator = ".";
      navigator = new Intent(Intent.ActionView, Android.Net.Uri
                             .Parse("google.navigation:q=" + latitude
                                 .ToString(nfi) + "," +
                                 longitude.ToString(nfi)));

      MainActivity.Context.StartActivity(navigator);
    }
    /// <summary>
    /// If no handler is passed in, one is created from the view model. With UIX style on, the proxy
    /// gets no native view, only the page name and handler, and the screen stretches horizontally.
    /// Otherwise a DroidWebView is built for the page. StackMarker is set to the name in both
    /// cases.
    /// </summary>
    public AppBase.X.XScreen CreateWebViewScreen(string name, XViewModel vm, WebViewHandler handler = null) {
      if (handler == null) {
        handler = new WebViewHandler(vm);
      }
      if (MApplication.Instance.UIXStyleEnabled) {
        return new XScreen(
           new AndroidXScreen(null) {
             WebViewHandler = handler,
             Page = name
           }, vm) {
             HorizontalAlign = HorizontalAlignMode.Stretched,
             StackMarker = name
           };
      } else {
        return new XScreen(
            new AndroidXScreen(new DroidWebView(MainActivity.Context, name, vm, handler)) {
              WebViewHandler = handler
            }, vm) {
              StackMarker = name
            };
      }
    }
    /// <summary>
    /// Makes the same UIX style choice as CreateWebViewScreen, but returns the bare proxy with no
    /// XScreen wrapper or stack marker.
    /// </summary>
    public IBaseScreenProxy CreateWebViewScreenProxy(string name, XViewModel vm, WebViewHandler handler = null) {
      if (handler == null) {
        handler = new WebViewHandler(vm);
      }
      if (MApplication.Instance.UIXStyleEnabled) {
        return new AndroidXScreen(null) {
          WebViewHandler = handler,
          Page = name
        };
      } else {
        return new AndroidXScreen(new DroidWebView(
            MainActivity.Context, name, vm, handler)) {
          WebViewHandler = handler
        };
      }
    }
    /// <summary>
    /// Unlike the screen factories, a handler created here gets StackMark set to the name, while a
    /// passed-in handler is used unchanged. UIX style yields an ADesktopDialogProxy; otherwise the
    /// result is an AndroidXDialog around a DroidWebView.
    /// </summary>
    public IXDialogProxy CreateWebViewDialogProxy(string name, XViewModel vm, WebViewHandler handler = null) {
      if (handler == null) {
        handler = new WebViewHandler(vm) {
          StackMark = name
        };
      }
      if (MApplication.Instance.UIXStyleEnabled) {
        return new ADesktopDialogProxy() {
          WebViewHandler = handler,
          Page = name
        };
      } else {
        return new AndroidXDialog(new DroidWebView(MainActivity.Context, name, vm, handler)) {
          WebViewHandler = handler
        };

      }
    }

    /// <summary>
    /// The nullable token comes straight from the skin's wait overlay, so callers can watch it for
    /// cancellation when cancellable is true.
    /// </summary>
    public CancellationToken? ShowActivityScreen(bool cancellable) {
      return AApplication.Instance.Skin.SetWaitVisible(true, cancellable);
    }

    public void HideActivityScreen() {
      AApplication.Instance.Skin.SetWaitVisible(false, false);
    }

    public void PlayNotificationSound() {
      // Plays the device's default notification ringtone.
      var notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
      var r = RingtoneManager.GetRingtone(MainActivity.Context, notification);
      r.Play();
    }

    public void PrintDocument(byte[] body, string fileExtension) {
      string fileName;
      var now = DateTime.Now;
      // The timestamp uses dashes instead of colons so it stays valid in a file name. Two prints
      // within the same second get the same name.
      fileName = now.ToString("yyyy-MM-dd---HH-mm-ss");
      // Printing is handed to the file system service, which opens the saved document.
      MApplication.Instance.Platform.FileSystemService.OpenFile("PrintDoc_" +
            fileName + "." + fileExtension, body);
    }

    /// <summary>
    /// Resolves to true at once, without checking any permission.
    /// </summary>
    public Task<bool> EnsureSerialPortPermission(string port) {
      return Task.FromResult(true);
    }

    public Task<bool> EnsureBluetoothPermission() {
      TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
      // From API level S onward, Bluetooth connections need the runtime BluetoothConnect
      // permission; older versions check the legacy Bluetooth permission.
      string permission = Build.VERSION.SdkInt >= BuildVersionCodes.S
          ? Android.Manifest.Permission.BluetoothConnect
          : Android.Manifest.Permission.Bluetooth;
      // If the permission is already granted, this returns a completed task and no request is
      // shown.
      if (MainActivity.Instance.PermissionGranted(permission)) {
        return Task.FromResult(true);
      }
      // The German text is the rationale shown to the user. The returned task completes when
      // either callback sets true or false.
      MainActivity.Instance.RequestPermission(
          permission,
          "Die Anwendung möchte auf Ihr Bluetooth zugreifen. Dies " +
          "ist als Trennen dieses Berecht.",
          () => { taskCompletionSource.SetResult(true); },
          () => { taskCompletionSource.SetResult(false); });
      return taskCompletionSource.Task;

    }

    public ISerialPort CreateSerialPort(string port, int baudRate,
        SerialPortParity parity, int dataBits, SerialPortStop stopBits) {
      AndroidSerialPort newAndroidSerialPort = new AndroidSerialPort();
      // Returns null rather than throwing when Open fails, so callers must check the result.
      if (newAndroidSerialPort.Open(port, baudRate, parity, dataBits, stopBits)) {
        return newAndroidSerialPort;
      }
      return null;
    }

    public ISerialPort CreateBluetoothSerialPort(string address, int baudRate = -1, SerialPortParity parity = SerialPortParity.None,
        int dataBits = -1, SerialPortStop stopBits = SerialPortStop.None) {
      // The port is built from the address alone.
      return new BluetoothSerialPort(address);
    }
  }
}
