/*
 * Defines a communication exception that carries a numeric code, plus a code constant for when the
 * communication manager isn't running.
 */
using EvviRel.AppBase.Communication.Exceptions;

namespace MOT.Communication
{
    public class CommunicationManagerException : CommunicationException
    {
        public static readonly int CommunicationManagerNotRunningExc = 1200;

        public CommunicationManagerException(int code, string message)
            : base(code, message) { }
    }

}
