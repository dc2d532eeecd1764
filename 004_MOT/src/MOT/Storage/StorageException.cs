/*
 * General storage error that carries only the message its caller passes in.
 */
using System;

namespace MOT.Storage
{
    public class StorageException : Exception
    {
        public StorageException(string message) : base(message)
        {
        }
    }
}
