/*
 * Result a parser hands back to SerialPortDriver.Read. Consumed moves the driver's position in the
 * current chunk, and Offset and Count select the bytes from the request buffer that go into the
 * output. Completed ends the read. A non-null Exception is thrown once the consumed bytes have
 * been recorded.
 */
using System;
using EvviRel.AppBase.Communication.Exceptions;

namespace EvviRel.AppBase.Communication
{
    public class MessageParserResponse
    {
        private bool completed;
        private int offset;
        private int count;
        private int consumed;
        private SerialPortParserException exception;

        public bool Completed
        {
            get { return completed; }
            set { completed = value; }
        }

        public int Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public int Consumed
        {
            get { return consumed; }
            set { consumed = value; }
        }

        public SerialPortParserException Exception
        {
            get { return exception; }
            set { exception = value; }
        }
    }
}
