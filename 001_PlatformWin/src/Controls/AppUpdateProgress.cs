/*
 * Downloads an application update package and hands it to a generated batch script that replaces
 * the installed files and restarts the program. Construction wires the FileDownloader events and
 * immediately starts StartUpdate on a background task, which blocks on a monitor until the
 * Completed or Canceled handler pulses it. After a good download the user is asked to confirm; the
 * confirm handler shuts the application down and launches the batch, which waits, unzips over the
 * executable's folder and relaunches it. Progress events drive the bar on the UI thread, and the
 * done callback is always invoked with false.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using Platform_Win.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Platform_Win.Controls
{
    public partial class AppUpdateProgress : UserControl
    {
        /// <summary>
        /// Source address of the package; read once by StartUpdate.
        /// </summary>
        private string DownloadURL;

        /// <summary>
        /// Called with false once the download path ends, whether it failed or the confirmation was
        /// shown.
        /// </summary>
        private Action<bool> _onDoneAction;
        /// <summary>
        /// Run only from the Canceled handler.
        /// </summary>
        private Action _onFailAction;

        /// <summary>
        /// Folder under the application data path that holds the package, unzip.vbs, unzip.bat and
        /// unzip_out.txt until the batch deletes them.
        /// </summary>
        public static string DownloadDirectory
        {
            get
            {
                return Path.Combine(WinPlatform.ApplicationDataPath, "download\\update");
            }
        }

        public FileDownloader Downloader { get; set; }

        /// <summary>
        /// Handlers are attached before the task starts, so the downloader never raises an event
        /// with no listener. The download begins as soon as the control is constructed, not when it
        /// is shown.
        /// </summary>
        public AppUpdateProgress(string motDownloadUrl, Action<bool> onDoneAction = null, Action onFailsAction = null)
        {
            DownloadURL = motDownloadUrl;
            _onDoneAction = onDoneAction;
            _onFailAction = onFailsAction;

            InitializeComponent();
            Downloader = new FileDownloader();
            Downloader.ProgressChanged += new EventHandler(downloader_ProgressChanged);
            Downloader.Completed += new EventHandler(downloader_Completed);
            Downloader.Canceled += new EventHandler(downloader_Canceled);

            var t = new Task(StartUpdate);
            t.Start();
        }

        /// <summary>
        /// Wraps this control in a horizontally centered XScreen.
        /// </summary>
        public XScreen Render()
        {
            return new XScreen(Platform_Win.X.WinFrmXScreen.NewXScreen(this), null)
            {
                HorizontalAlign = HorizontalAlignMode.Centered
            };
        }

        /// <summary>
        /// Runs on a thread-pool task. The lock is held from before Start until Monitor.Wait, and
        /// the handlers must take the same lock to pulse, so a Completed or Canceled raised at once
        /// cannot pulse before the wait begins and be lost.
        /// </summary>
        protected void StartUpdate()
        {
            lock (Downloader)
            {
                Downloader.DownloadDirectory = DownloadDirectory;
                // Clearing leaves exactly one queued file, so fi is the only download.
                Downloader.Files.Clear();

                var fi = new FileDownloader.FileInfo(DownloadURL);
                Downloader.Files.Add(fi);
                
                Downloader.Start();
                Monitor.Wait(Downloader);

                // A failure recorded by the downloader ends the flow with an error message and the
                // done callback; nothing is installed.
                if (Downloader.DownloadException != null)
                {
                    var msg = Downloader.DownloadException.Message;

                    MApplication.Instance.ShowMessage("", msg, MessageType.Error);
                    UpdateDowloadStarted();

                    return;
                }

                Logger.info("Installing new version...");

                try
                {
                    // InformFinished shows a dialog, so it is marshalled to the main form's
                    // thread, and Invoke blocks this task until it returns. If invoking throws,
                    // the error is logged and the done callback still runs.
                    MainForm.Instance.Invoke(new Action(() =>
                    {
                        InformFinished(fi.Name);
                        UpdateDowloadStarted();
                    }));
                }
                catch (Exception e)
                {
                    Logger.error(e);
                    UpdateDowloadStarted();
                }
            }
        }

        private void UpdateDowloadStarted()
        {
            _onDoneAction?.Invoke(false);
        }

        /// <summary>
        /// The batch outlives this process: it pauses, unzips the package into the folder of the
        /// executing assembly, restarts the process by name from there, and deletes the package,
        /// the helper files and itself.
        /// </summary>
        private void LaunchUnzipWithElevatedPermission(string downloadedZipFile)
        {
            using (Stream nf = this.GetType().Assembly.GetManifestResourceStream("Platform_Win.Resources.unzip.vbs"))
            {
                // The script is copied only when the resource is embedded; the batch is written
                // either way.
                if (nf != null)
                {
                    var next_unzip = new FileStream(Path.Combine(Downloader.DownloadDirectory, "unzip.vbs"), FileMode.Create);
                    nf.CopyTo(next_unzip);
                    next_unzip.Close();
                }
            }


            // Install target: the directory holding the running assembly.
            string cDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string cFile = Path.Combine(Downloader.DownloadDirectory, downloadedZipFile);
            string cBat = Path.Combine(Downloader.DownloadDirectory, "unzip.bat");

            var warning = MApplication.Translate("WinUpdateMessage", "DO NOT CLOSE THIS WINDOW, UPDATE IS IN PROGRESS");

            using (StreamWriter sw = new StreamWriter(cBat))
            {
                sw.WriteLine($"@ECHO off");
                sw.WriteLine($"ECHO {new String('*', warning.Length + 4)}");
                // Banner width is L + 4, where L is warning.Length: "* " plus text plus " *". This
                // line pads the 11-character "! WARNING !" with (L-11)/2 spaces on the left and
                // (L-10)/2 on the right; for L = 20 that is 4 and 5, so 2+4+11+5+2 = 24 = L + 4.
                // Math.Max keeps counts at zero for texts shorter than 11, since new String
                // rejects a negative count.
                sw.WriteLine($"ECHO * {new String(' ', Math.Max(0,(warning.Length - 11) / 2))}! WARNING !{new String(' ', Math.Max(0,(warning.Length - 10)/ 2))} *");
                sw.WriteLine($"ECHO * {warning} *");
                sw.WriteLine($"ECHO {new String('*', warning.Length + 4)}");

                sw.WriteLine($"ECHO.");
                sw.WriteLine($"ECHO WAIT FOR SHUTDOWN....");
                // Five pings take about four seconds, giving this process time to exit before its
                // files are overwritten; the IPv6 loopback is tried if the IPv4 ping fails.
                sw.WriteLine($"PING 127.0.0.1 -n 5 > NUL || PING ::1 -n 5 > NUL ");

                sw.WriteLine($"ECHO UNZIP TO DESTINATION DIRECTORY....");
                // The relative names unzip.vbs and unzip_out.txt resolve against the working
                // directory set in Process.Start below.
                sw.WriteLine($"CScript unzip.vbs \"{cFile}\" \"{cDir}\" >> unzip_out.txt");
                sw.WriteLine($"ECHO RESTART");
                sw.WriteLine($"cd \"{cDir}\"");
                // Relaunches by process name from cDir, after the cd above.
                sw.WriteLine($"start {Process.GetCurrentProcess().ProcessName}");
                sw.WriteLine($"del \"{Path.Combine(Downloader.DownloadDirectory, "unzip.vbs")}\"");
                sw.WriteLine($"del \"{Path.Combine(Downloader.DownloadDirectory, "unzip_out.txt")}\"");
                sw.WriteLine($"del \"{cFile}\"");
                sw.WriteLine($"del \"{cBat}\"");
            }

            // UseShellExecute lets the .bat be started directly, and the working directory must be
            // the download folder for the batch's relative paths.
            Process.Start(new ProcessStartInfo(cBat, $"\"{downloadedZipFile}\" \"{cDir}\"")
            {
                UseShellExecute = true,
                WorkingDirectory = Downloader.DownloadDirectory
            });
        }

        /// <summary>
        /// Inside the confirm delegate the order matters: OnShutDown runs first, the batch is
        /// launched while the process still exists, and Environment.Exit then ends the process, so
        /// the Canceled result is never returned.
        /// </summary>
        private void InformFinished(string downloadedZipFile)
        {
            var dokDelegate = new MEventHandler(
               new MEventHandler.EventDelegatePre((par) =>
               {
                   MApplication.Instance.OnShutDown(true);
                   LaunchUnzipWithElevatedPermission(downloadedZipFile);
                   Platform_Win.Controls.WebView.CefInitialization.ShutDown();
                   Environment.Exit(0);
                   return EventResult.Canceled();
               }), null, null
           );

            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Information", "Information"),
                MApplication.Translate("ApplicationCloseAndUpdate", "Application will be closed and updates will be installed"),
                dokDelegate);
        }

        /// <summary>
        /// Deletes every file and, recursively, every subfolder, but keeps the folder itself; a
        /// missing folder is a no-op.
        /// </summary>
        public void EmptyDir(DirectoryInfo directory)
        {
            if (!directory.Exists)
            {
                return;
            }

            foreach (FileInfo file in directory.GetFiles()) file.Delete();
            foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
        }

        /// <summary>
        /// Flattens the whole tree under srcDir into dstDir by file name only, so src\a\b.txt lands
        /// at dst\b.txt. Files ending in .database and any whose full path contains "download" stay
        /// put. An existing destination file is never overwritten, so when two source files share a
        /// name the first one enumerated is moved and the others remain.
        /// </summary>
        public void MoveDir(string srcDir, string dstDir)
        {
            var files = Directory.GetFiles(srcDir, "*.*", SearchOption.AllDirectories).ToList();
            var dest = new DirectoryInfo(dstDir);

            if (!dest.Exists)
            {
                Directory.CreateDirectory(dstDir);
            }

            foreach (string file in files)
            {
                if (!file.EndsWith(".database") && !file.Contains("download"))
                {
                    FileInfo f = new FileInfo(file);

                    // dest's string form is the dstDir path as given.
                    if (!new FileInfo(dest + "\\" + f.Name).Exists)
                    {
                        f.MoveTo(dest + "\\" + f.Name);
                    }
                }
            }
        }

        #region Progress bars

        /// <summary>
        /// Invoke updates the bar synchronously on the UI thread. The bar keeps its default 0 to
        /// 100 range, so the percentage is used directly as its value.
        /// </summary>
        private void downloader_ProgressChanged(object sender, EventArgs e)
        {
            ProgressEventArgs ea = e as ProgressEventArgs;
            MainForm.Instance.Invoke(new Action(()=> {
                fileProgress.Value = (int) Convert.ChangeType(Downloader.CurrentFilePercentage(), typeof(int));
            }));

            System.Diagnostics.Trace.WriteLine(ea.Value.ToString() ?? "");
            EvviRel.AppBase.Log.Logger.info((Downloader.CurrentFilePercentage().ToString() ?? ""));
        }

        /// <summary>
        /// Wakes StartUpdate; the lock is required because Monitor.PulseAll may only be called by
        /// the monitor's owner.
        /// </summary>
        private void downloader_Completed(object sender, EventArgs e)
        {
            lock (Downloader)
            {
                Monitor.PulseAll(Downloader);
            }

            EvviRel.AppBase.Log.Logger.info("Download completed!");
        }

        /// <summary>
        /// Resets the bar asynchronously and wakes StartUpdate the same way Completed does. It then
        /// runs the failure callback on the thread that raised the event.
        /// </summary>
        private void downloader_Canceled(object sender, EventArgs e)
        {
            MainForm.Instance.BeginInvoke(new Action(() =>
            {
                fileProgress.Value = 0;
            }));

            lock (Downloader)
            {
                Monitor.PulseAll(Downloader);
            }
            EvviRel.AppBase.Log.Logger.info("Download canceled!");
            _onFailAction?.Invoke();
        }

        #endregion
    }
}
