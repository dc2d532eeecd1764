/*
 * Provides a result handler for attachment uploads, which only logs an exception and otherwise
 * does nothing with the result. Also provides an extension method that copies an IAttachment's
 * listed properties into a new instance of any IAttachment type that has a parameterless
 * constructor.
 */
using EvviRel.AppBase;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Sql.Attachment;
using System;
using Log = EvviRel.AppBase.Log;

namespace MOT.Helpers
{
    public class TmpAttachmentUploadHendler : IAsyncResultHandler<MAttachment>
    {
        public void AsyncResultHandler(MRpcMessage msg, MAttachment result, Exception exception)
        {
            // Errors in sending this attachment are only logged.
            if (exception != null)
            {
                Log.Logger.error(exception);
            }
        }
    }

    public static class AttachHelper
    {
        public static T ToMAttachment<T>(this IAttachment a) where T : IAttachment, new()
        {
            // Only the properties named here are assigned from the source, and every other member
            // of T keeps its default.
            var res = new T
            {
                Id = a.Id,
                OwnerId = a.OwnerId,
                OwnerCid = a.OwnerCid,

                CreateUser = a.CreateUser,

                AttachmentType = a.AttachmentType,
                AttachmentTypeName = a.AttachmentTypeName,

                PathURL = a.PathURL,
                Printable = a.Printable,
                Comments = a.Comments,

                Name = a.Name,
                Size = a.Size,
                FileExtension = a.FileExtension,

                CLIENTQUERYSTREAMHID = a.CLIENTQUERYSTREAMHID,
                ClientQueryStreamCid = a.ClientQueryStreamCid,
            };

            return res;
        }
    }
}
