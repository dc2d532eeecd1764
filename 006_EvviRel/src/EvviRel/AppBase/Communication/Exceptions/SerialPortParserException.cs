/*
 * Signals a parse failure, reported back through the parser response.
 */
using System;

namespace EvviRel.AppBase.Communication.Exceptions
{
    public class SerialPortParserException : Exception
    {
        public SerialPortParserException(string message) : base(message)
        {
        }
    }
}
