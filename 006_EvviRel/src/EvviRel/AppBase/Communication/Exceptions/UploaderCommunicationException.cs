/*
 * Communication error for uploader failures, with either an explicit code or the general code -1.
 */
using EvviRel.AppBase.Communication.Exceptions;

namespace EvviRel.AppBase.Communication.Exceptions
{
    public class UploaderCommunicationException : CommunicationException
    {
        public UploaderCommunicationException(int code, string message)
            : base(code, message)
        {
        }

        public UploaderCommunicationException(string message)
            : base(message)
        {
        }
    }
}
