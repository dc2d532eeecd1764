using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.Log
{
	/// <summary>
	/// Static log front of the framework. Each message whose level passes LogLevel is handed to
	/// every installed appender; the platforms install theirs at start-up (installAppender).
	/// The overloads with arguments format the message with string.Format first.
	/// </summary>
	public static class Logger
	{
		private static readonly List<IAppender> loggers = new List<IAppender>();

		/// <summary>
		/// Lowest level that is still written; All writes everything, Off nothing.
		/// </summary>
		public static LogLevel LogLevel { get; set; } = LogLevel.All;

		/// <summary>
		/// The installed appenders (a copy, so it may be read while others install).
		/// </summary>
		public static IEnumerable<IAppender> Loggers
		{
			get { lock (loggers) return loggers.ToArray(); }
		}

		public static void installAppender(IAppender appender)
		{
			if (appender == null) return;
			lock (loggers)
			{
				if (!loggers.Contains(appender))
					loggers.Add(appender);
			}
		}

		public static void info(string message)
		{
			if (Passes(LogLevel.Info))
				foreach (var a in Loggers) a.info(message);
		}

		public static void info(string format, params object[] args)
		{
			info(Format(format, args));
		}

		public static void infoHuge(string message)
		{
			if (Passes(LogLevel.Info))
				foreach (var a in Loggers) a.infoHuge(message);
		}

		public static void warn(string message)
		{
			if (Passes(LogLevel.Warn))
				foreach (var a in Loggers) a.warn(message);
		}

		public static void warn(string format, params object[] args)
		{
			warn(Format(format, args));
		}

		public static void error(string message)
		{
			if (Passes(LogLevel.Error))
				foreach (var a in Loggers) a.error(message);
		}

		public static void error(string format, params object[] args)
		{
			error(Format(format, args));
		}

		public static void error(Exception e)
		{
			if (e != null && Passes(LogLevel.Error))
				foreach (var a in Loggers) a.error(e);
		}

		private static bool Passes(LogLevel level)
		{
			return level >= LogLevel && LogLevel != LogLevel.Off;
		}

		private static string Format(string format, object[] args)
		{
			if (args == null || args.Length == 0) return format;
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				return format + " " + string.Join(", ", args);
			}
		}
	}
}
