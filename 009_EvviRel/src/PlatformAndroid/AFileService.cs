/*
 * Provides the app's Android file-system service, built on Java.IO.File with some System.IO calls.
 * Most operations work inside a "temp" folder under the app's private files directory; each tmp
 * method creates that folder on demand before use. Attachment temp files are named
 * ownerId-ownerCid-id-name.ext by buildtempFilename, and RemoveTaskAttachmentTempFiles selects
 * files by a "-taskId-taskClassId" substring. OpenFile writes bytes into the temp folder and hands
 * the file to another app through a FileProvider content URI. Trace support dumps logcat into the
 * log folder before listing it, and GetAppStorageUsage walks the files directory recursively into
 * a text report.
 */
using System;
using Android.Content;
using Android.Webkit;
using Java.IO;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using Java.Lang;
using EvviRel.PlatformAndroid.Log;
using AndroidX.Core.Content;
using System.Linq;
using EvviRel.AppBase.Utils;
using System.Collections.Generic;
using File = Java.IO.File;
using System.Text;
using Android.Net;
using System.IO;
using IOException = System.IO.IOException;
using Exception = System.Exception;
using Logger = EvviRel.AppBase.Log.Logger;
using RuntimeException = Java.Lang.RuntimeException;
using StringBuilder = System.Text.StringBuilder;

namespace EvviRel.PlatformAndroid
{
    public class AFileService : IFileSystemService
    {
        /// <summary>
        /// Set once by the constructor; the protected setter lets a subclass point all temp
        /// operations elsewhere.
        /// </summary>
        public string TempDir { get; protected set; }

        public AFileService()
        {
            // Needs AApplication.Instance to exist at construction time. The folder is not created
            // here; the tmp methods create it when they first need it.
            TempDir = System.IO.Path.Combine(AApplication.Instance.FilesDir.AbsolutePath, "temp");
        }

        public List<string> GetTraceFileNames()
        {
            // Dumping logcat first means traceLogcat.log is current and appears in the returned
            // list, which is sorted by full path.
            dumpLogCat();
            return new File(NLogAppender.LogFileDir).ListFiles().Select(f => f.AbsolutePath).ToList().OrderBy(f => f).ToList();
        }

        public void dumpLogCat()
        {
            try
            {
                var outputFile = new File(NLogAppender.LogFileDir, @"traceLogcat.log");
                Logger.info(@"write logcat to : " + outputFile.AbsolutePath);
                // Deleting and recreating the file makes it start empty, so the dump does not mix
                // with output from an earlier run.
                if (outputFile.Exists())
                    outputFile.Delete();

                outputFile.CreateNewFile();

                // -d dumps the current log buffer and exits, and -f writes it to the given file
                // instead of stdout.
                var command = @"logcat -d -f " + outputFile.AbsolutePath;

                var logcat = Runtime.GetRuntime().Exec(command);
                // WaitFor blocks until logcat exits, so the file is complete before the caller
                // lists or reads it. Only Java RuntimeException is caught; other exceptions
                // propagate.
                if (logcat != null)
                    logcat.WaitFor();
            }
            catch (RuntimeException ex)
            {
                Logger.error(ex);
            }
        }

        public bool FileExists(string path)
        {
            using (var f = new File(path))
            {
                return f.Exists();
            }
        }

        public long FileSize(string name)
        {
            using (var f = new File(name))
            {
                return f.Length();
            }
        }

        public byte[] ReadFile(string name)
        {
            try
            {
                using (var f = new File(name))
                using (var fi = new Java.IO.FileInputStream(name))
                {
                    // The buffer is sized from the file length at call time. Any Java exception is
                    // logged and yields null, so callers must treat null as a failed read.
                    var data = new byte[f.Length()];
                    fi.Read(data);
                    return data;
                }
            }
            catch (Java.Lang.Exception ex)
            {
                Logger.error(ex);
                return null;
            }
        }

        public bool ExistsTmpFile(string name)
        {
            using (var tempdir = new File(TempDir))
            {
                // Mkdir creates only the last path segment; this works because FilesDir already
                // exists. If creation fails, an IOException is thrown instead of returning false.
                if (!tempdir.Exists() && !tempdir.Mkdir())
                    throw new IOException(@"Unable to create folder:" + tempdir);

                using (var f = new File(tempdir, name))
                {
                    return f.Exists();
                }
            }
        }

