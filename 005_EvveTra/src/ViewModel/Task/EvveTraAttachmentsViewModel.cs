/*
 * Keeps a list of attachment thumbnails as name and base64 data URI pairs beside the attachment
 * handling inherited from MLAttachmentsViewModel. Thumbnails live in temp files named by
 * buildtempFilename from owner id, owner cid, attachment id, "thumb_" plus the name, and
 * extension. The constructor and SendAttachmentPost read these files, OnSendTaskAttachmentBack
 * writes them along with the full body, and DeleteAttachmentPost drops entries by name. Picked
 * files and photos get a timestamped description and cleared ownership fields before the base adds
 * them.
 */
using System;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Helpers;
using MOT.ViewModel.Attachment;
using EvveTra.Communication.Datatypes.Task;
using System.Collections.Generic;
using EvviRel.AppBase.Utils;


namespace EvveTra.ViewModel.Task {
    public class EvveTraAttachmentsViewModel : MLAttachmentsViewModel {
        /// <summary>
        /// Names are not unique keys here, so several entries may share one.
        /// </summary>
        public ObservableRangeCollection<KeyValuePair<string, string>> Thumbs { get; private set; }

        public EvveTraAttachmentsViewModel(MTask t) : base(t, null) {
            Thumbs = new ObservableRangeCollection<KeyValuePair<string, string>>();
            // Attachments whose thumbnail file reads back as null are skipped, so Thumbs can hold
            // fewer entries than the task has attachments. The data URI prefix is image/jpg
            // whatever FileExtension is.
            if (t.Attachments != null) {
                foreach (MAttachment att in t.Attachments) {
                    byte[] content =
                        MApplication.Instance.Platform.FileSystemService.ReadTmpFile(
                            MApplication.Instance.Platform.FileSystemService.buildtempFilename(att.OwnerId,
                                att.OwnerCid, att.Id,
                                "thumb_" + att.Name, att.FileExtension));
                    if (content != null) {
                        Thumbs.Add(new KeyValuePair<string, string>(att.Name,
                            "data:image/jpg;base64," + Convert.ToBase64String(content)));
                    }
                }
            }
        }

        /// <summary>
        /// Empty body: this view model puts no menu elements on the screen.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs) {
            
        }

        /// <summary>
        /// StoreAttachment is requested before either file write, so a failed write still leaves
        /// the store call made; any exception shows a message, is logged and returns Canceled. A
        /// null or non-MAttachment Additional skips all of this and returns OK.
        /// </summary>
        protected override EventResult OnSendTaskAttachmentBack(MEvent ev, EventResult param) {
            var result = ev.Additional as MAttachment;
                        

            if (result != null) {
                try {
                // Store Attachment
                EvveTraApplication.EvveTraInstance.MonoServiceEvveTra.StoreAttachment(StoreAttachmentResultHandler,
                    MTask.Id, result);

                // Save to device (original format)
                MApplication.Instance.Platform.FileSystemService.WriteTpmFile(MApplication.Instance.Platform.FileSystemService.buildtempFilename(result.OwnerId,result.OwnerCid,result.Id,result.Name,result.FileExtension),result.Body,null);

                // Save to device (thumb version)
                if (result.ThumbBody != null) {
                    // Written under the same "thumb_" name the constructor and SendAttachmentPost
                    // read, which is how the thumbnail reaches Thumbs.
                    MApplication.Instance.Platform.FileSystemService.WriteTpmFile(MApplication.Instance.Platform.FileSystemService.buildtempFilename(result.OwnerId,result.OwnerCid,result.Id,"thumb_" + result.Name,result.FileExtension),result.ThumbBody,null);
                }
                } catch (Exception e) {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("MLAttachmentViewModel_CannotOpenDocument",
                            "Cannot save the attachment, please check the name of the attachment"),
                        MessageType.Error);
                    EvviRel.AppBase.Log.Logger.error(e);
                    return (EventResult.Canceled());
                }
            }

            return EventResult.OK();
        }

        protected override void SendAttachmentPost(MEvent ev, EventResult param) {
            // The base runs first, then the thumbnail written in OnSendTaskAttachmentBack is read
            // back and appended; no thumb file means no new entry.
            base.SendAttachmentPost(ev, param);

            var result = ev.Additional as MAttachment;
            byte[] thumbContent =
                MApplication.Instance.Platform.FileSystemService.ReadTmpFile(
                    MApplication.Instance.Platform.FileSystemService.buildtempFilename(result.OwnerId,
                        result.OwnerCid, result.Id,
                        "thumb_" + result.Name, result.FileExtension));
            if (thumbContent != null) {
                Thumbs.Add(new KeyValuePair<string, string>(result.Name,
                    "data:image/jpg;base64," + Convert.ToBase64String(thumbContent)));
            }
        }

        protected override void DeleteAttachmentPost(MEvent ev, EventResult param) {
            base.DeleteAttachmentPost(ev, param);
            var attachment = ev.Additional as MAttachment;

            // Removes every entry whose key equals the attachment name, so two attachments sharing
            // a name both lose their thumbnails.
            Thumbs.RemoveAll(att => att.Key == attachment.Name);
        }


        public override void OnAddAttachment(object userData) {

            XApplication.Instance.BackToPreviousMarker(MLAttachmentsViewModel.STACKMARK, true, null, true);
            AttachmentHelper.Instance.FromFile(delegate (MAttachment attachment) {
            // Override the description
            var descriptionPrefix = "File ";
            // Exact, case-sensitive match on ".3gpp" gives "Audio "; ".3GPP" or ".mp3" stay "File
            // ". DateTime.Now is appended in the current culture's format.
            if (".3gpp".Equals(attachment.FileExtension)) {
                descriptionPrefix = "Audio ";
            }
            attachment.Description = descriptionPrefix + DateTime.Now.ToString();


            AddCreatedAttachment(attachment);
            });
        }

        public override void OnAddPhoto(object userData) {
        XApplication.Instance.BackToPreviousMarker(MLAttachmentsViewModel.STACKMARK, true, null, true);
        AttachmentHelper.Instance.TakePhoto(delegate (MAttachment attachment) {
            // Override the description
            attachment.Description = "Photo " + DateTime.Now.ToString();

            AddCreatedAttachment(attachment);
        });
        }

        /// <summary>
        /// Both add paths end here; creator and name become null and both owner ids 0 before the
        /// base handles the attachment.
        /// </summary>
        public override void AddCreatedAttachment(MAttachment newA) {
            newA.CreateUser = null;
            newA.Name = null;
            newA.OwnerCid = 0;
            newA.OwnerId = 0;

            base.AddCreatedAttachment(newA);
        }
    }
}
