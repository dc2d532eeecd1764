using System;

namespace Platform_Win.Log
{
    /// <summary>
    /// The log of this platform's classes, which name it Log.Logger from inside the Platform_Win
    /// namespaces: every entry goes to the application's log (EvviRel.AppBase.Log.Logger) and so
    /// to its installed appenders.
    /// </summary>
    public static class Logger
    {
        public static void info(string message)
        {
            EvviRel.AppBase.Log.Logger.info(message);
        }

        public static void info(string format, params object[] args)
        {
            EvviRel.AppBase.Log.Logger.info(format, args);
        }

        public static void warn(string message)
        {
            EvviRel.AppBase.Log.Logger.warn(message);
        }

        public static void warn(string format, params object[] args)
        {
            EvviRel.AppBase.Log.Logger.warn(format, args);
        }

        public static void error(string message)
        {
            EvviRel.AppBase.Log.Logger.error(message);
        }

        public static void error(Exception e)
        {
            EvviRel.AppBase.Log.Logger.error(e);
        }
    }
}