        public byte[] ReadTmpFile(string name)
        {
            using (var tempdir = new File(TempDir))
            {
                if (!tempdir.Exists() && !tempdir.Mkdir())
                    throw new IOException(@"Unable to create folder:" + tempdir);

                using (var f = new File(tempdir, name))
                {
                    // A missing file yields null rather than an empty array.
                    if (!f.Exists())
                        return null;

                    var data = new byte[f.Length()];
                    using (var fi = new Java.IO.FileInputStream(f))
                    {
                        fi.Read(data, 0, data.Length);
                        return data;
                    }
                }
            }
        }

        public bool RenameTmpFile(string oldname, string newname)
        {
            using (var tempdir = new File(TempDir))
            {
                if (!tempdir.Exists() && !tempdir.Mkdir())
                    throw new IOException(@"Unable to create folder:" + tempdir);

                using (var f = new File(tempdir, oldname))
                {
                    if (!f.Exists())
                        return false;
                    // newname is taken as given and is not placed inside TempDir. The result is
                    // RenameTo's own success flag.
                    var n = new File(newname);
                    return f.RenameTo(n);
                }
            }
        }

        public void WriteTpmFile(string name, byte[] body, string path = null)
        {
            using (var tempdir = new File(TempDir))
            {
                if (!tempdir.Exists() && !tempdir.Mkdir())
                    throw new IOException(@"Unable to create folder:" + tempdir);

                using (var f = new File(tempdir, name))
                {
                    // append is false, so an existing file with the same name is truncated and
                    // overwritten.
                    using (var fi = new FileOutputStream(f, false))
                    {
                        fi.Write(body);
                        fi.Close();
                    }
                }
            }
        }

        /// <summary>
        /// This only composes the path; it neither checks for the file nor creates the folder.
        /// </summary>
        public string GetFullTempPath(string name)
        {
            return System.IO.Path.Combine(TempDir, name);
        }

        public MOTFileInfo CreateTmpFile(string name)
        {
            // name may contain subfolders. An existing file is deleted first; otherwise Mkdirs
            // creates the whole missing parent chain.
            var n = System.IO.Path.Combine(TempDir, name);
            var f = new File(n);
            if (f.Exists())
                f.Delete();
            else
            {
                var dir = new File(System.IO.Path.GetDirectoryName(n));
                if (!dir.Exists() && !dir.Mkdirs())
                    throw new IOException(@"Unable to create folder:" + dir);
            }

            // The returned stream is open, and the caller owns it and must dispose it. Length is 0
            // because FileMode.Create starts an empty file.
            var s = new FileStream(f.AbsolutePath, FileMode.Create);
            return new MOTFileInfo
            {
                Stream = s,
                Name = System.IO.Path.GetFileName(n),
                Path = f.AbsolutePath,
                Length = 0
            };
        }

        public void RemoveTmpFile(string name)
        {
            RemoveFile(System.IO.Path.Combine(TempDir, name));
        }

        public void RemoveFile(string path)
        {
            var f = new File(path);
            if (!f.Exists())
                return;

            // Directories go through System.IO with recursive set, because Java's Delete removes
            // only empty folders.
            if (f.IsDirectory)
                System.IO.Directory.Delete(path, true);
            else
                f.Delete();
        }

        public void OpenFile(string name, byte[] body, string path = null)
        {
            using (var tempdir = new File(TempDir))
            {
                // Java Delete leaves a folder that still holds files in place; the next check
                // recreates the folder only if it is actually gone.
                if (tempdir.Exists())
                    tempdir.Delete();

                if (!tempdir.Exists() && !tempdir.Mkdir())
                    throw new IOException(@"Unable to create folder:" + tempdir);

                // Strips the temp path prefix so a full temp path also works. For example,
                // "<TempDir>/a.pdf" becomes "/a.pdf", which File(tempdir, ...) resolves to
                // tempdir/a.pdf.
                name = name.Replace(tempdir.AbsolutePath, "");
                using (var f = new File(tempdir, name))
                {
                    using (var fi = new FileOutputStream(f, false))
                    {
                        fi.Write(body);
                    }

                    openFileInBrowser(f);
                }
            }
        }

