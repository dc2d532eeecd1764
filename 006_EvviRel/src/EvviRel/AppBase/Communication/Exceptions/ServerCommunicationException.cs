/*
 * Communication error that can also carry a numeric code returned by the server.
 */
using EvviRel.AppBase.Communication.Exceptions;

namespace EvviRel.AppBase.Communication.Exceptions
{
    public class ServerCommunicationException : CommunicationException
    {
        private int serverCode;

        public int ServerCode
        {
            get { return serverCode; }
            private set { serverCode = value; }
        }

        /// <summary>
        /// Sets Code and leaves ServerCode at 0.
        /// </summary>
        public ServerCommunicationException(int code, string message)
            : base(code, message)
        {
        }

        /// <summary>
        /// Code falls back to -1 here, and the server's value goes into ServerCode; the order of
        /// the int and string parameters picks this overload.
        /// </summary>
        public ServerCommunicationException(string message, int serverCode)
            : base(message)
        {
            this.ServerCode = serverCode;
        }
    }
}
