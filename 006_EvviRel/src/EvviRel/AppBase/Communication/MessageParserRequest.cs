/*
 * Pairs a byte buffer with the number of valid bytes at its start. SerialPortDriver.Read reuses
 * one buffer for every request, so a handler should copy any bytes it needs to keep.
 */
using System;

namespace EvviRel.AppBase.Communication
{
    public class MessageParserRequest
    {
        private readonly byte[] buffer;
        private readonly int count;

        public MessageParserRequest(byte[] buffer, int count)
        {
            this.buffer = buffer;
            this.count = count;
        }

        public byte[] Buffer
        {
            get { return buffer; }
        }

        public int Count
        {
            get { return count; }
        }
    }
}
