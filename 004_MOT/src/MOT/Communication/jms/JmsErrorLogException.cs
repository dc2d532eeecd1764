using System;

namespace MOT.Communication.jms
{
    /// <summary>
    /// The server answered a JMS message with an error report.
    /// </summary>
    public class JmsErrorLogException : Exception
    {
        public JmsErrorLogException(ErrorLog errorLog)
            : base(errorLog?.errorCode + ": " + errorLog?.errorMessage)
        {
            ErrorLog = errorLog;
        }

        public ErrorLog ErrorLog { get; private set; }
    }
}