        public void openFileInBrowser(File f)
        {
            try
            {
                // The authority is the package name plus ".fileprovider"; it must match a
                // FileProvider declared by the app.
                var fileUri = FileProvider.GetUriForFile(MainActivity.Instance, MainActivity.Context.PackageName + ".fileprovider", f);

                var name = f.Name;
                var intent = new Intent(Intent.ActionView);
                var mime = @"text/plain";
                // The extension is the text after the last dot. Because of the IndexOf > 0 test,
                // names without a dot, or with only a leading dot, keep text/plain. For example,
                // "Report.PDF" gives "pdf", which is lowercased for the MimeTypeMap lookup.
                var fileExtension = name.Substring(name.LastIndexOf('.') + 1);
                if (name.IndexOf(@".") > 0)
                {
                    // If MimeTypeMap has no entry, MimeType.FromFileName is tried. If both return
                    // null, the user sees a translated message and no activity is started.
                    mime = MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExtension.ToLowerInvariant()) ?? MimeType.FromFileName(name);
                    if (mime == null)
                    {
                        var msg = MApplication.Translate(@"MT_001039_NO_DEFAULT_APP", @"There is no default app, that supports files of type *.{0}.", fileExtension);
                        MApplication.Instance.ShowMessage(MApplication.Translate(@"Error", @"Error"), msg, MessageType.Error);
                        return;
                    }
                }

                intent.SetDataAndType(fileUri, mime);
                // These flags let the receiving app read and write the content URI without holding
                // storage permissions.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission
                                | ActivityFlags.GrantWriteUriPermission);
                MainActivity.Instance.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Logger.error(ex);
                MApplication.Instance.ShowMessage(@"Error", ex.Message, MessageType.Error);
            }
        }

        public void RemoveAllAttachmentTempFiles()
        {
            using (var file = new File(TempDir))
            {
                if (!file.Exists())
                    return;
                if (!file.IsDirectory)
                    return;

                // Only the direct entries of TempDir are deleted, one by one; a subfolder that
                // still holds files is left in place by Java's Delete.
                var files = file.List();
                for (var i = 0; i < files.Length; i++)
                    new File(file, files[i]).Delete();
            }
        }

        public void RemoveTaskAttachmentTempFiles(int taskId, int taskClassId)
        {
            using (var file = new File(TempDir))
            {
                if (!file.Exists())
                    return;
                if (!file.IsDirectory)
                    return;

                var files = file.List();
                for (var i = 0; i < files.Length; i++)
                {
                    // A plain substring test. For example, taskId 5 and taskClassId 12 select
                    // every name containing "-5-12".
                    if (!files[i].Contains(@"-" + taskId.ToString() + @"-" + taskClassId.ToString()))
                        continue;
                    new File(file, files[i]).Delete();
                }
            }
        }

        public string buildtempFilename(long ownerId, int ownerCid, long id, string attachmentName, string attachmentExtension, int versionNr = 0)
        {
            // The name is passed through StringUtils.GetValidFileName before formatting. A leading
            // dot on the extension is dropped, so ".pdf" and "pdf" both give "1-2-3-report.pdf"
            // for ids 1, 2 and 3.
            attachmentName = StringUtils.GetValidFileName(attachmentName);
            if (!attachmentExtension.IsNullOrEmpty())
            {
                return string.Format(@"{0}-{1}-{2}-{3}.{4}", ownerId, ownerCid, id, attachmentName, (attachmentExtension.StartsWith(".") ? attachmentExtension.Remove(0, 1) : attachmentExtension));
            }

            return string.Format(@"{0}-{1}-{2}-{3}", ownerId, ownerCid, id, attachmentName);
        }

        public string GetAppStorageUsage()
        {
            var result = new StringBuilder();
            showMemoryUsed(result,
                ((Context)AApplication.Instance).FilesDir.AbsolutePath,
                @"");
            return result.ToString();
        }

        /// <summary>
        /// Recursive walk. A file reports its size in MB to two decimals (1572864 bytes gives
        /// 1.50). A directory reports its entry count, then recurses with a longer indent. The
        /// verbatim @"\t " is a literal backslash and t, not a tab.
        /// </summary>
        private void showMemoryUsed(StringBuilder builder, string path, string indent = @"")
        {
            var file = new File(path);
            if (!file.IsDirectory)
            {
                builder.AppendLine(string.Format(@"{0}[ {1} ]{2} MB", indent, file.Name,
                    (file.Length() / 1024.0 / 1024.0).ToString(@"n2")));

                return;
            }

            var filesCount = file.List();
            builder.AppendLine(string.Format(@"{0}[ {1} ]{2} files", indent, file.Name, filesCount.Count()));

            foreach (var subPath in file.List().Select(m => System.IO.Path.Combine(path, m)))
                showMemoryUsed(builder, subPath, indent + @"\t ");
        }

        public void RenameFile(string old, string newz)
        {
            // The target is deleted before the source is checked, so a missing source still
            // removes an existing newz.
            if (System.IO.File.Exists(newz))
                System.IO.File.Delete(newz);

            if (!System.IO.File.Exists(old))
                return;
            System.IO.File.Move(old, newz);
        }

        public void OpenFolder(string folderPath)
        {

        }
    }
}
