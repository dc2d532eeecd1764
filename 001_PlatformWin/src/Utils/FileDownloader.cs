using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;

namespace Platform_Win.Utils
{
    /// <summary>
    /// Downloads the listed files one after another into DownloadDirectory on a background thread.
    /// It raises ProgressChanged while a file arrives, Completed when all are there, and Canceled
    /// after a failure, with the failure in DownloadException.
    /// </summary>
    public class FileDownloader
    {
        /// <summary>
        /// A file to download: its address, and the name it is saved under (the last part of the
        /// address).
        /// </summary>
        public class FileInfo
        {
            public FileInfo(string path)
            {
                Path = path;
                Name = System.IO.Path.GetFileName(new Uri(path).LocalPath);
            }

            public string Path { get; }
            public string Name { get; }
        }

        private double _currentFilePercentage;

        public string DownloadDirectory { get; set; }
        public List<FileInfo> Files { get; } = new List<FileInfo>();
        public Exception DownloadException { get; private set; }

        public event EventHandler ProgressChanged;
        public event EventHandler Completed;
        public event EventHandler Canceled;

        /// <summary>0 to 100 for the file being downloaded.</summary>
        public double CurrentFilePercentage()
        {
            return _currentFilePercentage;
        }

        public void Start()
        {
            DownloadException = null;
            new Thread(Run) { Name = "FileDownloader", IsBackground = true }.Start();
        }

        private void Run()
        {
            try
            {
                Directory.CreateDirectory(DownloadDirectory);
                foreach (var file in Files.ToArray())
                {
                    _currentFilePercentage = 0;
                    Logger.info("Downloading " + file.Path);
                    using (var stream = File.Create(Path.Combine(DownloadDirectory, file.Name)))
                    {
                        new HttpFileDownloader(stream).Download(file.Path, progress: (done, total) =>
                        {
                            if (total <= 0)
                                return;
                            _currentFilePercentage = 100d * done / total;
                            ProgressChanged?.Invoke(this, new ProgressEventArgs(_currentFilePercentage));
                        });
                    }
                }
                _currentFilePercentage = 100;
                Completed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Logger.error(e);
                DownloadException = e;
                Canceled?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(double value)
        {
            Value = value;
        }

        /// <summary>Percent of the current file, 0 to 100.</summary>
        public double Value { get; }
    }
}
