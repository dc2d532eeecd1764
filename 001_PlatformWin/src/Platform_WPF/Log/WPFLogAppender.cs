/*
 * Sends each log level to System.Diagnostics.Trace with a leading space and the local time of day
 * to the millisecond, so info("ready") at 14:03:07.125 writes " 14:03:07.125 ready". The static
 * constructor adds a console listener once per process, before the first instance is used, so
 * trace output also reaches the console.
 */
using EvviRel.AppBase.Log;
using System;
using System.Diagnostics;

namespace Platform_WPF.Log
{
    public class WPFLogAppender : IAppender
    {

        static WPFLogAppender()
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
        }

        public void warn(string message)
        {
            string s = DateTime.Now.ToString("HH:mm:ss.fff");
            System.Diagnostics.Trace.TraceWarning(" " + s + " " + message);
        }

        public void info(string message)
        {
            string s = DateTime.Now.ToString("HH:mm:ss.fff");
            System.Diagnostics.Trace.TraceInformation(" " + s + " " + message);
        }

        /// <summary>
        /// Writes the same output as info; nothing here treats large messages differently.
        /// </summary>
        public void infoHuge(string message)
        {
            string s = DateTime.Now.ToString("HH:mm:ss.fff");
            System.Diagnostics.Trace.TraceInformation(" " + s + " " + message);
        }

        public void error(string message)
        {
            string s = DateTime.Now.ToString("HH:mm:ss.fff");
            System.Diagnostics.Trace.TraceError(" " + s + " " + message);
        }

        /// <summary>
        /// The exception overload adds no time stamp and writes e.ToString(), which includes the
        /// type, message and stack trace.
        /// </summary>
        public void error(Exception e)
        {
            System.Diagnostics.Trace.TraceError(e.ToString());
        }
    }
}
