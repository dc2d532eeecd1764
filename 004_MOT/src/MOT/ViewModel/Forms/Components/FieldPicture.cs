/*
 * Backs a form field that holds one picture. SetField reads any submitted JSON into the raw base64
 * data and its MIME type, and BodyBase64 turns them into a data URI. Two commands start the two
 * ways to add an image: taking a photo or choosing a file. Both end in OnAddAttachmentConfirmed,
 * which checks the name and then runs a platform event. That event's main handler stores the
 * attachment, and its post handler clears the attachment body. MSendAttachment copies four
 * attachment properties under camel-case JSON names.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Forms.Components
{
    public class UIPicture : UIFieldBase
    {
        [JsonIgnore]
        public int tempAttachId { get; set; }

        [JsonIgnore]
        public string tempAttachHid { get; set; }

        /// <summary>
        /// Holds the base64 payload taken from the submitted value; with mime it builds BodyBase64,
        /// and JsonIgnore keeps both out of serialization.
        /// </summary>
        [JsonIgnore]
        public string data { get; set; }
        [JsonIgnore]
        public string mime { get; set; }

        [Transient]
        public string BodyBase64
        {
            get
            {
                // With no data the result is an empty string; for example, mime "image/jpeg" and
                // data "abc" give "data:image/jpeg;base64,abc".
                if (data == null)
                    return "";
                else
                    return "data:" + mime + ";base64," + data; ;
            }
        }


        private RelayCommand _TakePictureCmd;
        [Transient]
        public RelayCommand TakePictureCmd
        {
            get
            {
                return _TakePictureCmd;
            }
        }

        private RelayCommand _AddFileCmd;

        [Transient]
        public RelayCommand AddFileCmd
        {
            get
            {
                return _AddFileCmd;
            }
        }

        public UIPicture() : base()
        {
            // The commands are created once here, and the Transient properties only return these
            // instances.
            _TakePictureCmd = new(TakePicture);
            _AddFileCmd = new(AddFile);
        }

        protected override void SetField(IFormField value)
        {
            if (value.SubmitValue != null)
            {
                //"{\"originalFileName\":{\"data\":\"/9j/\",\"mime\":\"image/jpeg\"}}"
                try
                {
                    // The submitted value is expected to be a JSON string whose top-level
                    // properties map a name to an object carrying "data" and "mime"; any parse
                    // failure is caught below and only logged.
                    var json = JsonConvert.DeserializeObject(value.SubmitValue as string) as JObject;
                    json.Values();
                    foreach (var token in json.ToList<JToken>())
                    {
                        var property = token as JProperty;
                        // Only properties whose value is a JSON object are read; other top-level
                        // tokens are skipped.
                        if (property != null && property.Value != null && property.Value.Type == JTokenType.Object)
                        {
                            var v = property.Children();
                            // If several properties match, each one overwrites data and mime, so
                            // the last one wins.
                            foreach (var c in v)
                            {
                                data = c.Value<string>("data");
                                mime = c.Value<string>("mime");
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    Logger.error(e);
                }
                
            }
            // This runs whether or not parsing succeeded, so the base field is always updated.
            base.SetField(value);
        }

        protected override void SetValue(object value)
        {
            base.SetValue(value);
        }
        private void TakePicture(object userData)
        {
            int photoMaxSize = AttachmentHelper.GetPhotoMaxSize();
            // The platform delivers the captured photo, limited to photoMaxSize, to
            // OnPhotoTakenBack; the activity screen is shown and the capture can be cancelled.
            MLApplication.MLInstance.Platform.CapturePhoto(new MEventHandler(null, OnPhotoTakenBack, null) { ShowActivityScreen = true, Cancellable = true }, photoMaxSize);
        }

        

        private void AddFile(object userData)
        {
            // StoreAttachment is passed as the callback that receives the chosen file.
            AttachmentHelper.Instance.FromFile(StoreAttachment, false, false, FileType.ALL, null);
        }

        protected virtual void StoreAttachment(MAttachment mAttachment)
        {
            // The thumbnail is computed before confirming, which matches the camera path when the
            // platform supplies no thumbnail.
            AttachmentHelper.Instance.ComputeThumbnail(mAttachment); OnAddAttachmentConfirmed(mAttachment);
        }

        

        private EventResult OnPhotoTakenBack(MEvent ev, EventResult preResult)
        {
            Dictionary<string, object> moAdditional = ev.Additional as Dictionary<string, object>;
            object value = null;

            // The platform passes the image bytes under "data" and an optional thumbnail under
            // "thumb".
            moAdditional.TryGetValue("data", out value);
            byte[] data = value as byte[];

            value = null;
            moAdditional.TryGetValue("thumb", out value);
            byte[] thumbnailData = value as byte[];

            // Size reads data.Length, so this expects the capture to return bytes; the tick-based
            // name gives each capture its own temporary file name.
            MAttachment attachment = new MAttachment()
            {
                Body = data,
                CreateUser = MLApplication.MLInstance.Preferences.Username,
                ThumbBody = thumbnailData,
                Filename = "tmp_" + DateTime.Now.Ticks.ToString() + ".jpg",
                Name = "new attach",
                Size = data.Length,
                FileExtension = ".jpg",
            };

            // A thumbnail is computed only when the platform did not send one.
            if (thumbnailData == null)
            {
                AttachmentHelper.Instance.ComputeThumbnail(attachment);
            }

            OnAddAttachmentConfirmed(attachment);
            return EventResult.OK(attachment);
        }

        public virtual void OnAddAttachmentConfirmed(MAttachment attachment)
        {
            // When AttachFileName returns true for the name, a warning is shown and the attachment
            // is not sent.
            if (FileHelper.AttachFileName(attachment?.Name))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_BadNameEntered", "Cannot save the attachment if the Name is not correct"), MessageType.Warn);
                return;
            }
            // The attachment travels as the event's Additional value; SendAttachmentBack runs as
            // the main step and SendAttachmentPost runs after it.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, SendAttachmentBack, SendAttachmentPost), attachment);
        }
        protected virtual EventResult SendAttachmentBack(MEvent ev, EventResult param)
        {
            MAttachment attach = ev.Additional as MAttachment;
            if (attach != null)
            {
                try
                {
                    AttachmentHelper.Instance.ExecStoreTempAttachAsync(attach, attach.Body);
                    AttachmentHelper.Instance.SaveAttachmentOnFileSystem(attach);
                    // Once stored, the body bytes are dropped so the attachment no longer holds
                    // the image in memory.
                    attach.Body = null;
                    return EventResult.OK(null);
                }
                catch (Exception ex)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLAttachmentViewModel_CannotOpenDocument", "Cannot save the attachment, please check the name of the attachment"), MessageType.Warn);
                    Logger.error(ex);
                    return EventResult.Canceled();
                }
            }
            // An Additional value that is not an MAttachment cancels the event.
            return EventResult.Canceled();
        }

        protected virtual void SendAttachmentPost(MEvent ev, EventResult param)
        {
            MAttachment attach = ev.Additional as MAttachment;
            // Clears the body again after the main step, including when that step was cancelled on
            // an exception.
            attach.Body = null;
        }
    }

    /// <summary>
    /// A reduced form of MAttachment with file extension, file name, id and name, serialized under
    /// camel-case names.
    /// </summary>
    public class MSendAttachment
    {
        #region Field


        [JsonProperty("fileExtension")]
        public string FileExtension { get; set; }

        [JsonProperty("fileName")]
        public string Filename { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        
        #endregion
        

        #region Constructor
        public MSendAttachment()
        {

        }

        public MSendAttachment(MAttachment a)
        {
            FileExtension = a.FileExtension;
            Filename = a.Filename;
            Id = a.Id;
            Name = a.Name;
        }
        #endregion
    }
}
