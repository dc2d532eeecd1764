/*
 * Static helpers behind the form picture control, each working on a UIPictures.AttachObj through
 * AttachmentHelper, the platform temp file service and the remote service. New pictures arrive
 * through OnPhotoTakenBack or HandleTmpAttach, which store a temporary attachment, wrap it, upload
 * it and compute its thumbnail inside a postponed action before handing it to a callback.
 * DownloadPicture tries the local temp file before a remote load, and ShowPicture opens only a
 * body already in memory. DeletePicture, DownloadPicture and ShowPicture answer a null picture
 * with a warning message. EditPicture opens a sketch dialog, and CreateAttachmentFromBase64 builds
 * an attachment from a data URL string.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Helpers;
using MOT.Communication.Datatypes.Genericattachment;

namespace MOT.ViewModel.Forms.Components.Utils
{
    public class UIPicturesHelper
    {
        /// <summary>
        /// A null picture gets a warning and nothing else. Otherwise Delete() runs whether or not
        /// the picture is local; the local case is only logged.
        /// </summary>
        public static void DeletePicture(UIPictures.AttachObj picture)
        {
            Logger.info("UIPicturesHelper.DeletePicture");

            string warnMessage = null;
            if (picture == null)
            {
                warnMessage = MApplication.Translate("Form.UIPictures.DeletedPicture.SelectPictureToDelete",
                    "Please, Select Picture To Delete");
            }

            if (warnMessage != null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warn", "Warn"), warnMessage,
                    MessageType.Info);
                return;
            }

            if (picture == null) return;
            
            if (picture.IsLocalData)
            {
                Logger.info("Picture is locally");
            }

            picture.Delete();
        }

        /// <summary>
        /// Callers check HasBody afterwards to decide on a remote load, as DownloadPicture does.
        /// The thumbnail is computed only when a body was found.
        /// </summary>
        public static void SearchPictureLocally(UIPictures.AttachObj picture)
        {
            Logger.info("UIPicturesHelper.SearchPictureLocally");
            // Body takes whatever the read returns, and HasBody below decides whether that counts
            // as found.
            picture.Body = MApplication.Instance.Platform.FileSystemService
                .ReadTmpFile(picture.FSName);

            if (!picture.HasBody)
            {
                Logger.info("UIPicturesHelper.SearchPictureLocally: NOT FOUND!");
                return;
            }

            _computeThumbnail(picture);
        }

        /// <summary>
        /// Thumbnails are computed on an MAttachment, so the picture is converted and given its
        /// body, and the resulting ThumbBodyBase64 is copied back. Body must already be set.
        /// </summary>
        private static void _computeThumbnail(UIPictures.AttachObj picture)
        {
            MAttachment attch = picture.ToAttch();
            attch.Body = picture.Body;
            AttachmentHelper.Instance.ComputeThumbnail(attch);
            picture.ThumbBodyBase64 = attch.ThumbBodyBase64;
        }

        /// <summary>
        /// A null picture or a not-yet-uploaded local picture gets a warning. A picture that
        /// already has a body returns silently. Otherwise the temp file is tried before a remote
        /// load.
        /// </summary>
        public static void DownloadPicture(UIPictures.AttachObj picture)
        {
            Logger.info("UIPicturesHelper.DownloadPicture");

            string warnMessage = null;
            if (picture == null)
            {
                warnMessage = MApplication.Translate("Form.UIPictures.DownloadPicture.SelectPictureToProceedWithDownload",
                    "Please, Select Picture To Proceed With Download");
            }
            else if (picture.IsLocalData)
            {
                warnMessage = MApplication.Translate("Form.UIPictures.DownloadPicture.PictureNotYetUploaded",
                    "Select Picture has not yet been updloaded");
            }
            else if (picture.HasBody)
            {
                Logger.info("UIPicturesHelper.DownloadPicture._downloadPicture: Body is not null -> already"
                            + " downloaded -> call ShowPicture");
                return;
            }

            if (warnMessage != null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warn", "Warn"), warnMessage,
                    MessageType.Info);
                return;
            }

            // A local hit also computes the thumbnail, so returning here leaves the picture
            // complete.
            SearchPictureLocally(picture);
            if (picture.HasBody)
            {
                return;
            }

            // download remotely
            Logger.info($"UIPicturesHelper.DownloadPicture: calling LoadAttachmentBodyRemote..");
            // Remote fallback. The body is then cached in the temp file under FSName, so a later
            // SearchPictureLocally finds it.
            picture.Body = AttachmentHelper.Instance.LoadAttachmentBodyRemote(picture.ToAttch());

            MApplication.Instance.Platform.FileSystemService.WriteTpmFile(picture.FSName, picture.Body);
            _computeThumbnail(picture);
        }

        /// <summary>
        /// Only opens a body already in memory, obtained from a download or from creation. A
        /// picture without a body is logged and returns with no warning.
        /// </summary>
        public static void ShowPicture(UIPictures.AttachObj picture)
        {
            Logger.info("UIPicturesHelper.ShowPicture..");

            string warnMessage = null;
            if (picture == null)
            {
                warnMessage = MApplication.Translate("Form.UIPictures.DownloadPicture.SelectPictureToShow",
                    "Please, Select Picture To Show");
            }
            else if (!picture.HasBody)
            {
                Logger.info($"UIPicturesHelper.ShowPicture: Body is null -> have to be downloaded!");
                return;
            }

            if (warnMessage != null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warn", "Warn"), warnMessage,
                    MessageType.Info);
                return;
            }

            MApplication.Instance.Platform.FileSystemService.OpenFile(picture.FSName, picture.Body);
        }

        /// <summary>
        /// Reads the "data" and "thumb" entries. A missing key or a value that is not a byte array
        /// leaves an empty array, so the attachment is still created.
        /// </summary>
        public static void OnPhotoTakenBack(Dictionary<string, object> dict, UIPictures uIPictures,
            Action<UIPictures.AttachObj> onDoneCallback)
        {
            byte[] data = new byte[] { };
            object dataObj;
            if (dict.TryGetValue("data", out dataObj))
            {
                if (dataObj is byte[] array) data = array;
            }

            byte[] thumb = new byte[] { };
            object thumbObj;
            if (dict.TryGetValue("thumb", out thumbObj))
            {
                if (thumbObj is byte[] array) thumb = array;
            }

            // The name is built from the current local tick count, giving tmp_<ticks>.jpg.
            string filename = "tmp_" + DateTime.Now.Ticks + ".jpg";

            HandleTmpAttach(AttachmentHelper.Instance.CreateAttachment(filename, data, thumb), uIPictures,
                onDoneCallback);
        }

        public static void HandleTmpAttach(MAttachment attach, UIPictures uIPictures,
            Action<UIPictures.AttachObj> onDoneCallback)
        {
            // All steps run inside the action given to PostponeExecuteBack. The callback receives
            // the picture only after it has been stored, uploaded and given a thumbnail.
            MLApplication.MLInstance.PostponeExecuteBack(() =>
            {
                AttachmentHelper.Instance.ExecStoreTempAttachAsync(attach, attach.Body);
                // Relies on the store call having set TempAttachClientId, because the ! operator
                // with .Value throws on null. Both the attachment Id and the picture take that
                // client id.
                attach.Id = attach.TempAttachClientId!.Value;
                var picture = new UIPictures.AttachObj(attach.TempAttachClientId.Value, attach, uIPictures)
                {
                    Body = attach.Body
                };

                // The upload runs before the thumbnail step, and the callback is called last, with
                // the thumbnail already filled in.
                UploadPicture(picture);
                _computeThumbnail(picture);
                onDoneCallback(picture);
            }, true);
        }

        /// <summary>
        /// Sends the add request with a NullResultHandler and does not wait for an answer. It then
        /// fills the picture as if the server had returned its TempAttachId as AttachId, with no
        /// AttachHid and the same Name.
        /// </summary>
        public static void UploadPicture(UIPictures.AttachObj picture)
        {
            Logger.info("UIPicturesHelper.UploadPicture");
            if (!picture.IsLocalData)
            {
                Logger.info("UIPicturesHelper._uploadPicture: picture is not locally! NOP");
            }

            MonoService.Instance.AddGenericAttachmentRequestAsync(new NullResultHandler(), picture.ToAddRequest());
            picture.FillFrom(new MAddGenericAttachmentResponse
            {
                AttachId = picture.TempAttachId,
                AttachHid = null,
                Name = picture.Name
            });

            try
            {
                // store again under new AttachmentId
                MApplication.Instance.Platform.FileSystemService.WriteTpmFile(picture.FSName,
                    picture.Body);
            }
            catch (Exception e)
            {
                // A failed write is shown to the user and logged instead of being rethrown, so
                // UploadPicture still returns normally.
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("Form.UIPictures.Error.CannotSaveAttachment",
                        "Cannot save the attachment"), MessageType.Info);
                Logger.error(e);
            }
        }

        /// <summary>
        /// Creates a sketch view model with onSaveDelegate. Given a picture, the sketch starts from
        /// its body as a data URL and takes its TempAttachId; given null, it starts empty. Either
        /// way it opens as a web view dialog.
        /// </summary>
        public static void EditPicture(UIPictures.AttachObj picture, Action<string, long> onSaveDelegate)
        {
            Logger.info("UIPicturesHelper.EditPicture..");
            var sketch = MLApplication.MLInstance.MLViewModelFactory.CreateSketchViewModel(onSaveDelegate);
            if (picture != null)
            {
                // This attachment only supplies MimeType for the data URL prefix. picture.Body
                // must be non-null, because its Length is read below.
                MAttachment attachment = new MAttachment();
                attachment.Body = picture.Body;
                attachment.FileExtension = picture.FSName;
                sketch.Sketch = $"data:{attachment.MimeType};base64,"
                                + Convert.ToBase64String(picture.Body, 0, picture.Body.Length);
                sketch.Id = picture.TempAttachId;
            }

            sketch.WebView = new WebViewHandler(sketch);
            var sketchDialog =
                new XDialog(
                    MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/Sketch.html",
                        sketch, sketch.WebView), sketch);
            XApplication.Instance.NavigateToDialog(sketchDialog, sketch);
        }

        /// <summary>
        /// Parses a data URL. For "data:image/png;base64,AAAA", indexSlash is 10 and indexSemi is
        /// 14, so Substring(11, 3) gives ".png", and the text after the first comma is decoded. The
        /// first slash and first semicolon must come before the comma for these ranges to hold.
        /// </summary>
        public static MAttachment CreateAttachmentFromBase64(string bodyBase64, long id)
        {
            int indexComma = bodyBase64.IndexOf(',');
            int indexSlash = bodyBase64.IndexOf('/');
            int indexSemi = bodyBase64.IndexOf(';');
            string fileType = "." + bodyBase64.Substring(indexSlash + 1, indexSemi - indexSlash - 1);
            byte[] bytes = Convert.FromBase64String(bodyBase64.Substring(indexComma + 1));
            // Id narrows the long to int, while the file name keeps the full value. Description
            // holds the current local time as text, and a new TempAttachClientId is generated for
            // each call.
            MAttachment attachment = new MAttachment()
            {
                Id = (int)id,
                Body = bytes,
                Name = "Skecth",
                Filename = $"Skecth_{id}{fileType}",
                Description = DateTime.Now.ToString(),
                AttachmentType = 20,
                Size = bytes.Length,
                TempAttachClientId = ClientId.Generate(),
                FileExtension = fileType,
            };
            // The thumbnail is computed before returning, so the attachment comes back with both
            // its body and its thumbnail.
            AttachmentHelper.Instance.ComputeThumbnail(attachment);
            return attachment;
        }
    }
}
