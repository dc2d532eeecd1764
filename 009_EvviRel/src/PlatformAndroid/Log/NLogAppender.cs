/*
 * Sends log messages through NLog to a size-rolled file under the app's files directory, queued on
 * an async wrapper. The constructor registers NLog's assembly and then builds and activates the
 * configuration, storing the logger in a static field shared by all instances. Each logging method
 * checks that logger and directory are set; if not, it rebuilds the configuration and drops that
 * message. warn, info and error(string) cut messages to a fixed length.
 */
using System;
using System.IO;
using System.Reflection;
using Android.Content;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using LogLevel = NLog.LogLevel;
using Logger = NLog.Logger;

namespace EvviRel.PlatformAndroid.Log
{
	/// <summary>
	/// Logging to NLog
	/// </summary>
	public class NLogAppender : IAppender
	{
		public static readonly string LogFileName = @"billionshow";
		/// <summary>
		/// NLog Logger
		/// </summary>
		private static Logger sLogger;

		/// <summary>
		/// Number of chars in the log to be shown on Android
		/// </summary>
		private const int MaxLogLength = 4096;

		/// <summary>
		/// Directory of the LogFile on the device
		/// </summary>
		private static string sLogFileDir;

		public static string LogFileDir
		{
			get => sLogFileDir;
			private set => sLogFileDir = value;
		}

		/// <summary>
		/// Returns null instead of throwing when setup fails, so callers must handle a missing
		/// appender.
		/// </summary>
		public static NLogAppender CrateNew(Context ctx)
		{
			try
			{
				return new NLogAppender(ctx);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public NLogAppender(Context ctx)
		{
			var nlogAssemblyMarkerType = typeof(ILogger);
			var nlogAssembly = nlogAssemblyMarkerType.Assembly;
			// Lets NLog find its targets and layout renderers by scanning the NLog assembly.
			ConfigurationItemFactory.Default = new ConfigurationItemFactory(nlogAssembly);
			InitLoggingFileTarget();
		}

		private void InitLoggingFileTarget()
		{
			// Needs AApplication.Instance to exist before the first appender is built.
			LogFileDir = Path.Combine(AApplication.Instance.FilesDir.AbsolutePath, "log");

			// Step 1. Create configuration object
			
			var config = new LoggingConfiguration();
			
			// Step 2. Create targets and add them to the configuration
			var fileTarget = new FileTarget {
				FileName = Path.Combine(LogFileDir,LogFileName+ ".log"),
				ArchiveFileName = Path.Combine(LogFileDir,LogFileName+ ".x{#}.log"),
				Layout = @"${longdate} ${uppercase:${level}} ${callsite:cleanNamesOfAsyncContinuations=true:className=true:methodName=false:includeNamespace=false:fileName=false:cleanNamesOfAnonymousDelegates=true}:${callsite-linenumber} ${message}",
				ArchiveAboveSize = 1000000,
				ArchiveNumbering = ArchiveNumberingMode.Sequence,
				ConcurrentWrites = true,
				KeepFileOpen = false,
				MaxArchiveFiles = 4,
				DeleteOldFileOnStartup = false,
				CreateDirs = true
			};

			// Queues up to 10000 events for background writing; when full, new events are
			// discarded instead of blocking the caller.
			var wrapper = new AsyncTargetWrapper {
				WrappedTarget = fileTarget,
				QueueLimit = 10000,
				OverflowAction = AsyncTargetWrapperOverflowAction.Discard,
				TimeToSleepBetweenBatches = 0,
			};


			// Step 3. Add the target
			config.AddTarget("file", wrapper);

			// Step 4. Define rules
			config.LoggingRules.Add(new LoggingRule("global", LogLevel.Trace, wrapper));

			// Step 5. Activate the configuration
			LogManager.Configuration = config;

			// Must be set before the banner lines, since info calls Init, which would otherwise
			// rebuild the configuration again and recurse.
			sLogger = LogManager.GetLogger("global");
			info("----------------------------------------------------");
			info("Logging in file.");
			info("----------------------------------------------------");
		}

		public void warn(string message)
		{
			if (!Init()) return;
			sLogger.Warn(TrimAndroidLogLength(message));
		}

		public void info(string message)
		{
			if (!Init()) return;
			sLogger.Info(TrimAndroidLogLength(message));
		}

		public void infoHuge(string message)
		{
			if (!Init()) return;
			sLogger.Info(message);
		}

		public void error(string message)
		{
			if (!Init()) return;
			sLogger.Error(TrimAndroidLogLength(message));
		}

		public void error(Exception e)
		{
			if (!Init()) return;
			sLogger.ErrorException(e.Message, e);
		}

		private bool Init()
		{
			// Rebuilds the configuration when either is missing; returning false means the
			// triggering message is lost.
			if (sLogger == null || LogFileDir == null)
			{
				InitLoggingFileTarget();
				info("----------------------------------------------------");
				info("Logging restarted.");
				info("----------------------------------------------------");
				return false;
			}
			return true;
		}

		private string TrimAndroidLogLength(string message)
		{
			// A 5000-char message keeps its first 4096 chars; a 4096-char one goes through
			// Substring unchanged in content.
			if (message.Length >= MaxLogLength)
			{
				return message.Substring(0, MaxLogLength);
			}

			return message;
		}
	}
}
