/*
 * Holds copies of a set of attachments for an image swiper and delivers one image at a time to the
 * page. The constructor copies each attachment without its body, so full images are fetched on
 * demand. LoadNextImage reuses a copy's body when it has one, and otherwise asks AttachmentUtils
 * for the image on a worker thread. _notifyImage then hands the result to the UI thread as a
 * base64 buffer together with its index, which the page observes through property-change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Helpers;
using Cloner = EvviRel.AppBase.Utilities.Cloner;

namespace MOT.ViewModel.Attachment
{
    public class AttachmentSwiperVM : XViewModel
    {
        public const string Stackmark = "attachment/SwiperViewer.html";
        /// <summary>
        /// Stays -1 until the constructor sets the starting position; afterwards it names the image
        /// whose data is in ImgBuffer.
        /// </summary>
        public int Index { get; set;} = -1;
        public int ArrayLen { get; set; }
        public string ImgBuffer { get; set; } = "";
        
        private readonly List<MAttachment> _images = new List<MAttachment>();

        public bool PreloadingThumbAsPrevious { get; set; } = true;


        public AttachmentSwiperVM(IEnumerable<MAttachment> images, int swiperIndex)
        {
            Index = swiperIndex;
            _images.AddRange(images.Select(i =>
            {
                var body = i.Body;
                var thumb = i.ThumbBody;

                // The source's payloads are cleared so the clone carries neither, then restored so
                // the caller's objects end up unchanged; only the thumbnail reference goes back on
                // the copy, leaving its Body null.
                i.Body = null;
                i.ThumbBody = null;
                
                var r = Cloner.Clone(i);
                
                i.Body = body;
                i.ThumbBody = thumb;
                r.ThumbBody = thumb;
                // Select is lazy, but AddRange enumerates it at once, so ArrayLen equals the image
                // count when the constructor returns.
                ArrayLen++;
                return r;
            }));
        }

        public void OpenImage(int idx)
        {
            if (_images[idx]?.Body == null)
                return;

            AttachmentHelper.Instance.ShowAttachment(_images[idx]);
        }

        public void LoadNextImage(int idx)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                if (_images[idx].Body != null)
                {
                    _notifyImage(idx, _images[idx]);
                    return;
                }

                var item = _images[idx];
                try
                {
                    AttachmentUtils.GetImage(item, att =>
                    {
                        if (att != null)
                        {
                            // When the fetch yields no body, the stored thumbnail stands in,
                            // wrapped in a new attachment named by RenameAsThumb.
                            if (att.Body == null && PreloadingThumbAsPrevious)
                            {
                                att = new MAttachment
                                {
                                    Body = item.ThumbBody,
                                    FileExtension = item.FileExtension,
                                    Filename = AttachmentUtils.RenameAsThumb(item)
                                };
                            }
                            _notifyImage(idx, att);
                        }
                    });
                }
                catch (Exception e)
                {
                    Logger.error($"{this}.LoadNextImage: {e}");
                }
            });
        }

        private void _notifyImage(int idx, MAttachment att)
        {
            // Runs on the UI thread because LoadNextImage calls this from a worker thread.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                ImgBuffer = Communication.Datatypes.MAttachment.BodyBase64Builder(att.Body, att.MimeType);
                Index = idx;
                OnPropertyChanged(nameof(Index));
                OnPropertyChanged(nameof(ImgBuffer));
            });
        }


        /// <summary>
        /// Adds no menu commands; subclasses may override it.
        /// </summary>
        public virtual void AssignMenuCommands(XScreen xcs)
        {
            return;
        }

       
    }
}
