/*
 * Wraps another exception as a communication error with code 1, keeping only its message.
 */
using EvviRel.AppBase.Communication.Exceptions;

namespace EvviRel.AppBase.Communication.Exceptions
{
    public class ConnectionNotAvailableException : CommunicationException
    {
        public ConnectionNotAvailableException(System.Exception ex): base(1,ex.Message)
        {

        }
    }
}
