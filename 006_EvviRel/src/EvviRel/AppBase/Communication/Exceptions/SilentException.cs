/*
 * Plain exception that can wrap another one, keeping its message and setting it as inner
 * exception.
 */
using System;

namespace EvviRel.AppBase.Communication.Exceptions
{
    public class SilentException : Exception
    {
        public SilentException(string message) : base(message)
        {
        }
        public SilentException(Exception e) : base(e.Message, e)
        {
        }
    }
}
