/*
 * Uploads a temporary attachment as a communication message handler. SendMessage takes the
 * MTempAttachment from the request's first parameter and reads the current user's name, profile
 * and session token, plus the selected server address, from the application instance. It passes
 * all of these to the inherited UploadTempAttachment. Success and authorization failure are
 * written into msg.Response, while any other exception is logged and rethrown to the caller.
 */
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.QueryStream;
using System;

namespace EvviRel.AppBase.Utils
{
    public class TempAttachmentUploaderHandler : QueryStream, ICommunicationMessageHandler
    {
        const int BUFFSIZE = 8192; // bytes
        public TempAttachmentUploaderHandler() : base()
        {
        }

        /// <summary>
        /// Implemented explicitly, so it can only be called through an ICommunicationMessageHandler
        /// reference.
        /// </summary>
        void ICommunicationMessageHandler.SendMessage(CommMessage msg)
        {
            Logger.info($"TempAttachmentUploaderHandler: Calling #{msg?.Request?.MsgCounter} {msg?.Request?.MethodName} {msg?.Request?.ParamList} ");

            MUserInfo userInfo = MOT.MLApplication.MLInstance.ResourceModel.UserInfo;
            var roamURL = MOT.MLApplication.MLInstance.Preferences.SelectedServerAddress;

            MTempAttachment src = msg.Request.ParamList[0] as MTempAttachment;
            try
            {
                var res = this.UploadTempAttachment(
                    src,
                    url: roamURL,
                    username: userInfo.Username,
                    profile: userInfo.Profile,
                    authtoken: userInfo.SessionToken);

                msg.Response = new MCommunicationResult()
                {
                    Status = 0,
                    Value = res
                };
                msg.Exception = null;

            }catch (System.UnauthorizedAccessException e)
            {
                // An UnauthorizedAccessException is not rethrown; the caller sees Status -1 with
                // ServerCode 2009 in the response instead.
                msg.Response = new MCommunicationResult()
                {
                    Status = -1,
                    ServerCode = 2009
                };
                Logger.info($"TempAttachmentUploaderHandler: Calling #{msg?.Request?.MsgCounter} : Failed {e.Message} ");
            }
            catch (System.Exception ex)
            {
                Logger.info($"TempAttachmentUploaderHandler: Calling #{msg?.Request?.MsgCounter} : Failed {ex.Message} - trow exception. Message should be enquee again!");
                throw;
            }
        }
    }
}
