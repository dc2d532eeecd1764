/*
 * Passes any throwable that reaches this Java uncaught-exception handler to the application logger
 * as an error.
 */
using System;

using Java.Lang;

using EvviRel.AppBase;

namespace EvviRel.PlatformAndroid
{
    public class MonoMOTUncaughtExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
    {
        #region IUncaughtExceptionHandler implementation

        public void UncaughtException(Java.Lang.Thread thread, Throwable ex)
        {
            AppBase.Log.Logger.error(ex);
        }

        #endregion
    }
}
