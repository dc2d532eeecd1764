/*
 * Downloads an update package on a background task and hands it to the Android package installer.
 * RunInBackground writes the URL's content to a temp file and records its path in OutPath.
 * OnPostExecute then checks that file and either reports failure through the callbacks or calls
 * InstallFile, which commits an installer session whose outcome arrives at InstallStatusReceiver.
 * OnCompleted fires after OnPostExecute in every case.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Java.IO;
using Java.Nio.Channels;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;

namespace EvviRel.PlatformAndroid.Utilities
{
	public class AndroidUpdateDownloader : AsyncTask<string, int, string>
	{
		public const string UpdateFolder = "updates/";

		private Action<bool> OnActionDownloadStateNotification;

		private Action OnFails;

		private string OutPath;


		public AndroidUpdateDownloader(Action<bool> onActionDownloadStateNotification = null,
			Action onFails = null)
		{
			OnActionDownloadStateNotification = onActionDownloadStateNotification;
			OnFails = onFails;
		}


		/// <summary>
		/// Returns null on success or the exception message on failure; OnPostExecute treats any
		/// non-null result as a failed download.
		/// </summary>
		protected override string RunInBackground(params string[] @params)
		{
			MOTFileInfo tmpFile = null;

			try {
				var url = @params[0];
				if (!string.IsNullOrEmpty(MainActivity.Instance.ranorexTestUpdateURL)) {
					url = MainActivity.Instance.ranorexTestUpdateURL;
				}

				// Keeps the text after the last slash as the file name, so a URL ending in
				// a/b/app.apk gives app.apk in the documents folder.
				OutPath = $"{Tools.DocumentsPath}/{url.Substring(url.LastIndexOf("/") + 1)}";

				tmpFile = MApplication.Instance.Platform.FileSystemService.CreateTmpFile(OutPath);
				// The temp file's actual path replaces the requested one, since later steps must
				// read the file that was written.
				OutPath = tmpFile.Path;

				new HttpFileDownloader(tmpFile.Stream).Download(url, progress: OnProgressUpdate);

				return null;
			}
			catch (Exception e) {
				return e.Message;
			}
			finally {
				// Disposing here releases the file stream on every path, before InstallFile
				// reopens the file for reading.
				if (tmpFile != null) {
					tmpFile.Dispose();
					tmpFile = null;
				}
			}
		}


		public event EventHandler<ProgressEventArgs> OnProgress;

		public event EventHandler OnCompleted;


		protected void OnProgressUpdate(long progress, long total)
		{
			if (OnProgress != null) {
				// Multiplying before dividing keeps integer precision: 512 of 2048 bytes gives 100
				// * 512 / 2048 = 25.
				var percent = (int) (100 * progress / total);
				OnProgress(this, new ProgressEventArgs {Progress = percent});
			}
		}


		private void InstallFile()
		{
			AppBase.Log.Logger.info($"Try to Install new version Silent");
			try {
				var packageInstaller = MainActivity.Instance.PackageManager.PackageInstaller;
				var sessionParams = new PackageInstaller.SessionParams(PackageInstallMode.FullInstall);
				sessionParams.SetAppPackageName(MainActivity.Instance.ApplicationContext.PackageName);

				var sessionId = packageInstaller.CreateSession(sessionParams);

				var session = packageInstaller.OpenSession(sessionId);
				using (var downloadStream = System.IO.File.OpenRead(OutPath)) {
					// The session entry is named package, starting at offset 0 with length -1 for
					// unknown size; Fsync flushes it before the stream closes.
					var sessionStream = session.OpenWrite("package", 0, -1);
					try {
						downloadStream.CopyTo(sessionStream);
						session.Fsync(sessionStream);
					}
					finally {
						sessionStream.Close();
					}
				}

				GC.Collect();

				var intent = new Intent(MainActivity.Instance, typeof(InstallStatusReceiver))
					.SetAction(ServicesConstants.InstallAction)
					.AddFlags(ActivityFlags.ReceiverForeground | ActivityFlags.ReceiverReplacePending);

				// The session id as request code gives each session its own pending intent, and
				// Mutable lets the installer add its status extras to the broadcast.
				var statusReceiver = PendingIntent.GetBroadcast(MainActivity.Instance, sessionId, intent,
					PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable);
				session.Commit(statusReceiver.IntentSender);
			}
			catch (Exception e) {
				AppBase.Log.Logger.error(e);
			}
		}


		protected override void OnPostExecute(string result)
		{
			try {
				var outputFile = new Java.IO.File(OutPath);
				// A missing or empty file counts as a failed download even when no error message
				// was returned.
				if (!outputFile.Exists() || outputFile.Length() == 0 || result != null) {
					MApplication.Instance.Platform.HideActivityScreen();
					OnActionDownloadStateNotification?.Invoke(false);
					OnFails?.Invoke();
				}
				else
					InstallFile();
			}
			catch (Exception e) {
				AppBase.Log.Logger.error(e);
				throw;
			}
			finally {
				// Runs even when the exception above is rethrown.
				OnCompleted?.Invoke(this, null);
			}
		}

		
		protected Java.IO.File CopyToExternalStorage(Java.IO.File file)
		{
			var dir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
			// Splits the name at the last dot, so app.apk gives prefix app and suffix .apk; a name
			// without a dot after its first character keeps the whole name as prefix.
			var pos = file.Name.LastIndexOf(".");
			var pref = pos > 0 ? file.Name.Substring(0, pos) : file.Name;
			var suff = pos > 0 ? file.Name.Substring(pos) : "";
			var outFile = Java.IO.File.CreateTempFile($"{pref}", $"{suff}", dir);

			FileChannel input = null;
			FileChannel output = null;
			try {
				input = new FileInputStream(file).Channel;

				output = new FileOutputStream(outFile).Channel;
				input.TransferTo(0, input.Size(), output);
			}
			finally {
				input?.Close();
				output?.Close();
			}
			return outFile;
		}


		#region Nested

		public class ProgressEventArgs : EventArgs
		{
			public int Progress { get; set; }
		}

		[BroadcastReceiver(Exported = false)]
		internal class InstallStatusReceiver : BroadcastReceiver
		{
			public override void OnReceive(Context context, Intent intent)
			{
				var status = (PackageInstallStatus) intent.GetIntExtra(PackageInstaller.ExtraStatus, -1);
				var message = intent.GetStringExtra(PackageInstaller.ExtraStatusMessage);
				var extras = intent.Extras.ToDictionary();

				switch (status) {
					case PackageInstallStatus.PendingUserAction:
						// NewTask is needed because a receiver context has no activity task to
						// start the confirmation screen in.
						if (intent.GetParcelableExtra(Intent.ExtraIntent) is Intent confirmIntent)
							context.StartActivity(confirmIntent.AddFlags(ActivityFlags.NewTask));
						break;

					case PackageInstallStatus.Success:
						break;

					case PackageInstallStatus.Failure:
					case PackageInstallStatus.FailureBlocked:
					case PackageInstallStatus.FailureAborted:
					case PackageInstallStatus.FailureInvalid:
					case PackageInstallStatus.FailureConflict:
					case PackageInstallStatus.FailureStorage:
					case PackageInstallStatus.FailureIncompatible:
					case PackageInstallStatus.FailureTimeout:
						// Every failure status shows one informational message, with the
						// installer's status text passed into it.
						var application = MApplication.Instance;
						application.ShowMessage(MApplication.Translate("InstallMessageTitle", "InstallMessageTitle"),
							MApplication.Translate("InstallMessageText", "InstallMessageText", message), MessageType.Info);
						break;
				}
			}
		}

		#endregion
	}
}
