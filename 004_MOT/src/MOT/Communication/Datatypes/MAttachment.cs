using System;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Db;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// An attachment as the server sends and stores it: the attachment record of MOTAttachment
    /// with its content (Body) and thumbnail. The page shows the content as a data URL built from
    /// the body and the MIME type of the file extension.
    /// </summary>
    public class MAttachment : MOTAttachment, MOT.Sql.Attachment.IAttachment
    {
        // The local attachment rows (IAttachment) hold the ids as long; the server record as int.
        long MOT.Sql.Attachment.IAttachment.Id { get => Id; set => Id = (int)value; }
        long MOT.Sql.Attachment.IAttachment.OwnerId { get => OwnerId; set => OwnerId = (int)value; }

        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MAttachment";
        }

        private byte[] _Body;

        public byte[] Body
        {
            get => _Body;
            set => SetProperty(ref _Body, value);
        }

        private byte[] _ThumbBody;

        public byte[] ThumbBody
        {
            get => _ThumbBody;
            set => SetProperty(ref _ThumbBody, value);
        }

        private bool _Deleted;

        /// <summary>
        /// Marked on the device; the attachment is removed on the server when its owner is saved.
        /// </summary>
        public bool Deleted
        {
            get => _Deleted;
            set => SetProperty(ref _Deleted, value);
        }

        /// <summary>
        /// The hid of the client query stream that holds the body on the server.
        /// </summary>
        [Transient]
        public string CLIENTQUERYSTREAMHID
        {
            get => ClientQueryStreamHID;
            set => ClientQueryStreamHID = value;
        }

        /// <summary>
        /// MIME type of the file extension, e.g. image/png for "png".
        /// </summary>
        [Transient]
        public string MimeType => EvviRel.AppBase.Utilities.MimeType.FromFileName(FileExtension);

        [Transient]
        public string BodyBase64 => BodyBase64Builder(Body, MimeType);

        [Transient]
        public string ThumbBodyBase64 => BodyBase64Builder(ThumbBody, MimeType);

        /// <summary>
        /// Builds a data URL (data:image/png;base64,...) of the content; null without content.
        /// </summary>
        public static string BodyBase64Builder(byte[] body, string mimeType)
        {
            if (body == null)
                return null;
            return $"data:{mimeType};base64," + Convert.ToBase64String(body);
        }
    }
}
