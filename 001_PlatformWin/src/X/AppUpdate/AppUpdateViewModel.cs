/*
 * Downloads an update archive, then, once the user confirms, shuts the application down and hands
 * installation to a generated batch script. The constructor wires FileDownloader events and starts
 * StartUpdate on a worker task. That task holds the Downloader lock and waits on it until
 * downloader_Completed or downloader_Canceled pulses. Progress updates are marshalled onto
 * MainForm's thread so the bound view sees them. Every ending of StartUpdate calls _onDoneAction
 * with false, and a cancellation also calls _onFailAction.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using Platform_Win.Controls;
using Platform_Win.Controls.WebView;
using Platform_Win.Utils;

namespace Platform_Win.X.AppUpdate
{
	public class AppUpdateViewModel : XViewModel, IXDialogMenuCommandProvider
	{
		private string DownloadURL;
		private Action<bool> _onDoneAction;
		private Action _onFailAction;
		/// <summary>
		/// A fixed folder under the application data path; the archive, unzip helper and batch
		/// script are all written here.
		/// </summary>
		public static string DownloadDirectory { get { return Path.Combine( WinPlatform.ApplicationDataPath, @"download\update" ); } }

		public FileDownloader Downloader { get; set; }

		private int _progress;
		public int Progress
		{
			get { return _progress; }
			set { SetProperty( ref _progress, value ); }
		}

		/// <summary>
		/// Handlers are attached before the task starts, so no download event fires unobserved.
		/// </summary>
		public AppUpdateViewModel( string motDownloadUrl, Action<bool> onDoneAction=null, Action onFailsAction = null )
		{
			DownloadURL = motDownloadUrl;
			_onDoneAction = onDoneAction;
			_onFailAction = onFailsAction;

			Downloader = new FileDownloader();
			Downloader.ProgressChanged += downloader_ProgressChanged;
			Downloader.Completed += downloader_Completed;
			Downloader.Canceled += downloader_Canceled;

			// Runs off the calling thread because StartUpdate blocks in Monitor.Wait.
			var t = new System.Threading.Tasks.Task( StartUpdate );
			t.Start();
		}

		protected void StartUpdate()
		{
			FileDownloader.FileInfo fi;
			// Downloader also serves as the monitor. Start is called while the lock is held, and
			// the handlers take the same lock before pulsing, so a handler on another thread
			// cannot pulse before Wait releases the lock.
			lock ( Downloader )
			{
				Downloader.DownloadDirectory = DownloadDirectory;
				
				Downloader.Files.Clear();

				fi = new FileDownloader.FileInfo( DownloadURL );
				Downloader.Files.Add( fi );

				Downloader.Start();
				Monitor.Wait( Downloader );

				// A download error is shown to the user and the update ends without installing.
				if ( Downloader.DownloadException != null )
				{
					string message = (Downloader.DownloadException).Message;
					MApplication.Instance.ShowMessage( "", message, MessageType.Error );
					UpdateDowloadStarted();
					return;
				}
				else
				{
					Logger.info("Installing new version...");
					try
					{
						// InformFinished shows UI, so it runs synchronously on MainForm's thread.
						// fi.Name is later combined with DownloadDirectory to locate the archive.
						MainForm.Instance.Invoke( new Action( () =>
						{
							InformFinished(fi.Name);
							UpdateDowloadStarted();
						} ) );
					}
					catch ( Exception x )
					{
						Logger.error( x );
						UpdateDowloadStarted();
					}
					
				}
			}
		}

		private void UpdateDowloadStarted()
		{
			// Always reports false, whether the download failed or the install prompt was shown.
			_onDoneAction?.Invoke( false );
		}

		/// <summary>
		/// Writes a helper script and a batch file into the download folder and launches the batch
		/// as its own process, so it keeps running after this process exits.
		/// </summary>
		private void LaunchUnzipWithElevatedPermission(string downloadedZipFile)
		{
			// Copy unzip.vbs to the download dir:
			using ( var resource = GetType().Assembly.GetManifestResourceStream( "Platform_Win.Resources.unzip.vbs" ) )
			{
				// If the resource is absent, no unzip.vbs is written for the batch's CScript step.
				if ( resource != null )
				{
					var fs = new FileStream( Path.Combine( Downloader.DownloadDirectory, "unzip.vbs" ), FileMode.Create );
					resource.CopyTo( fs );
					fs.Close();
				}
			}

			// Create & Execute the unzip.bat command!
			var exeDir = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
			var zip = Path.Combine( Downloader.DownloadDirectory, downloadedZipFile );
			var bat = Path.Combine( Downloader.DownloadDirectory, "unzip.bat" );

			var warnMes = MApplication.Translate( "WinUpdateMessage", "DO NOT CLOSE THIS WINDOW, UPDATE IS IN PROGRESS" );


			using ( var sw = new StreamWriter( bat ) )
			{
				sw.WriteLine( @"@ECHO off" );
				// The star rows are the message length plus 4, matching the "* " + message + " *"
				// row.
				sw.WriteLine( "ECHO " + new string( '*', ( warnMes.Length + 4 ) ) );
				// Centres the 11-character "! WARNING !" text. For a 30-character message the left
				// pad is (30-11)/2 = 9 and the right pad is (30-10)/2 = 10, so 9+11+10 = 30
				// matches the message row. Short messages clamp both pads to 0.
				sw.WriteLine( $"ECHO * {new string( ' ', ( Math.Max( 0, ( ( warnMes.Length - 11 ) / 2 ) ) ) )}! WARNING !{new string( ' ', ( Math.Max( 0, ( ( warnMes.Length - 10 ) / 2 ) ) ) )} *" );
				sw.WriteLine( $"ECHO * {warnMes} *" );
				sw.WriteLine( "ECHO " + new string( '*', ( warnMes.Length + 4 ) ) );
				sw.WriteLine( "ECHO." );
				sw.WriteLine( "ECHO WAIT FOR SHUTDOWN...." );
				// Pinging loopback five times pauses about four seconds, letting the application
				// exit and release its files before extraction. The IPv6 loopback is tried if IPv4
				// fails.
				sw.WriteLine( "PING 127.0.0.1 -n 5 > NUL || PING ::1 -n 5 > NUL " );
				sw.WriteLine( "ECHO UNZIP TO DESTINATION DIRECTORY...." );
				// Extracts the archive into the executable's folder and appends the output to
				// unzip_out.txt in the working directory.
				sw.WriteLine( $"CScript unzip.vbs \"{zip}\" \"{exeDir}\" >> unzip_out.txt" );

				sw.WriteLine( "ECHO RESTART" );
				sw.WriteLine( $"cd \"{exeDir}\"" );
				// Restarts the application by process name from its folder, then deletes the
				// helper, the log, the archive and the batch itself.
				sw.WriteLine( $"start {Process.GetCurrentProcess().ProcessName}" );
				sw.WriteLine( $"del \"{Path.Combine( Downloader.DownloadDirectory, "unzip.vbs" )}\"" );
				sw.WriteLine( $"del \"{Path.Combine( Downloader.DownloadDirectory, "unzip_out.txt" )}\"" );
				sw.WriteLine( $"del \"{zip}\"" );
				sw.WriteLine( $"del \"{bat}\"" );
			}

			// WorkingDirectory matters because the batch refers to unzip.vbs and unzip_out.txt by
			// relative name.
			Process.Start( new ProcessStartInfo( bat, $"\"{downloadedZipFile}\" \"{exeDir}\"" )
			{
				UseShellExecute = true,
				WorkingDirectory = Downloader.DownloadDirectory
			} );
		}

		/// <summary>
		/// The confirmation's pre-action runs the shutdown in a fixed order. Application shutdown
		/// hooks run first, then the batch is launched, then CefInitialization.ShutDown runs, and
		/// finally the process exits with code 0.
		/// </summary>
		private void InformFinished(string downloadedZipFile)
		{
			var confiClosed = new MEventHandler(
				( par ) => //pre action 
				{
					MApplication.Instance.OnShutDown( true );

					LaunchUnzipWithElevatedPermission(downloadedZipFile);

					CefInitialization.ShutDown();

					Environment.Exit( 0 );
					return EventResult.Canceled();
				},
				null, //action
				null  //post action  
			);

			MApplication.Instance.ShowConfirmMessage(
				MApplication.Translate( "Information", "Information" ),
				MApplication.Translate( "ApplicationCloseAndUpdate", "Application will be closed and updates will be installed" ),
				confiClosed
			);
		}

		/// <summary>
		/// Deletes everything inside the directory but keeps the directory itself; a missing
		/// directory is ignored.
		/// </summary>
		public void EmptyDir(DirectoryInfo directory)
		{
			if (!directory.Exists)
				return;

			foreach (FileInfo file in directory.GetFiles()) file.Delete();
			foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
		}
		
		/// <summary>
		/// Moves files from anywhere under srcDir directly into dstDir, flattening subfolders, and
		/// creates only dstDir itself. Files ending in .database or whose full path contains
		/// "download" are skipped. An existing file of the same name is never overwritten, so among
		/// duplicate names the first one met wins.
		/// </summary>
		public void MoveDir(string srcDir, string dstDir)
		{
			//copy new files + create missing dirs
			var allFiles = Directory.GetFiles( srcDir, "*.*", SearchOption.AllDirectories ).ToList();

			var root = new DirectoryInfo(dstDir);
			if(!root.Exists)
				Directory.CreateDirectory(dstDir);

			foreach ( var item in allFiles )
			{
				if ( item.EndsWith( ".database" ) || item.Contains( "download" ) )
				{
					continue;
				}
				var file = new FileInfo(item);
				if(!new FileInfo(root + "\\" + file.Name).Exists)
					file.MoveTo( root + "\\" + file.Name );
			}
		}

		/// <summary>
		/// Invoke blocks this event's thread until MainForm has applied the new Progress value.
		/// </summary>
		private void downloader_ProgressChanged( object sender, EventArgs e )
		{
			var p = e as ProgressEventArgs;

			MainForm.Instance.Invoke(new Action(() =>
			{
				Progress = (int)Convert.ChangeType(Downloader.CurrentFilePercentage(), typeof(int));
			} ) );
			
			Trace.WriteLine( p.Value.ToString() );
			Logger.info( Downloader.CurrentFilePercentage().ToString() );
		}

		private void downloader_Completed( object sender, EventArgs e )
		{
			// Wakes StartUpdate's wait; Monitor.PulseAll needs the lock to be held.
			lock ( Downloader )
				Monitor.PulseAll( Downloader );
			
			Logger.info( "Download completed!" );
		}

		private void downloader_Canceled( object sender, EventArgs e )
		{
			// BeginInvoke does not wait for the UI thread, so the waiting task wakes and
			// _onFailAction runs before Progress is necessarily reset.
			MainForm.Instance.BeginInvoke( new Action(() =>
			{
				Progress = 0;
			} ) );

			lock ( Downloader )
				Monitor.PulseAll( Downloader ); //signal anyway
			
			Logger.info( "Download canceled!" );
			_onFailAction?.Invoke();
		}

		public void AssignMenuCommands( XDialog xcs )
		{
		}
	}
}
