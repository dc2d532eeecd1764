/*
 * Log appender backed by NLog that writes the "MonoMOT" logger to a rolling file in the
 * application data folder. The constructor builds and installs a whole NLog configuration,
 * replacing any existing one, and stores the logger in a static field shared by all instances.
 * Every method does nothing until a constructor has run. Most messages are cut to MaxLen
 * characters before writing.
 */
using EvviRel.AppBase.Log;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.IO;

namespace Platform_Win.Log
{
    public class WPFNLogAppender : IAppender
    {
        /// <summary>
        /// Path.Combine with a single part returns it unchanged, so logs go directly into the
        /// application data folder.
        /// </summary>
        public static readonly string StoragePath = Path.Combine(WinPlatform.ApplicationDataPath);
        public static readonly string LogFileName = "MOT";

        private static NLog.Logger logger;

        private const int MaxLen = 4096;

        public WPFNLogAppender()
        {
            var config = new LoggingConfiguration();

            var logfile = new FileTarget();
            config.AddTarget("file", logfile);
            logfile.FileName = Path.Combine(StoragePath, LogFileName + ".log");
            // Above about 1 MB the file is moved to archived\MOT.00000.log, then MOT.00001.log and
            // so on in sequence, keeping at most four archives.
            logfile.ArchiveFileName = Path.Combine(StoragePath, "archived", LogFileName + ".{#####}.log");
            logfile.Layout = @"${longdate} ${level} ${threadname}:  ${message} ${exception:format=Message,StackTrace,Data:maxInnerExceptionLevel=10}";
            logfile.ArchiveAboveSize = 1000000;
            logfile.ArchiveNumbering = ArchiveNumberingMode.Sequence;
            // ConcurrentWrites together with KeepFileOpen = false opens the file for each write
            // instead of holding it open.
            logfile.ConcurrentWrites = true;
            logfile.KeepFileOpen = false;
            logfile.MaxArchiveFiles = 4;
            logfile.DeleteOldFileOnStartup = false;
            logfile.CreateDirs = true;


            var logconsole = new ConsoleTarget();
            config.AddTarget("console", logconsole);
            logconsole.Layout = @"${longdate} ${level} ${threadname}:  ${message} ${exception:format=Message,StackTrace,Data:maxInnerExceptionLevel=10}";

            var logconsole2 = new ConsoleTarget();
            config.AddTarget("CONSOLE", logconsole2);
            logconsole2.Layout = @"${longdate}:  ${message} ${exception:format=Message,StackTrace,Data:maxInnerExceptionLevel=10}";

            // Everything from Trace upward sent to "MonoMOT" goes to the file.
            config.LoggingRules.Add(new LoggingRule("MonoMOT", NLog.LogLevel.Trace, logfile));
            config.LoggingRules.Add(new LoggingRule("MonoMOT", NLog.LogLevel.Off, logconsole2));

            LogManager.Configuration = config;

            logger = LogManager.GetLogger("MonoMOT");
            info("Log initialized");
        }

        public void warn(string message)
        {
            if (logger != null)
            {
                logger.Warn(filterMessage(message));
            }
        }

        public void info(string message)
        {
            if (logger != null)
            {
                logger.Info(filterMessage(message));
            }
        }

        /// <summary>
        /// Skips truncation, for messages that must be logged whole.
        /// </summary>
        public void infoHuge(string message)
        {
            if (logger != null)
            {
                logger.Info(message);
            }
        }

        public void error(string message)
        {
            if (logger != null)
            {
                logger.Error(filterMessage(message));
            }
        }

        /// <summary>
        /// Passes the exception itself, so the layout's exception section records message, stack
        /// trace and data for up to ten inner exceptions.
        /// </summary>
        public void error(Exception e)
        {
            if (logger != null)
            {
                logger.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Null passes through unchanged. A 5000-character message keeps its first 4096 characters,
        /// and one of exactly 4096 keeps all of its content.
        /// </summary>
        private string filterMessage(string message)
        {
            return message?.Length >= MaxLen ? message.Substring(0, MaxLen) : message;
        }
    }
}
