/*
 * Android platform code for camera capture, image compression, alert dialogs, connection builders,
 * SQLite database files, screen size, opening URLs and barcode scanning from a web view. Photo and
 * video capture check the camera permission before starting, and video results come back through a
 * task the caller awaits. CompressImage lowers JPEG quality by binary search until the output fits
 * a byte limit. Dialogs are posted to the UI thread, so callers may be on any thread. Database
 * files live in the personal folder, and the copy-based CreateDatabase overloads delete the old
 * file and its ".mirror" companion first.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Graphics;
using Android.Views;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.IO;
using EvviRel.PlatformAndroid.Barcode;
using EvviRel.PlatformAndroid.Controls;
using EvviRel.PlatformAndroid.Utilities;
using EvviRel.PlatformAndroid.Connection;
using job = EvviRel.AppBase.MApplication;
using s = System;

namespace EvviRel.PlatformAndroid
{
    public partial class APlatform : IPlatform
    {
        /// <summary>
        /// Starts the capture at once if the camera permission is held; otherwise it asks for it
        /// with an explanation and shows an info message if the user refuses.
        /// </summary>
        public virtual void CapturePhoto(MEventHandler hnd, int maxSize)
        {
            CapturePhotoRequest request = new CapturePhotoRequest();
            request.PhotoResultHandler = hnd;
            // maxSize travels in RequestCode, and zero or negative values fall back to 800.
            request.RequestCode = maxSize;
            if (request.RequestCode <= 0)
            {
                request.RequestCode = 800;
            }
            System.Action startCapture = request.StartPhotoCapture;
            if (MainActivity.Instance.PermissionGranted(Manifest.Permission.Camera))
            {
                startCapture();
            }
            else
            {
                MainActivity.Instance.RequestPermission(
                    Manifest.Permission.Camera,
                    job.Translate("$Core.App.Camera.Request.Permission",
                        "Please grant the permission to use the camera to take a photo."),
                    startCapture,
                    () => { job.Instance.ShowMessage("$Core.App.Camera.Denied.Title", "$Core.App.Camera.Denied.Photo", MessageType.Info);
                    },
                    null);
            }
        }

        /// <summary>
        /// Returns the task of a new TaskCompletionSource held by the controller, so the caller's
        /// await ends when the controller completes it after the permission request queued to the
        /// UI.
        /// </summary>
        public System.Threading.Tasks.Task<VideoReference> CaptureVideo(int? maxSizeMb)
        {
            VideoCaptureController controller = new VideoCaptureController();
            job.Instance.PostponeExecuteInUI(controller.RequestCameraPermissions);
            controller.DefaultCameraMode = maxSizeMb;
            controller.VideoTaskSource = new TaskCompletionSource<VideoReference>();
            return controller.VideoTaskSource.Task;
        }

        /// <summary>
        /// Binary search on JPEG quality: lowGood is the highest quality known to fit and highCheck
        /// the lowest known to be too large. Example with a 300 KB source and a 100 KB limit:
        /// quality 50 gives 80 KB (fits, lowGood=50), quality 75 gives 120 KB (highCheck=75), then
        /// 62 is tried, and so on until the gap is at most 1. A maxTryies of -1 means no limit.
        /// </summary>
        public void CompressImage(s.IO.Stream source, s.IO.Stream destination, long maxSizeInBytes, int maxTryies)
        {
            // Despite its name this holds the best fitting quality, not a byte count; if no
            // quality fits it stays 0 and the final pass uses the lowest quality.
            var minSizeInBytes = 0;
            var lowGood = 0;
            var highCheck = 100;
            long bestRest = source.Length;
            // A limit larger than the source is clamped to the source length, so a source that
            // already fits is detected by equality below.
            maxSizeInBytes = System.Math.Min(bestRest, maxSizeInBytes);
            if (maxTryies == -1) maxTryies = int.MaxValue;
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            var rect = new Rect();
            // With InJustDecodeBounds set, this pass reads only the bounds; the stream is then
            // rewound, so the source must be seekable.
            var bmp = BitmapFactory.DecodeStream(source, rect, options);
            options.InJustDecodeBounds = false;
            // A source that already fits is decoded at full resolution; otherwise it is decoded at
            // a quarter of its width and height.
            options.InSampleSize = bestRest == maxSizeInBytes ? 1 : 4;
            source.Seek(0, System.IO.SeekOrigin.Begin);
            bmp = BitmapFactory.DecodeStream(source, rect, options);
            System.IO.MemoryStream stream;
            const int margin =
                1; //sometimes jPEG quality leading to a file that's BIGGER at higher color quality, still a small probability, but lets ensure we choose the smaller one.

            for (int i = 0; highCheck - lowGood > margin && i < maxTryies; i++)
            {
                var middle = (lowGood + highCheck) / 2;
                stream = new System.IO.MemoryStream();
                bmp.Compress(Bitmap.CompressFormat.Jpeg, middle, stream);
                // A result at or under the limit raises the lower bound; a larger one lowers the
                // upper bound.
                if (stream.Length <= maxSizeInBytes)
                {
                    lowGood = middle;
                    if (lowGood > minSizeInBytes)
                    {
                        minSizeInBytes = middle;
                        bestRest = stream.Length;
                    }
                }
                else
                {
                    highCheck = middle;
                }

                stream.Close();
            }

            stream = new System.IO.MemoryStream();
            // Re-encodes at the chosen quality and copies the result from the start into
            // destination.
            bmp.Compress(Bitmap.CompressFormat.Jpeg, minSizeInBytes, stream);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            stream.CopyTo(destination);
            stream.Close();
        }

        public void ShowMessageDialog(MessageDialogInfos infos)
        {
            // The null argument leaves the dialog's third handler unset; RunOnUiThread lets
            // callers on worker threads show the dialog.
            MainActivity.Instance.RunOnUiThread(new AlertDialogRunnable(
                infos.Title,
                infos.Message,
                infos.PositiveHnd,
                infos.CancelHnd,
                null,
                infos.Type));
        }

        public void ShowMessage(string title, string message, MessageType msgType = MessageType.Info)
        {
            MainActivity.Instance.RunOnUiThread(new AlertDialogRunnable(
                title,
                message,
                null,
                null,
                null,
                msgType));
        }

        public void ShowMessage(string title, string message, MEventHandler okHnd, MessageType msgType = MessageType.Info)
        {
            MainActivity.Instance.RunOnUiThread(new AlertDialogRunnable(
                title,
                message,
                okHnd,
                null,
                null,
                msgType));
        }

        /// <summary>
        /// Every read builds a new builder with the callback from GetConnectionCertificate, and
        /// assignments are ignored.
        /// </summary>
        public IConnectionBuilder ConnectionBuilder
        {
            get
            {
                var callback = this.GetConnectionCertificate();
                return GetConnectionBuilder(callback);
            }
            set { }
        }

        public virtual IConnectionBuilder GetConnectionBuilder(RemoteCertificateValidationCallback connCertificate)
        {
            return new AndroidConnectionBuilder(connCertificate);
        }

        /// <summary>
        /// Returns null here; subclasses override it to supply their own certificate validation
        /// callback.
        /// </summary>
        public virtual RemoteCertificateValidationCallback GetConnectionCertificate()
        {
            return null;
        }

        public int NumScreens()
        {
            return NavigationHandler.ScreenStack.Count;
        }

        public IDatabase CreateDatabase(string identifier)
        {
            return new EvviRel.IOS.Database.LOSqliteDB(GetDatabasePath(identifier));
        }

        /// <summary>
        /// The content is rewound before copying, so it must be seekable; the returned path is
        /// where the database was written.
        /// </summary>
        public string CreateDatabase(string identifier, s.IO.Stream content)
        {
            var databasePath = this.GetDatabasePath(identifier);
            this.DeleteDatabaseFiles(databasePath);
            using (var file = System.IO.File.Create(databasePath))
            {
                content.Seek(0, System.IO.SeekOrigin.Begin);
                content.CopyTo(file);
            }

            return databasePath;
        }

        public string CreateDatabase(string identifier, string sourceFilePath)
        {
            var databasePath = this.GetDatabasePath(identifier);
            // Deleting first matters because File.Copy without overwrite throws when the
            // destination already exists.
            this.DeleteDatabaseFiles(databasePath);
            System.IO.File.Copy(sourceFilePath, databasePath);
            return databasePath;
        }

        private void DeleteDatabaseFiles(string path)
        {
            // File.Delete does not throw for a missing file, so this works before the first
            // creation too.
            System.IO.File.Delete(path);
            System.IO.File.Delete(path + ".mirror");
        }

        public string GetDatabasePath(string identifier)
        {
            var streamDataDir =
                s.Environment.GetFolderPath(s.Environment.SpecialFolder.Personal);
            // If identifier is an absolute path, Path.Combine returns it unchanged instead of a
            // path inside the personal folder.
            return System.IO.Path.Combine(streamDataDir, identifier);
        }

        public void CleanupAfterAppUpdate()
        {
            job.Instance.Platform.FileSystemService.RemoveFile("appupdate.apk");
        }

        private void OnDownloadProgress(object sender, AndroidUpdateDownloader.ProgressEventArgs args)
        {
            // The true argument is passed with each progress text, which includes the translated
            // "{0}" progress value.
            job.Instance.SetProgressMessage(job.Translate("$Core.App.Update.Progress",
                "Update Downloaded: {0}", args.Progress), true);
        }

        public virtual bool IsPhone()
        {
            Context e = MainActivity.Instance;
            // Only the size bits of ScreenLayout are compared, so small, normal or undefined sizes
            // all count as a phone and only large or xlarge count as a tablet.
            bool large = (e.Resources.Configuration.ScreenLayout &
                          Android.Content.Res.ScreenLayout.SizeMask) ==
                         Android.Content.Res.ScreenLayout.SizeLarge;
            bool xl = (e.Resources.Configuration.ScreenLayout &
                       Android.Content.Res.ScreenLayout.SizeMask) ==
                      Android.Content.Res.ScreenLayout.SizeXlarge;
            return !large & !xl;
        }

        public virtual void OpenUrlInBrowser(string url)
        {
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            try
            {
                // Throws ActivityNotFoundException when no installed app handles ACTION_VIEW for
                // this URI, which is caught below.
                MainActivity.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                job.Instance.ShowMessage(
                    job.Translate("$Core.App.OpenUrlInBrowser.Android.ActivityNotFoundException.Title",
                        "$Core.App.OpenUrlInBrowser.Android.ActivityNotFoundException.Title"),
                    job.Translate("$Core.App.OpenUrlInBrowser.Android.ActivityNotFoundException.Message",
                        "There is no app available to open the URL '{0}'. Please install a browser and try again.",
                        url));
            }
        }

        public s.Action OpenOidcUrlInBrowser(string url)
        {
            this.OpenUrlInBrowser(url);
            // Returns a no-op action after opening the URL, so invoking it does nothing.
            return () => { };
        }

        protected virtual IBarcodeScanner CreateBarcodeScanner()
        {
            return new ZXingScanner();
        }

        public void ScanBarcodeFromContextualMenu(DroidWebView webView, ActionMode mode = null)
        {
            // The scanned text is not used; the callback only clears the marked input fields of
            // the web view.
            s.Action<string> action = (text =>
            {
                CleanupMarkedInputFields(webView, false);
            });
            // Without the multi-select intent the scanner from CreateBarcodeScanner is used
            // directly; with it, a scanner activity is launched whose listener also holds the web
            // view and action mode.
            if (!this.DoMultiSelectIntent())
            {
                ScannerResultHandler hnd = new ScannerResultHandler(action, null, null);
                this.CreateBarcodeScanner().ScanBarcode(hnd, false);
            }
            else
            {
                ScannerActivityResultListener listener = new ScannerActivityResultListener(action, null, null, webView, mode);
                this.LaunchScannerActivity(listener);
            }
        }
    }
}
