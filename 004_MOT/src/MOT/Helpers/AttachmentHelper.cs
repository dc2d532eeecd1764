/*
 * Turns files picked on the device, and photos taken with the camera, into MAttachment objects,
 * and moves their bodies between the device's temporary file area and the server. The picker and
 * camera callbacks check extension, name and size, build the attachment with CreateAttachment, can
 * stamp the last GPS position and make a thumbnail, then hand the result to the caller's delegate.
 * Uploads go through ExecStoreTempAttachAsync, which may shrink images to the limit held in a
 * static field, and SaveAttachmentOnServer then stores a clone without a body. Viewing reads the
 * local temp file named by GetAttachmentTmpFileName first and falls back to a download over a
 * query stream, confirmed unless the caller says otherwise. AttachmentUtils uses the same
 * local-then-remote lookup for image viewers through the shared Instance.
 */
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.QueryStream;
using MOT.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MOT.Communication;
using EvviRel.AppBase;

namespace MOT.Helpers
{
    /// <summary>
    /// Reached through Instance. The class has no instance fields and its size limit is static, so
    /// every caller sees the same limit.
    /// </summary>
    public class AttachmentHelper
    {
        /// <summary>
        /// Name returned by CheckFileName when the list is empty. The numbered variants there are
        /// built from a separate "photo_" literal.
        /// </summary>
        public const string TAKE_PHOTO_PREFIX = "photo";

        private static AttachmentHelper AttachmentHelperInstance;
        /// <summary>
        /// Image upload limit in kilobytes: ExecStoreTempAttachAsync multiplies it by 1024. The
        /// default int.MaxValue means images are sent uncompressed.
        /// </summary>
        private static int _AttachmentPictureMaxSize = int.MaxValue;
        /*Parameters*/
        private const string RESOLUTION_PHOTO_MAX_SIZE_LOW = "RESOLUTION_PHOTO_MAX_SIZE_LOW";
        private const string RESOLUTION_PHOTO_MAX_SIZE_MEDIUM = "RESOLUTION_PHOTO_MAX_SIZE_MEDIUM";
        private const string RESOLUTION_PHOTO_MAX_SIZE_HIGH = "RESOLUTION_PHOTO_MAX_SIZE_HIGH";

        #region Constructors

        protected AttachmentHelper()
        {
        }
        /// <summary>
        /// Created on first access, without a lock. The getter always constructs the base
        /// AttachmentHelper type, so this property never yields a subclass.
        /// </summary>
        public static AttachmentHelper Instance
        {
            get
            {
                if (AttachmentHelperInstance == null)
                {
                    AttachmentHelperInstance = new AttachmentHelper();
                }
                return AttachmentHelperInstance;
            }
        }
        #endregion

        #region method

        /// <summary>
        /// Any value other than int.MaxValue turns on image compression in
        /// ExecStoreTempAttachAsync. Passing int.MaxValue turns it off again.
        /// </summary>
        public void SetMaxPictureAttachmentSize(int maxSize)
        {
            _AttachmentPictureMaxSize = maxSize;
        }
        public int GetMaxPictureAttachmentSize()
        {
            return _AttachmentPictureMaxSize;
        }

