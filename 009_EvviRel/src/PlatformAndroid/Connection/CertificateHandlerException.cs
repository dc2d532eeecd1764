/*
 * A plain exception type that carries only a message string.
 */
using System;
using Android.Runtime;

namespace EvviRel.PlatformAndroid.Connection
{
    public class CertificateHandlerException : Exception
    {
        public CertificateHandlerException(String message) : base(message)
        {
        }
    }
}
