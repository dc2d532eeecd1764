/*
 * Appends timestamped log lines to files in a Log folder under the app's internal files directory,
 * switching to a new file once the running size passes a limit. The constructor sets the shared
 * paths, then MakeRoll reopens the most recently modified file for appending, or creates a fresh
 * one if the folder is empty, missing or unreadable. Each _log call writes and flushes, adds to
 * the size counter, and past the limit CreateLogFile opens a new stamped file before RollOutFiles
 * deletes the oldest ones.
 */
using Android.Content;
using Java.IO;
using System;
using System.Linq;
using Java.Net;
using System.IO;
using System.Collections.Generic;
using EvviRel.AppBase.Log;
using File = Java.IO.File;

namespace EvviRel.PlatformAndroid.Log
{
    public class FileAppender : IAppender
    {
        /// <summary>
        /// Static and set by the constructor, so every instance shares the paths of the last one
        /// constructed.
        /// </summary>
        public static string LogFileDir { get; private set; }
        public static string FileName { get; private set; }
        private string _prefixFileName;
        public const int RollDim = 5;
        private TextWriter _tw;

        /// <summary>
        /// Roll threshold checked after each write; 512000 bytes is 500 KiB.
        /// </summary>
        private int _singleLogFileSizeInBytes = 512000;
        private File _logFile;
        /// <summary>
        /// Starts at the opened file's size on disk, then grows in _log by each message's character
        /// count.
        /// </summary>
        private long _currentLengthFileInByte;

        private FileAppender(Context acc)
        {
            LogFileDir = acc.FilesDir.AbsolutePath + //inside the internal memory of the app...
                        "/Log";

            FileName = LogFileDir + "/logFile.txt";

            _prefixFileName = FileName;
            MakeRoll();
        }

        private void MakeRoll()
        {
            try
            {
                // ListFiles gives null for a missing folder; a null or empty listing, or any
                // swallowed exception, falls through to CreateLogFile.
                File[] filesDir = new File(LogFileDir).ListFiles();
                if(filesDir != null && filesDir.Any()){
                    List<File> fs = filesDir.ToList();
                    // The most recently modified file counts as the latest.
                    fs.Sort((a, b) => a.LastModified().CompareTo(b.LastModified()));

                    _logFile = fs.Last();
                    // Append mode keeps earlier entries, and the synchronized wrapper serializes
                    // concurrent writes.
                    _tw = TextWriter.Synchronized(new StreamWriter(_logFile.AbsolutePath, true));
                    _currentLengthFileInByte = _logFile.Length();
                    return;
                }
                
            }
            catch (Exception e)
            { }

            CreateLogFile();
        }

        private void CreateLogFile()
        {
            try
            {
                // The previous writer is closed only after the new one opens, so _tw always refers
                // to an open writer.
                var prec = _tw;
                var dir = new Java.IO.File(LogFileDir);
                if (!dir.Exists()) dir.Mkdir();
                // The stamp holds day name, month, year, hour and minute, appended after the base
                // name that already ends in .txt.
                _logFile = new Java.IO.File(_prefixFileName + String.Format("_{0:dddMMMyyyy_HHmm}.txt", DateTime.Now));
                _tw = TextWriter.Synchronized(new StreamWriter(_logFile.AbsolutePath));
                _currentLengthFileInByte = _logFile.Length();

                if (prec != null)
                {
                    prec.Flush();
                    prec.Close();
                }
            }
            catch (Exception e)
            {
                // Callers see only the original message, wrapped in a Java IOException.
                throw new Java.IO.IOException(e.Message);
            }
        }

        private void RollOutFiles()
        {
            var filesDir = new File(LogFileDir).ListFiles();
            if (filesDir == null || filesDir.Count() < RollDim) return;

            var fs = filesDir.ToList();
            fs.Sort((a, b) => a.LastModified().CompareTo(b.LastModified()));

            // Deletes the oldest Count - RollDim + 1 files; with 6 files, 2 go and 4 remain.
            for (var i = 0; i < fs.Count - RollDim + 1; i++) fs[i].Delete();

        }

        public void warn(string message)
        {
            _log("[WARN] - " + message);
        }

        public void info(string message)
        {
            _log("[INFO] - " + message);
        }

        public  void _log(String message)
        {
            var now = DateTime.Now;
            message = now + " " + message;
            _tw.WriteLine(message);
            _tw.Flush();

            _currentLengthFileInByte += message.Length;

            if (_currentLengthFileInByte <= _singleLogFileSizeInBytes) return;

            // Rechecking inside the lock means threads that all saw the limit exceeded roll only
            // once, since CreateLogFile resets the count.
            lock (this)
            {
                if (_currentLengthFileInByte > _singleLogFileSizeInBytes)
                {
                    CreateLogFile();
                    RollOutFiles();
                }
            }
        }

        public void error(string message)
        {
            _log("[ERROR] - " + message);
        }

        public void error(Exception e)
        {
            // Logs only the stack trace, not the exception message.
            _log("[ERROR] - " + e.StackTrace);
        }

        public void infoHuge(string message)
        {
            _log("[INFO] - " + message);
        }
    }
}