        /// <summary>
        /// Opens the platform file picker and routes its result through OnFileChosen, which calls
        /// handleAttachment only for a file that passes the checks and loads. When geoLocate is set
        /// and UpdateGeoPosition returns true, the method returns before the picker opens.
        /// </summary>
        public void FromFile(Action<MAttachment> handleAttachment, bool createThumb = false, bool geoLocate = false, FileType fileType = FileType.Any, List<string> allowExtension = null)
        {

            if (geoLocate && MLApplication.MLInstance.Platform.GPSLocator.UpdateGeoPosition())
            {
                return;
            }

            MApplication.Instance.Platform.ChooseFile(new MEventHandler(null,
             (MEvent ev, EventResult d) =>
             {
                 return OnFileChosen(ev, handleAttachment, createThumb, geoLocate, allowExtension);
             }
             ), fileType);
        }
        /// <summary>
        /// Multi-file form of FromFile: the picker result goes through OnFilesChosen, and the
        /// delegate gets a single list. That list can be empty when no file loads.
        /// </summary>
        public void FromFiles(Action<List<MAttachment>> handleAttachments, bool createThumb = false, bool geoLocate = false, FileType fileType = FileType.Any, List<string> allowExtension = null)
        {
            if (geoLocate && MLApplication.MLInstance.Platform.GPSLocator.UpdateGeoPosition())
            {
                return;
            }

            MApplication.Instance.Platform.ChooseFiles(new MEventHandler(null,
            (MEvent ev, EventResult d) =>
            {
                return OnFilesChosen(ev, handleAttachments, createThumb, geoLocate, allowExtension);

            }
            ), fileType);
        }
        public EventResult OnFilesChosen(MEvent ev, Action<List<MAttachment>> handleAttachments, bool createThumb = true, bool geoLocate = false, List<string> allowExtension = null)
        {
            // The platform may report either a list or a single PlatformFile. A single file is
            // wrapped in a list, and any other result yields an empty list.
            var files = (ev.Additional as List<PlatformFile>);
            if (files == null)
            {
                var f= ev.Additional as PlatformFile;
                files = new List<PlatformFile>();
                if(f!= null)
                {
                    files.Add(f);
                }
            }
            // The check is all-or-nothing: the loop stops at the first file whose lowercased name
            // ends with none of the allowed suffixes, or whose name FileHelper.CheckFileName
            // rejects, and the whole batch is cancelled. With an empty file list, found stays
            // false, so the extension warning is shown. The file name check runs only when an
            // extension list is given.
            if (!allowExtension.IsNullOrEmpty())
            {
                bool found = false;
                bool invvalidFileName = false;
                foreach (var file in files)
                {
                    found = allowExtension.Find(e => file.Name.ToLower().EndsWith(e)) != null;
                    if (!found) break;
                    invvalidFileName = !FileHelper.CheckFileName(file.Name);
                    if (invvalidFileName) break;
                }
                if (!found)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("Attachment_ExtensionNotAllowed", "Zulässige Dateitypen sind {0}", String.Join(", ", allowExtension.ToArray())), MessageType.Warn);
                    return EventResult.Canceled();
                }
                if (invvalidFileName)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("Attachment_FilenameNotAllowed", "File name not allowed"), MessageType.Warn);
                    return EventResult.Canceled();
                }
            }
            // Files that CreateAttByMemoryStream cannot load are dropped. It has already posted
            // its own warning, so the delegate simply receives the rest.
            var attachments = new List<MAttachment>();
            foreach (var file in files)
            {
                var att = CreateAttByMemoryStream(file, createThumb, geoLocate);
                if (att != null)
                {
                    attachments.Add(att);
                    // else... showmesage already done
                }
            }
            handleAttachments(attachments);
            // Every path returns EventResult.Canceled(), the success path included. The
            // attachments reach the caller only through the delegate.
            return EventResult.Canceled();
        }
        public EventResult OnFileChosen(MEvent ev, Action<MAttachment> handleAttachment, bool createThumb = true, bool geoLocate = false, List<string> allowExtension = null)
        {
            // A list result contributes only its first file.
            var file = ev.Additional as PlatformFile;
            if (file == null)
            {
                var files = (ev.Additional as List<PlatformFile>);
                if (files != null && files.Any())
                {
                    file = files.First();
                }
            }
            // Here the file name check below runs whether or not an extension list is given. A
            // null file, from an empty or unrecognised result, skips every step, and the delegate
            // is not called.
            if (file != null && !allowExtension.IsNullOrEmpty() && allowExtension.Find(e => file.Name.ToLower().EndsWith(e)) == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("Attachment_ExtensionNotAllowed", "Zulässige Dateitypen sind {0}", String.Join(", ", allowExtension.ToArray())), MessageType.Warn);
                return EventResult.Canceled();
            }

            if (file != null)
            {
                if (!FileHelper.CheckFileName(file.Name))
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("Attachment_FilenameNotAllowed", "File name not allowed"), MessageType.Warn);
                    return EventResult.Canceled();
                }
                var att = CreateAttByMemoryStream(file, createThumb, geoLocate);
                if (att != null)
                {
                    handleAttachment(att);
                    // else... showmesage already done
                }
            }

            return EventResult.Canceled();
        }
        /// <summary>
        /// Reads the picked file fully into memory and builds an attachment from it. On failure it
        /// returns null after posting a warning through PostponeExecuteInUI.
        /// </summary>
        private MAttachment CreateAttByMemoryStream(PlatformFile file, bool createThumb, bool geoLocate)
        {
            if (file == null)
            {
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                          MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                          MApplication.Translate("Attachment_ErrorFindingSelectedFile", "Could not load selected file"), MessageType.Warn));
                return null;
            }
            var stm = file.Stream;
            using (var memoryStream = new MemoryStream())
            {

                int mbLimit = 0;
                // The limit comes from the UPLOADABLE_FILE_MAX_SIZE_MB parameter. It falls back to
                // 5 when the parameter is missing or not an integer, which gives 5 * 1024 * 1024 =
                // 5,242,880 bytes.
                if (!Int32.TryParse(ParametersStorage.Instance.Get("UPLOADABLE_FILE_MAX_SIZE_MB"), out mbLimit))
                {
                    mbLimit = 5;
                }

                // A reported size of zero or less skips the check, and the stream is then read
                // whatever its length.
                if (file.Size > 0 && file.Size > (mbLimit * 1024 * 1024))
                {
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("Attachment_FileSizeError", "File size exceeds {0}MB", mbLimit), MessageType.Warn));
                    return null;
                }

                // The source stream is copied from its current position, and the resulting byte
                // array becomes the attachment body.
                stm.CopyTo(memoryStream);
                byte[] bytes = memoryStream.ToArray();
                var att = CreateAttachment(file.Name, bytes);
                // Uses the last fix held by GPSLocator; no new position is requested here.
                if (geoLocate)
                {
                    var pos = MApplication.Instance.Platform.GPSLocator.LastPosition;
                    att.Latitude = pos.Latitude;
                    att.Longitude = pos.Longitude;
                }

                if (createThumb)
                {
                    ComputeThumbnail(att);
                }
                // The platform file is disposed once its bytes have been copied into the
                // attachment.
                file.Dispose();
                return att;
            }
        }
        /// <summary>
        /// Fills ThumbBody only for image extensions, by having the platform compress the full body
        /// with the fixed limit 256000 as its third argument. The extension is lowercased before
        /// the MimeType check. Other types are only logged and keep their current ThumbBody.
        /// </summary>
        public void ComputeThumbnail(MAttachment att)
        {
            if (MimeType.IsImageFile(att.FileExtension.ToLower()))
            {
                using (var memoryStreamIn = new MemoryStream(att.Body))
                {
                    using (var memoryStreamOut = new MemoryStream())
                    {
                        //let the library resize the image
                        MLApplication.MLInstance.Platform.CompressImage(memoryStreamIn, memoryStreamOut, 256000);
                        att.ThumbBody = memoryStreamOut.ToArray();
                    }
                }
            }
            else
            {
                Logger.warn("thumbnails for {0} not supported", att.FileExtension);
            }
        }

        /// <summary>
        /// Camera form of FromFile: the same GPS early return, then CapturePhoto with maxSizeKb
        /// passed on, and OnPhotoTaken builds the attachment.
        /// </summary>
        public virtual void TakePhoto(Action<MAttachment> handleAttachment, int maxSizeKb = 0, bool geoLocate = false, string name = null)
        {
            if (geoLocate && MLApplication.MLInstance.Platform.GPSLocator.UpdateGeoPosition())
            {
                return;
            }

            MLApplication.MLInstance.Platform.CapturePhoto(new MEventHandler(
             (MEvent ev) =>
             {
                 return OnPhotoTaken(ev, handleAttachment, geoLocate, name);
             }),
             maxSizeKb
             );
        }

        /// <summary>
        /// Builds the local temp path from the owner ids, attachment id, version and a base name
        /// without its extension. Filename wins over Name. Example: Filename "report.pdf" with no
        /// FileExtension sets FileExtension to "pdf" (no dot), n ends with it, and the base name
        /// becomes "report". With ".pdf" from CreateAttachment, the base name is also "report".
        /// FileExtension is written back onto the attachment.
        /// </summary>
        public string GetAttachmentTmpFileName(MAttachment a)
        {
            Logger.info("Showing file explorer");
            var n = a.Filename ?? a.Name ?? string.Empty;
            var idx = n.LastIndexOf('.');
            if (string.IsNullOrEmpty(a.FileExtension) && idx >= 0)
            {
                a.FileExtension = n.Substring(idx + 1);
            }
            if (!Extentions.IsNullOrEmpty(a.FileExtension) && n.EndsWith(a.FileExtension))
            {
                n = n.Substring(0, idx);
            }

            return MApplication.Instance.Platform.FileSystemService.buildtempFilename(a.OwnerId, a.OwnerCid, a.Id, n, a.FileExtension, a.VersionNr);
        }

        /// <summary>
        /// Valid json from js bridge: { data: 'base64', thumb: 'base64'}
        /// </summary>
        protected EventResult OnPhotoTaken(MEvent ev, Action<MAttachment> handleAttachment, bool geoLocate, string name = null)
        {

            // Any result other than a dictionary ends here without calling the delegate.
            var dic = ev.Additional as Dictionary<string, object>;
            if (dic == null)
            {
                return EventResult.Canceled();
            }
            object co;
            // Missing keys, or values that are not byte arrays, become null. A null thumb is
            // computed below. The data array goes straight to CreateAttachment, which reads its
            // Length.
            dic.TryGetValue("data", out co);
            object cot;
            dic.TryGetValue("thumb", out cot);
            // Given a name, the file is that name plus ".jpg". Otherwise it is "photo_" followed
            // by DateTime.Now.Ticks and ".jpg".
            string fileName = (name ?? "photo_" + DateTime.Now.Ticks) + ".jpg";
            MAttachment att = CreateAttachment(fileName, co as byte[], cot as byte[]);
            if (geoLocate)
            {
                var pos = MApplication.Instance.Platform.GPSLocator.LastPosition;
                att.Latitude = pos.Latitude;
                att.Longitude = pos.Longitude;
            }

            if (att.ThumbBody == null || att.ThumbBody.Length == 0)
                ComputeThumbnail(att);

            handleAttachment(att);
            return EventResult.Canceled();
        }
        /// <summary>
        /// Builds a new attachment with a generated client id, the current user and time, and Size
        /// taken from body.Length, so body must not be null. TempAttachClientId gets the same id,
        /// so ExecStoreTempAttachAsync reuses it instead of generating another.
        /// </summary>
        public MAttachment CreateAttachment(string filename, byte[] body, byte[] thumb = null)
        {
            int length = body.Length;
            string extension = "";
            string name = "";
            SplitNameAndExt(filename, ref name, ref extension);

            MAttachment att = new MAttachment
            {
                Id = ClientId.Generate(),
                Body = body,
                CreateUser = MLApplication.MLInstance.Preferences.Username,
                CreateDate = DateTime.Now,
                ThumbBody = thumb,
                Filename = filename,
                Name = name,
                Size = length,
                FileExtension = extension
            };
            att.TempAttachClientId = att.Id;
            return att;
        }
        /// <summary>
        /// Splits at the last dot, and the extension keeps its dot. Example: "scan.v2.pdf" gives
        /// name "scan.v2" and extension ".pdf". With no dot, or a dot only at position 0 as in
        /// ".env", the whole string becomes the name, and the extension argument keeps the value
        /// the caller passed.
        /// </summary>
        public static void SplitNameAndExt(string filename, ref string name, ref string fileextesion)
        {
            var fileNameext = filename;
            int index = fileNameext.LastIndexOf('.');
            if (index <= 0)
            {
                name = fileNameext;
                return;
            }
            name = fileNameext.Substring(0, index); //Filename without Extension
            fileextesion = fileNameext.Substring(index); //FileExtension without Name
        }

        /// <summary>
        /// Throws when the body is empty. The temp upload runs first because it may replace att.Id
        /// and TempAttachClientId, and the clone taken afterwards must carry those ids.
        /// </summary>
        public void SaveAttachmentOnServer<T>(T resultHandler, MAttachment att, bool setOwner, int taskId = 0, bool? syncWithEis = null) where T : IAsyncResultHandler<MAttachment>, new()
        {
            if (att.Body == null || att.Body.Length == 0)
                throw new Exception("SaveAttachmentOnServer: Attachment has no body");

            ExecStoreTempAttachAsync(att, att.Body);

            // cloning the attachment without the body
            var body = att.Body;
            var thumbBody = att.ThumbBody;
            // Both bodies are detached only while cloning, so the clone is taken without them and
            // att gets both back right after.
            att.Body = null;
            att.ThumbBody = null;
            var clone = Cloner.Clone(att);
            att.Body = body;
            att.ThumbBody = thumbBody;
            // Without setOwner, the temp attachment is still uploaded, but
            // MonoService.StoreAttachment is not called.
            if (setOwner)
            {
                MLApplication.MLInstance.MonoService.StoreAttachment(resultHandler, taskId, clone, syncWithEis);
            }
        }

        protected virtual void StoreAttachment<T>(T resultHandler, int taskId, bool? syncWithEis, MAttachment clone) where T : IAsyncResultHandler<MAttachment>, new()
        {
            MLApplication.MLInstance.MonoService.StoreAttachment(resultHandler, taskId, clone, syncWithEis);
        }

        /// <summary>
        /// Writes the full body to the local temp file, then uploads it as a temp attachment. The
        /// clone is made without a body and then given the original array, so the file write works
        /// on a separate object. A failed write is logged, and the upload still goes ahead.
        /// </summary>
        public void SaveTmpAttachmentOnServer<T>(T resultHandler, MAttachment att) where T : IAsyncResultHandler<MAttachment>, new()
        {
            if (att.Body == null || att.Body.Length == 0)
                throw new Exception("Attachment has no body");

            var body = att.Body;

            att.Body = null;
            var clone = Cloner.Clone(att);
            att.Body = body;
            clone.Body = body;


            // moved on file system
            try
            {
                SaveAttachmentOnFileSystem(clone);
            }
            catch (Exception e)
            {
                Logger.error("Cannot save the attachment, please check the name of the attachment");
                Logger.error(e);
            }
            ExecStoreTempAttachAsync(att, body);
        }

        /// <summary>
        /// Uploads body as an MTempAttachment without waiting; the reply goes to a
        /// NullResultHandler. Compression applies only when SetMaxPictureAttachmentSize has set a
        /// limit and the extension is an image type. It replaces only the local body variable,
        /// never att.Body.
        /// </summary>
        public void ExecStoreTempAttachAsync(MAttachment att, byte[] body)
        {
            if (GetMaxPictureAttachmentSize() != Int32.MaxValue)
            {
                if (MimeType.IsImageFile(att.FileExtension))
                {
                    using (var memoryStreamIn = new MemoryStream(body))
                    {
                        using (var memoryStreamOut = new MemoryStream())
                        {
                            Logger.info(this + ".Compressioning image: max size allowed " + GetMaxPictureAttachmentSize() + " KB vs bodyLength: " + body.Length / 1024 + " KB");
                            // Example: a limit of 1024 passes 1024 * 1024 = 1,048,576 as the
                            // target.
                            MLApplication.MLInstance.Platform.CompressImage(memoryStreamIn, memoryStreamOut, GetMaxPictureAttachmentSize() * 1024);
                            body = memoryStreamOut.ToArray();
                            Logger.info(this + ".Compressed image: " + body.Length / 1024 + " KB");
                        }
                    }
                }
                else
                {
                    Logger.warn("Compression for {0} not supported", att.FileExtension);
                }
            }

            var tempAtt = new MTempAttachment();
            // An existing TempAttachClientId is reused; otherwise a fresh id is generated. Both
            // TempAttachClientId and Id on att are then overwritten with it, so callers see the
            // upload id afterwards.
            tempAtt.ClientId = att.TempAttachClientId ?? ClientId.Generate();
            tempAtt.Body = body;
            tempAtt.Name = att.Name;
            tempAtt.Filename = att.Filename;
            att.TempAttachClientId = (int)tempAtt.ClientId;
            att.Id = (int)tempAtt.ClientId;
            MLApplication.MLInstance.MainCommunicationManager.StoreTmpAttachAsynch<object>(new NullResultHandler(), 120, tempAtt);
            // The logged size is the length of att.Body when it is present, so after compression
            // it shows the size before compression.
            Logger.info(this + ".ExecStoreTempAttachAsync Stored temporary attachment to server. Size: " + (att.Body == null ? tempAtt.Body?.Length : att.Body.Length) + " ClientId: " + att.TempAttachClientId + " Name: " + att.Name);
        }

        public void SaveAttachmentOnFileSystem(MAttachment att)
        {
            // Uses the same name as the loaders below, so a body written here is the one
            // ShowAttachment and GetImage find.
            MApplication.Instance.Platform.FileSystemService.WriteTpmFile(GetAttachmentTmpFileName(att), att.Body);
        }

        public void RenameAttachmentOnFileSystem(MAttachment old, MAttachment newz)
        {
            // Both names come from GetAttachmentTmpFileName, which may set FileExtension on either
            // attachment.
            var oldAttachmentFileName = GetAttachmentTmpFileName(old);
            var newAttachmentFileName = GetAttachmentTmpFileName(newz);

            MApplication.Instance.Platform.FileSystemService.RenameFile(oldAttachmentFileName, newAttachmentFileName);
        }

        public byte[] LoadAttachmentBodyFromFileSystem(string filename)
        {
            return MApplication.Instance.Platform.FileSystemService.ReadTmpFile(filename);
        }

        public byte[] LoadAttachmentBodyFromFileSystem(MAttachment a)
        {
            // URL attachments have no local body and throw here. ShowAttachment handles that type
            // before it calls this method.
            if (a.AttachmentType == AttachmentType.URL)
                throw new Exception("Url attachment, load in browser");

            var attachmentFileName = GetAttachmentTmpFileName(a);

            return MApplication.Instance.Platform.FileSystemService.ReadTmpFile(attachmentFileName);
        }

        public void RemoveAttachmentFileFromFileSystem(MAttachment att)
        {
            // Passes att.Filename to RemoveFile as it stands, not the name from
            // GetAttachmentTmpFileName.
            MApplication.Instance.Platform.FileSystemService.RemoveFile(att.Filename);
        }
        /// <summary>
        /// Downloads the body through RemoteAttachmentCall after showing a progress message. When
        /// the attachment has no extension, the first character after the first comma of the
        /// downloaded BodyBase64 picks one: '/' gives .jpg, 'i' .png, 'R' .gif, 'U' .webp. Any
        /// other character leaves FileExtension null.
        /// </summary>
        public byte[] LoadAttachmentBodyRemote(MAttachment a, CancellationToken? ct = null)
        {
            if (a.AttachmentType == AttachmentType.URL)
                throw new Exception("Url attachment, load in browser");

            MAttachment u = null;
            var msg = MApplication.Translate("AttachmentDownload_InProgress", "Downloading attachment...");
            MApplication.Instance.Platform.SetProgressMessage(msg);
            u = RemoteAttachmentCall(a, ct);
            byte[] retVal = u?.Body;
            if (a.FileExtension == null && u != null)
            {
                // compute extension from base64 header
                int idx = u.BodyBase64.IndexOf(",");
                if (idx > 0)
                {
                    var c = u.BodyBase64[idx + 1];
                    switch (c)
                    {
                        case '/':
                            a.FileExtension = ".jpg";
                            break;
                        case 'i':
                            a.FileExtension = ".png";
                            break;
                        case 'R':
                            a.FileExtension = ".gif";
                            break;
                        case 'U':
                            a.FileExtension = ".webp";
                            break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Fills a.Body by streaming the download into memory, then returns the same object. Both
        /// query stream ids must be set; otherwise a translated exception is thrown, which
        /// DownloadAttachment logs and shows.
        /// </summary>
        public virtual MAttachment RemoteAttachmentCall(MAttachment a, CancellationToken? ct = null)
        {
            // major id should be client query stream id.
            // so, override this method on IOC in order to invoke mobile api
            // and create a specif attachment class
            if (a.ClientQueryStreamCid > 0 && a.CLIENTQUERYSTREAMHID != null)
            {
                using (var m = new MemoryStream())
                {
                    QueryStream qs = new QueryStream();
                    var userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
                    string selectedServer = MLApplication.MLInstance.Preferences.SelectedServerAddress;
                    var msg = MApplication.Translate("AttachmentDownload_InProgress", "Downloading attachment...");

                    // iter is raised before each use, so the first callback sees 2. With a known
                    // total, e.g. 512 of 2048, the message shows 25%. Without one it shows 100 -
                    // 200 / iter: 0% at iter 2, 34% at 3, 50% at 4, rising to 100 once iter passes
                    // 200.
                    int iter = 1;

                    qs.Download(m, a.Id, a.ClientQueryStreamCid, a.CLIENTQUERYSTREAMHID, selectedServer,
                        userInfo.Username, userInfo.Profile, userInfo.SessionToken, (progress, total) =>
                        {
                            iter++;
                            int perc = total > 0
                                ? (int)(100 * progress / total)
                                : 100 - (200 / iter);
                            MApplication.Instance.SetProgressMessage(String.Format(msg + " {0}%", perc), true);
                        }, null, null, ct, null);
                    a.Body = m.ToArray();
                    return a;
                }
            }
            else
            {
                throw new Exception(MApplication.Translate("Attachment.DownloadError", "Attachment cannot be dowloaded"));
            }
        }

        /// <summary>
        /// Download by raw ids that returns the bytes instead of filling an attachment. Invalid ids
        /// return null before QueryStream is used. Size limits, the preview flag and cancellation
        /// go straight to Download, and progress is passed on only when a callback is given.
        /// </summary>
        public virtual byte[] LoadRemoteAttachment(long id, int cid, string hid, CancellationToken? ct = null,
            int? maxWidth = null, int? maxHeight = null, bool? preview = null, Action<long, long> progress = null)
        {
            if (id <= 0 || cid <= 0 || String.IsNullOrEmpty(hid))
                return null;
            using (var m = new MemoryStream())
            {
                QueryStream qs = new QueryStream();
                var userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
                string selectedServer = MLApplication.MLInstance.Preferences.SelectedServerAddress;
                qs.Download(m, id, cid, hid, selectedServer,
                    userInfo.Username, userInfo.Profile, userInfo.SessionToken, (partial, total) =>
                    {
                        if (progress != null)
                            progress(partial, total);
                    }, maxWidth, maxHeight, ct, preview);
                return m.ToArray();
            }
        }

        /// <summary>
        /// URLs open in the browser after a confirmation. Otherwise the local temp file is opened
        /// when it exists, and failing that a download starts. remoteLoad false stops after the
        /// local lookup with a not-found message; true downloads without asking; null asks first,
        /// inside DownloadAttachment.
        /// </summary>
        public virtual void ShowAttachment(MAttachment a, bool? remoteLoad = null, Action<MAttachment> onLoadAttachRemoteDone = null, string path = null)
        {
            if (a.AttachmentType == AttachmentType.URL)
            {
                MEventHandler openUrlConfirmed = new MEventHandler((ev) =>
                {
                    MApplication.Instance.Platform.OpenUrlInBrowser(a.PathURL);
                    return EventResult.OK();
                });
                MEventHandler openUrlNotConfirmed = new MEventHandler();
                MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), MApplication.Translate("MLAttachmentViewModel_ConfirmAttachmentOpen", "Open attachment?"), openUrlConfirmed, openUrlNotConfirmed);
                return;
            }
            var attachmentFileName = GetAttachmentTmpFileName(a);

            var co = LoadAttachmentBodyFromFileSystem(a);
            if (co != null)
            {
                MApplication.Instance.Platform.FileSystemService.OpenFile(attachmentFileName, co, path);
                return;
            }
            if (remoteLoad != null && remoteLoad.Value == false)
            {
                Logger.info("attachment body locally not found, do not search remote.");
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                   MApplication.Translate("AttachmentNotFound", "Attachment not found!"), MessageType.Info);
                return;
            }
            DownloadAttachment(a, remoteLoad, onLoadAttachRemoteDone, true, path);
        }
        public void DownloadAttachment(MAttachment a, bool? remoteLoad, Action<MAttachment> onLoadAttachRemoteDone, bool openFile, string path = null)
        {
            // The first delegate downloads and wraps the bytes in EventResult.OK; the second reads
            // them back from args.ResultValue. On an error the first delegate logs and shows the
            // message and returns Canceled.
            MEventHandler refHand = new MEventHandler((ev, args) =>
            {
                try
                {
                    return EventResult.OK(LoadAttachmentBodyRemote(a, ev.CancellationToken));
                }
                catch (Exception e)
                {
                    Logger.error(e);
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_ErrorDownloading", "There was a problem downloading the attachment: {0}", e.Message));
                    return EventResult.Canceled();
                }
            }, (ev, args) =>
            {
                // A null result is either a cancelled download, reported only in the log, or an
                // empty server answer, reported to the user. With bytes, openFile chooses between
                // opening the file and only writing it to the temp area. onLoadAttachRemoteDone
                // runs in both cases.
                var retVal = args.ResultValue as byte[];
                if (retVal != null)
                {
                    if (openFile)
                    {
                        MApplication.Instance.Platform.FileSystemService.OpenFile(GetAttachmentTmpFileName(a), retVal, path);
                    }
                    else
                    {
                        MApplication.Instance.Platform.FileSystemService.WriteTpmFile(GetAttachmentTmpFileName(a), retVal, path);
                    }
                    onLoadAttachRemoteDone?.Invoke(a);
                }
                else
                {
                    if (ev.CancellationToken.HasValue && ev.CancellationToken.Value.IsCancellationRequested)
                    {
                        Logger.info("attachment download cancelled");
                    }
                    else
                    {
                        Logger.info("attachment not found on server.");
                        MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                           MApplication.Translate("AttachmentNotFound", "Attachment not found!"), MessageType.Info);
                    }
                }
            })
            { Cancellable = true };
            // The connection check comes before both paths, so when offline the user gets a
            // message and no confirmation is asked.
            if (MLApplication.MLInstance.MainCommunicationManager.Status != MOT.Communication.CommunicationManager.ConnectionStatus.Online)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("AttachmentDownload_NoConnection", "No connection, download not possible at the moment"), MessageType.Warn);
                return;
            }
            if (remoteLoad != null && remoteLoad.Value)
            {
                MApplication.Instance.ExecuteEvent(refHand);
                return;
            }
            MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), MApplication.Translate("MLAttachmentViewModel_ConfirmAttachmentDownload", "Download attachment?"), refHand);
        }

        #region private Methods
        /// <summary>
        /// If name exists in the list, a progressive number is added into the filename
        /// </summary>
        /// <param name="names"></param>
        /// <returns></returns>
        internal string CheckFileName(List<string> names)
        {
            // Example: an empty list gives "photo". ["photo", "photo_1"] tries "photo_2", which is
            // free. ["photo_2", "x"] tries "photo_2", which is taken, then returns "photo_1". The
            // retry always restarts at 1, whatever the count.
            var retVal = TAKE_PHOTO_PREFIX;

            if (names.Any())
            {
                retVal = "photo_" + names.Count().ToString();

                int i = 1;
                while (names.Contains(retVal))
                {
                    retVal = "photo_" + i;
                    i++;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Picks the photo size limit for the user's PhotoResolution preference: Low and High use
        /// their own parameters, and every other value uses Medium. Missing parameters fall back to
        /// 500, the application default and 3072. A value that is present but not an integer parses
        /// to 0.
        /// </summary>
        public static int GetPhotoMaxSize()
        {

            string maxSizeLow = ParametersStorage.Instance.Get(RESOLUTION_PHOTO_MAX_SIZE_LOW) ?? 500.ToString();
            int.TryParse(maxSizeLow, out int photoResolutionLow);

            string maxSizeMedium = ParametersStorage.Instance.Get(RESOLUTION_PHOTO_MAX_SIZE_MEDIUM) ?? MLApplication.MLInstance.DefaultPhotoMediumSize.ToString();
            int.TryParse(maxSizeMedium, out int photoResolutionMedium);

            string maxSizeHigh = ParametersStorage.Instance.Get(RESOLUTION_PHOTO_MAX_SIZE_HIGH) ?? 3072.ToString();
            int.TryParse(maxSizeHigh, out int photoResolutionHigh);

            switch (MLApplication.MLInstance.Preferences.PhotoResolution)
            {
                case (int)PhotoResolutionConst.Low:
                    return photoResolutionLow;
                case (int)PhotoResolutionConst.High:
                    return photoResolutionHigh;
                default:
                    return photoResolutionMedium;
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Image loading for the attachment viewers.
    /// </summary>
    public static class AttachmentUtils
    {
        /// <summary>
        /// Gives the attachment with its full image: the body it holds, else the file kept on the
        /// device, else the server's copy (Body stays null when none is found). The body is kept on
        /// the attachment, so the next call needs no load.
        /// </summary>
        public static void GetImage(MAttachment item, Action<MAttachment> onLoaded)
        {
            if (item.Body == null)
            {
                item.Body = AttachmentHelper.Instance.LoadAttachmentBodyFromFileSystem(item);
            }
            // The server is tried only for a positive Id. For URL attachments the local load above
            // already throws, and missing query stream ids make the remote load throw, so in those
            // cases callers get an exception rather than a null Body.
            if (item.Body == null && item.Id > 0)
            {
                item.Body = AttachmentHelper.Instance.LoadAttachmentBodyRemote(item);
            }
            // onLoaded runs before the method returns, with whatever Body was found.
            onLoaded(item);
        }

        /// <summary>
        /// File name under which the thumbnail of the attachment stands in for its image.
        /// </summary>
        public static string RenameAsThumb(MAttachment item)
        {
            // The prefix goes in front of the whole string returned by buildtempFilename.
            return "thumb_" + AttachmentHelper.Instance.GetAttachmentTmpFileName(item);
        }
    }
}
