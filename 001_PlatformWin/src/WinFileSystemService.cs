/*
 * File helpers for the local disk, built around a per-user temp folder that GetFullTempPath joins
 * to a name, a path WinAudioManager also uses for its audio files. Attachment temp names come from
 * buildtempFilename in the form OId_…-OCid_…, and RemoveTaskAttachmentTempFiles finds files by
 * that same prefix. OpenFile writes the bytes and then hands the file to the shell. Log listing
 * reads from the NLog appender's storage folder and its archived subfolder.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using Platform_Win.Log;
using Logger = EvviRel.AppBase.Log.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EvviRel.AppBase.Utils;

namespace Platform_Win
{
    public class WinFileSystemService : IFileSystemService
    {
        /// <summary>
        /// All temp files go under the per-user LocalApplicationData folder, in Evvirel\tmp.
        /// </summary>
        private readonly string _tempFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evvirel\\tmp");

        /// <summary>
        /// Returns the list of all locally available log files. Important: the caller owns this list
        /// and can shuffle it around to his need, including modification/addition.
        /// </summary>
        public List<string> GetTraceFileNames()
        {
            DirectoryInfo logDir = new DirectoryInfo(WPFNLogAppender.StoragePath);
            DirectoryInfo logArchDir = new DirectoryInfo(Path.Combine(WPFNLogAppender.StoragePath, "archived"));
            // With a log file name of "app", the pattern is "app*.log".
            String searchpattern = String.Format("{0}*.log", WPFNLogAppender.LogFileName);
            IEnumerable<FileInfo> files = logDir.GetFiles(searchpattern);

            // The archived subfolder is optional and is only searched when it exists.
            if (logArchDir.Exists)
                files = files.Concat(logArchDir.GetFiles(searchpattern));

            List<string> fileList = files.OrderBy(fi => fi.CreationTime)
                                         .Select(fi => fi.FullName)
                                         .ToList();

            // Sort replaces the creation-time order with the default string order of the full
            // paths.
            fileList.Sort();

            return fileList;
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public long FileSize(string name)
        {
            // FileInfo.Length throws when the file does not exist. Unlike ReadFile, this returns
            // no fallback value.
            var f = new FileInfo(name);
            return f.Length;
        }

        public byte[] ReadFile(string name)
        {
            // A missing file gives null. Other failures, such as a locked file, throw to the
            // caller.
            if (!File.Exists(name))
                return null;
            using (FileStream fileStream = File.Open(name, FileMode.Open))
            {
                byte[] fileBytes = new byte[fileStream.Length];
                int bytesToRead = (int)fileStream.Length;
                int bytesIndex = 0;
                // Read may return fewer bytes than asked, so the loop keeps reading at the
                // advanced offset until the whole length is filled.
                while (bytesToRead > 0)
                {
                    int bytesRead = fileStream.Read(fileBytes, bytesIndex, bytesToRead);
                    bytesToRead -= bytesRead;
                    bytesIndex += bytesRead;
                }
                return fileBytes;
            }
        }

        public bool ExistsTmpFile(string name)
        {
            return File.Exists(GetFullTempPath(name));
        }

        public byte[] ReadTmpFile(string name)
        {
            byte[] bytes;
            // Any failure, including a missing file, is logged as a warning and turned into null.
            try
            {
                using (var fileStream = new FileStream(GetFullTempPath(name), FileMode.Open, FileAccess.Read))
                {
                    using (var binaryReader = new BinaryReader(fileStream))
                    {
                        bytes = binaryReader.ReadBytes((Int32)fileStream.Length);
                    }
                }
                return bytes;
            }
            catch (Exception e)
            {
                Logger.warn(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Virtual so that a subclass can move temp files elsewhere. Path.Combine returns the name
        /// itself when the name is already an absolute path.
        /// </summary>
        public virtual String GetFullTempPath(String name)
        {
            return Path.Combine(_tempFolderPath, name);
        }

        public void WriteTpmFile(string name, byte[] body, string path = null)
        {
            // The temp folder, or a custom path, is created when missing.
            if (path == null)
            {
                Directory.CreateDirectory(_tempFolderPath);
                path = GetFullTempPath(name);
            }
            else
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                path = Path.Combine(path, name);

            }

            // FileMode.Create replaces an existing file. A null body leaves an empty file.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    if (body != null)
                        writer.Write(body);
                }
            }
        }

        public bool RenameTmpFile(string oldname, string newname)
        {
            try
            {
                var tempPath = _tempFolderPath;

                var oldfullFilename = Path.Combine(tempPath, oldname);
                var newfullFilename = Path.Combine(tempPath, newname);

                // File.Move fails when the target already exists. That failure is logged and false
                // is returned.
                File.Move(oldfullFilename, newfullFilename);
                return true;
            }
            catch (Exception e)
            {
                Logger.warn(e.Message);
                return false;
            }
        }

        public MOTFileInfo CreateTmpFile(string name)
        {
            if (!Directory.Exists(_tempFolderPath))
            {
                Directory.CreateDirectory(_tempFolderPath);
            }

            // The file is created or truncated and its stream is returned open. The caller owns
            // the stream and must dispose it.
            var fileStream = new FileStream(GetFullTempPath(name), FileMode.Create);

            return new MOTFileInfo()
            {
                Name = name,
                Length = 0,
                Path = GetFullTempPath(name),
                Stream = fileStream
            };
        }

        public void RemoveTmpFile(string name)
        {
            if (Directory.Exists(_tempFolderPath))
            {
                RemoveFile(GetFullTempPath(name));
            }
        }

        /// <summary>
        /// Works for either kind of path: a folder is deleted with its contents, a file is deleted,
        /// and a missing path is ignored.
        /// </summary>
        public void RemoveFile(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void OpenFile(string name, Byte[] body, string path = null)
        {
            try
            {
                if (path == null)
                {
                    // The temp folder as CreateTmpFile makes it, so that a fresh profile opens files.
                    Directory.CreateDirectory(_tempFolderPath);
                    path = GetFullTempPath(name);
                }
                else
                {
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    path = Path.Combine(path, name);
                }

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception exc)
            {
                Logger.error(exc);
                // If preparing the path fails, for example because the existing file is locked, a
                // new name prefixed with the current tick count is used in the temp folder
                // instead.
                path = GetFullTempPath(DateTime.Now.Ticks + "_" + name);
            }

            using (FileStream fileStream = File.Open(path, FileMode.Create))
            {
                fileStream.Write(body, 0, body.Length);
                fileStream.Flush();
                // The stream is closed before the shell opens the file, so the launched program
                // can open it. The stream's Name is still readable after closing.
                fileStream.Close();

                OpenFileInBrowser(fileStream);
            }
        }

        public void OpenFileInBrowser(FileStream f)
        {
            try
            {
                Process process = new Process();
                process.EnableRaisingEvents = false;
                // Shell execution of a document path starts the program associated with its
                // extension. Failures are shown to the user as an error message instead of being
                // thrown.
                process.StartInfo = new ProcessStartInfo(f.Name);
                process.StartInfo.UseShellExecute = true;
                process.Start();

            }
            catch (Exception exc)
            {
                MApplication.Instance.ShowMessage("Error", exc.Message, MessageType.Error);
            }
        }

        public virtual void RemoveAllAttachmentTempFiles()
        {
            string dir = _tempFolderPath;

            if (!Directory.Exists(dir))
                return;

            // Only files directly in the temp folder are removed, not subfolders. A file that
            // cannot be deleted is logged and the loop continues.
            foreach (var item in Directory.GetFiles(dir))
            {
                try
                {
                    File.Delete(item);
                }
                catch (Exception exc)
                {
                    Logger.error(exc);
                }
            }
        }

        public void RemoveTaskAttachmentTempFiles(int taskId, int taskClassId)
        {
            string dir = _tempFolderPath;

            if (!Directory.Exists(dir))
                return;

            foreach (var item in Directory.GetFiles(dir))
            {
                // Matches the prefix written by buildtempFilename: task 12 of class 3 matches
                // names containing "OId_12-OCid_3".
                if (item.Contains("OId_" + taskId.ToString() + "-OCid_" + taskClassId.ToString()))
                {
                    try
                    {
                        File.Delete(item);
                    }
                    catch (IOException e)
                    {
                        System.Console.WriteLine("{0}: The write operation could not " +
                                          "be performed because the specified part of the " +
                                          "file is locked.",
                                          e.GetType().Name);
                    }
                }

            }
        }


        /// <summary>
        /// ownerId_ownerCid_id_attachmentName_attachmentExtension
        /// </summary>
        public String buildtempFilename(long ownerId, int ownerCid, long id, String attachmentName, String attachmentExtension, int versionNr = 0)
        {
            // Backslash, slash and question mark become underscores, and a null name becomes
            // "null_name".
            attachmentName = attachmentName?.Replace('\\', '_').Replace('/', '_').Replace('?','_') ?? "null_name" ;

            // A leading dot is dropped, so ".pdf" becomes "pdf" and is not doubled by the format
            // string.
            if (!Extentions.IsNullOrEmpty(attachmentExtension) && attachmentExtension.StartsWith("."))
                attachmentExtension = attachmentExtension.Remove(0, 1);

            // For owner 12, class 3, id 7, name "a/b" and extension ".pdf", the text passed on is
            // "OId_12-OCid_3-id_7-AN_a_b.pdf".
            var ret = StringUtils.GetValidFileName(
                String.Format("OId_{0}-OCid_{1}-id_{2}-AN_{3}.{4}", ownerId, ownerCid, id, attachmentName, attachmentExtension));

            return ret;
        }

        public void RenameFile(string old, string newz)
        {
            old = GetFullTempPath(old);
            newz = GetFullTempPath(newz);

            // An existing target is deleted even when the source is missing and nothing is moved.
            if( File.Exists(newz) )
                File.Delete(newz);

            if (!File.Exists(old))
                return;
            
            File.Move( old, newz);
        }

        public void OpenFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                return;
            }

            // The folder is passed to Explorer in quotes so that spaces stay inside one argument.
            // A missing folder has already returned without any message.
            Process.Start(new ProcessStartInfo()
            {
                Arguments = "\"" + folderPath + "\"",
                FileName = "explorer.exe",
            });
        }
    }
}
