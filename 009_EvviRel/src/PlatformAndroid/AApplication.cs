/*
 * Application subclass that publishes itself as a static instance, holds an optional skin and
 * installs a log appender when Android constructs it. Activity results are routed through
 * listeners keyed by request code. Callers register a listener with its request code, and
 * OnActivityResult looks it up and calls Execute or Canceled. One-shot listeners are dropped after
 * dispatch.
 */
using Android.App;
using Android.Content;

using System;
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase.Log;
using EvviRel.AppBase;
using EvviRel.PlatformAndroid.Log;
using EvviRel.PlatformAndroid.Skin;

namespace EvviRel.PlatformAndroid
{
    public class AApplication : Application
    {
        /// <summary>
        /// Null until Android runs the constructor below.
        /// </summary>
        private static AApplication _instance;
        private AbstractSkin _skin;

        public static AApplication Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public AbstractSkin Skin
        {
            get { return _skin; }
            set { _skin = value; }
        }

        /// <summary>
        /// The logging appender is chosen first: NLog if CrateNew returns one, otherwise LogCat.
        /// Instance is only published after that.
        /// </summary>
        public AApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            _activityResultListeners = new List<IActivityResultListener>();
            
            // 在建立配置对象之前安装日志记录者
            NLogAppender appender = NLogAppender.CrateNew(this);
            if (appender != null)
                Logger.installAppender(appender);
            else
                Logger.installAppender(new LogCatAppender());
            Instance = this;

        }

        private List<IActivityResultListener> _activityResultListeners = new List<IActivityResultListener>();

        public void RegisterActivityResultListener(IActivityResultListener l)
        {
            if (l == null)
                return;
            // At most one listener is kept per request code. Registering two listeners with code 7
            // keeps only the second.
            _activityResultListeners.RemoveAll((_l) => { return _l.RequestCode == l.RequestCode; });
            _activityResultListeners.Add(l);
        }

        public void RemoveActivityResultListener(IActivityResultListener l)
        {
            if (l == null)
                return;
            // Matching is by request code, not by reference, so this drops whichever listener
            // currently holds that code.
            _activityResultListeners.RemoveAll((_l) => { return _l.RequestCode == l.RequestCode; });
        }

        private IActivityResultListener GetActivityResultListener(int requestCode)
        {
            // Returns null for an unregistered code, so such results are ignored.
            return _activityResultListeners.FirstOrDefault((l) => { return l.RequestCode == requestCode; });
        }

        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            Logger.info("回调: " + resultCode.ToString());
            var listener = GetActivityResultListener(requestCode);
            if(listener != null)
            {
                // Result codes other than Ok and Canceled call neither Execute nor Canceled.
                if (resultCode ==  Result.Ok)
                {
                    listener.Execute(data);
                }
                else if (resultCode == Result.Canceled)
                {
                    // 用户拒绝
                    listener.Canceled();
                }
                
                // A DownloadFinishedActivityResultHandler also gets Execute on non-Ok results. On
                // Canceled it therefore receives both Canceled and Execute.
                if(listener is DownloadFinishedActivityResultHandler && resultCode != Result.Ok)
                {
                    listener.Execute(data);
                }

                // Oneshot listeners are removed whatever the result. Other types stay until
                // replaced or removed.
                if (listener.Type == ActivityResultListenerType.Oneshot)
                {
                    _activityResultListeners.Remove(listener);
                }
            }
        }
    }
}
