/*
 * Plays and records audio through MCI string commands sent to winmm. Recording uses the alias
 * recsound and playback uses MediaFile. Play writes the bytes to a temp file through
 * WinFileSystemService, opens it and reads its length into Duration. A timer callback on the UI
 * thread polls the position into CurrentTime in seconds and stops playback once the position
 * reaches the length. The short notification sounds bypass MCI and use a WPF MediaPlayer on
 * relative resource paths.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;

namespace Platform_Win
{
    public class WinAudioManager : AudioManager
    {
        /// <summary>
        /// The ANSI entry point takes one command string and writes any reply into the
        /// StringBuilder, up to the capacity passed. Zero means success, and any other value is an
        /// MCI error code.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int mciSendString(string lpstrCommand, StringBuilder lpstrReturnString, int uReturnLength, IntPtr hwndCallback);

        public int Count { get; set; }
        public int Interval { get; set; }

        public WinAudioManager()
        {
            Logger.info("WinAudioManager instantiated");
        }

        protected override void OnTimerEllapsed()
        {
            // Polling is posted to the UI thread, which is also the thread Play reroutes itself to
            // before it opens MediaFile.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                StringBuilder lpPos = new StringBuilder(128);

                switch (Status)
                {
                    case AudioManagerStatus.Recording:
                        // The recording was set to millisecond time format when it started, so the
                        // reply is a count of milliseconds.
                        mciSendString("status recsound position", lpPos, lpPos.Capacity, IntPtr.Zero);
                        Logger.info("!!!!! recording time " + lpPos.ToString());
                        break;
                    case AudioManagerStatus.Playing:
                    case AudioManagerStatus.Paused:
                        mciSendString("status MediaFile position", lpPos, lpPos.Capacity, IntPtr.Zero);

                        StringBuilder lpLength = new StringBuilder(128);
                        mciSendString("status MediaFile length", lpLength, lpLength.Capacity, IntPtr.Zero);
                        // The two replies are compared as text, so a position of "5230" and a
                        // length of "5230" mean the end was reached and Stop is called. Stop
                        // resets CurrentTime to 0, but the lines below then set it again from the
                        // position already read.
                        if (string.Equals(lpLength.ToString(), lpPos.ToString()))
                        {
                            Stop();
                        }
                        break;
                    default:
                        break;
                }

                string poz = lpPos.ToString();
                if (poz.Length > 0)
                {
                    // A position of "5230" ms becomes 5.23 seconds. An empty reply, as in the
                    // default case, leaves CurrentTime unchanged.
                    CurrentTime = double.Parse(poz) / 1000;
                }
            }, null);
        }

        public override void PlaySingle()
        {
            // When muted, nothing is opened or played.
            if (IsMuted()) return;

            // The file name takes the recording extension, so this resolves to
            // Resources/defaultsound.wav.
            var uri = new Uri("Resources/defaultsound." + RecordingFileExtension, UriKind.Relative);
            var audioPlayer = new System.Windows.Media.MediaPlayer();
            audioPlayer.Open(uri);
            audioPlayer.Play();
        }

        public override void PlayAlarm()
        {
            if (IsMuted()) return;

            var uri = new Uri("Resources/defaultalarm." + RecordingFileExtension, UriKind.Relative);
            var audioPlayer = new System.Windows.Media.MediaPlayer();
            audioPlayer.Open(uri);
            audioPlayer.Play();
        }

        public override void PlayLowToneAlarm()
        {
            if (IsMuted()) return;

            var uri = new Uri("Resources/lowtonealarm." + RecordingFileExtension, UriKind.Relative);
            var audioPlayer = new System.Windows.Media.MediaPlayer();
            audioPlayer.Open(uri);
            audioPlayer.Play();
        }

        // https://stackoverflow.com/a/6799461
        public override string StartRecording()
        {
            // Closing every MCI device also ends any MediaFile playback before the new recording
            // buffer is opened.
            int r = mciSendString("close all wait", null, 0, IntPtr.Zero);
            Console.Out.WriteLine("close all: " + r.ToString());

            // "open new" creates an empty waveaudio buffer under the alias recsound, and later
            // commands address it by that alias.
            r = mciSendString("open new Type waveaudio Alias recsound", null, 0, IntPtr.Zero);
            Console.Out.WriteLine("open: " + r.ToString());

            // Sets millisecond time format, 16-bit stereo at 44100 samples per second, and a block
            // alignment of 2 * 16 / 8 = 4 bytes per sample frame.
            string options = "set recsound time format ms";
            options += " bitspersample " + 16.ToString();
            options += " channels " + 2.ToString();
            options += " samplespersec " + 44100.ToString();
            options += " bytespersec " + 192000.ToString();
            options += " alignment " + (2 * 16 / 8).ToString();
            r = mciSendString(options, null, 0, IntPtr.Zero);
            Console.Out.WriteLine("set options: " + r.ToString());
                
            r = mciSendString("record recsound", null, 0, IntPtr.Zero);
            // Return codes are only printed to the console, so a failed step does not stop the
            // following ones.
            Console.Out.WriteLine("record: " + r.ToString());

            return base.StartRecording();
        }

        //for now we cannot record to different files. we'll record to always the same wav file.
        //MediaFile is for playing. for recording we use shortcut recsound which is written by ourselfs
        public override string RecordingFileExtension => "wav";

        public override RecordedAudio StopRecording()
        {
            // The base state is updated before the device is stopped and saved.
            base.StopRecording();

            int r = mciSendString("stop recsound wait", null, 0, IntPtr.Zero);
            Console.Out.WriteLine("stop: " + r.ToString());
                
            WinFileSystemService fss = ((WinPlatform)MApplication.Instance.Platform).FileSystemService as WinFileSystemService;

            // The saved recording has no extension and sits in the temp folder, apart from the
            // recsound.<ext> file that Play writes.
            string path = fss.GetFullTempPath("recsound");
                
            var ra = new RecordedAudio();

            // The path is quoted so that spaces in the profile folder stay inside one argument.
            r = mciSendString("save recsound \"" + path + "\"", null,0, IntPtr.Zero);
            Console.Out.WriteLine("save: " + r.ToString());

            r = mciSendString("close recsound wait", null, 0, IntPtr.Zero);
            Console.Out.WriteLine("close: " + r.ToString());

            Logger.info("Audio file temporarily stored to " + path);
            // ReadFile returns null when the file is missing, for example when save failed, and
            // Content is then null.
            ra.Content = fss.ReadFile(path);  // read from file
            ra.FileExtention = RecordingFileExtension;

            return ra;
        }

        public override string Play(byte[] audio, string extension = null)
        {
            if (!MApplication.Instance.Platform.IsUIThread()) //restart from same thread, probably timer thread
            {
                // A call from another thread is re-posted to the UI thread and returns null at
                // once, before anything plays.
                MApplication.Instance.PostponeExecuteInUI(() => { Play(audio, extension); }, null);
                return null;
            }

            Stop();

            base.Play(audio, null);
                
            WinFileSystemService fss = ((WinPlatform)MApplication.Instance.Platform).FileSystemService as WinFileSystemService;

            // The MIME extension is mapped to a file extension, which names the temp file, for
            // example recsound.mp3.
            string FormatType = MimeType.GetFileExtension(extension);

            var tempFilenameWithExtension = "recsound." + FormatType;

            string path = fss.GetFullTempPath(tempFilenameWithExtension);

            // MediaFile is closed before the old temp file is deleted, so the previous playback no
            // longer holds that file.
            int r = mciSendString("close MediaFile wait", null, 0, IntPtr.Zero);

            if (File.Exists(path))
                File.Delete(path);

            fss.WriteTpmFile(tempFilenameWithExtension, audio);

            string audioType = "waveaudio";

            // mp3 and mp4 need the mpegvideo device, and every other format is opened as
            // waveaudio.
            if( FormatType == "mp3" || FormatType == "mp4" )
            {
                audioType = "mpegvideo";
            }

            // https://learn.microsoft.com/en-us/windows/win32/multimedia/open-or-close-an-audio-or-video-file
            r = mciSendString($"open {path} type {audioType} alias MediaFile", null, 0, IntPtr.Zero);

            if (r != 0)
            {
                // A failed typed open is retried with the path quoted and no type, letting MCI
                // choose the device from the extension. If this also fails, the error is logged
                // and nothing plays.
                r = mciSendString("open \"" + path + "\" alias MediaFile", null, 0, IntPtr.Zero);
                                                    
                if (r != 0)
                {
                    Logger.error("mciSendString error:" + r.ToString());
                    return null;
                }
            }


            StringBuilder lpLength = new StringBuilder(128);
            r = mciSendString("status MediaFile length", lpLength, lpLength.Capacity, IntPtr.Zero);

            if (lpLength.Length > 0)
            {
                // The length in milliseconds becomes Duration in seconds, for example "5230"
                // becomes 5.23.
                Duration = double.Parse(lpLength.ToString()) / 1000;
            }

            mciSendString("play MediaFile", null, 0, IntPtr.Zero);

            return null;
        }

        public override void Pause()
        {
            // Stop runs first, so CurrentTime is reset to 0 and MediaFile is stopped before the
            // pause command.
            Stop();

            base.Pause();
            mciSendString("pause MediaFile", null, 0, IntPtr.Zero);
        }

        public override void Resume()
        {
            base.Resume();
            mciSendString("play MediaFile", null, 0, IntPtr.Zero);
        }

        public override void Stop()
        {
            base.Stop();

            // Only MediaFile is stopped and left open, and the recsound recording is not affected.
            CurrentTime = 0;
            mciSendString("stop MediaFile", null, 0, IntPtr.Zero);
        }
    }
}
