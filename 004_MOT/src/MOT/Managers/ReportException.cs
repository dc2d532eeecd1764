/*
 * Exception type for report-handling failures, carrying a message and optionally the underlying
 * exception.
 */
using System;

namespace MOT.Managers
{
    public class ReportException : Exception
    {
        public ReportException(string message)
        : base(message)
        {
        }

        public ReportException(string message, Exception ex)
        : base(message, ex)
        {
        }
    }
}
