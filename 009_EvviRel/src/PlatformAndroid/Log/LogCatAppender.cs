/*
 * Writes log messages to Android LogCat under one fixed tag, each prefixed with local time to
 * milliseconds and the current Java thread name.
 */
using System;
using Android.Util;
using EvviRel.AppBase.Log;

namespace EvviRel.PlatformAndroid.Log
{

	/// <summary>
	/// Logs messages to <see cref="Android.Util.Log"/> so that they
	/// show up in LogCat in an Android environment.
	/// </summary>
	public class LogCatAppender : IAppender
	{
		private const string MTag = "MOT";

		/// <summary>
		/// Discards the message, so plain output never reaches LogCat.
		/// </summary>
		public void output(string message)
		{
		}

		public void warn(string message)
		{
			var time = DateTime.Now.ToString("HH:mm:ss.fff");
			Android.Util.Log.Warn(MTag, $" {time} {Java.Lang.Thread.CurrentThread().Name} {message}");
		}

		public void info(string message)
		{
			var time = DateTime.Now.ToString("HH:mm:ss.fff");
			Android.Util.Log.Info(MTag, $" {time} {Java.Lang.Thread.CurrentThread().Name} {message}");
		}

		public void error(string message)
		{
			var time = DateTime.Now.ToString("HH:mm:ss.fff");
			Android.Util.Log.Error(MTag,$" {time} {Java.Lang.Thread.CurrentThread().Name} {message}");
		}

		public void error(Exception e)
		{
			// Passes the exception as a Java Throwable so LogCat shows its stack trace; a null
			// message becomes "error", and no time or thread prefix is added.
			Android.Util.Log.Error(MTag, Java.Lang.Throwable.FromException(e), e.Message?? "error");
		}

		public void infoHuge(string message)
		{
			var time = DateTime.Now.ToString("HH:mm:ss.fff");
			// Huge messages are written at error level, untrimmed, with the same prefix as the
			// others.
			Android.Util.Log.Error(MTag, $" {time} {Java.Lang.Thread.CurrentThread().Name} {message}");
		}
	}
}
