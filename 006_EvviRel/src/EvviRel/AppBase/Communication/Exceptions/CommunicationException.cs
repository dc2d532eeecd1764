/*
 * Exception carrying an integer code alongside the message, with shared code constants.
 * Constructors that take no code use GeneralErrorCode (-1), and the parameterless one also
 * supplies a fixed message. ToString puts "#code" in front of the base text so the code appears in
 * logs.
 */
using System;

namespace EvviRel.AppBase.Communication.Exceptions
{
    public class CommunicationException : Exception
    {
        public static readonly int GeneralErrorCode = -1;
        public static readonly int CommThreadMustDie = 123456789;

        public static readonly int CertificateError = 1000;
        public static readonly int HttpsNotAllowed = 1020;
        public static readonly int IllegalUrl = 1030;

        /// <summary>
        /// Settable after construction, so a handler can change the code before rethrowing.
        /// </summary>
        private int code;

        public int Code
        {
            get { return code; }
            set { code = value; }
        }

        public CommunicationException(int code, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Code = code;
        }

        public CommunicationException(int code, string message)
            : base(message)
        {
            this.Code = code;
        }

        public CommunicationException(string message)
            : this(GeneralErrorCode, message)
        {

        }

        public CommunicationException(string message, Exception innerException)
            : this(GeneralErrorCode, message, innerException)
        {
        }

        public CommunicationException()
            : this("An unknown communication exception has occurred")
        {
        }

        public override string ToString()
        {
            // Example: code 1030 with message "x" begins "CommunicationException #1030: " followed
            // by the base exception text.
            return "CommunicationException #" + this.Code + ": " + base.ToString();
        }
    }
}
