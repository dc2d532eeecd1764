/*
 * Sets up the Android launcher activity and application class for the app. The activity's
 * overridden factory methods supply the platform, the application object, its view factory and the
 * web view caches. On creation, the base setup runs first, then the default title bar colour is
 * set and navigation starts on the shared application instance. CreateApplication links the view
 * factory's login image callback back to this activity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using EvviRel;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid;
using EvviRel.PlatformAndroid.Utilities;
using MOT;
using MOT.Droid;
using MOT.Droid.Droid;
using AndroidX.Core.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using Newtonsoft.Json.Linq;
using LordaTia;
using Android.Runtime;
using Newtonsoft.Json;
using Log = EvviRel.AppBase.Log;

namespace EvveTra_Droid
{
    [Activity(MainLauncher = true,
                    ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
                    WindowSoftInputMode = SoftInput.AdjustResize,
                    Theme = "@style/CustomThemeDark")]

    public class EvveTraActivity : MLMainActivity
    {
        protected override void OnDestroy()
        {
            Log.Logger.info("OnDestroy");

            base.OnDestroy();
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Android requires the base OnCreate to be called, and it runs before the title bar
            // default and navigation below.
            base.OnCreate(bundle);
            MAbstractScreen.DefaultTitleBarColor = 0xFF5293BD;

            ((MApplication)MLApplication.MLInstance).StartNavigation(false);
        }

        protected override Dictionary<string, IWebViewCacheEntry> CreateCoreWebViewStaticCache()
        {
            return base.CreateCoreWebViewStaticCache();
        }

        protected override Dictionary<string, IWebViewCacheEntry> CreateWebViewStaticCache()
        {
            // Replaces the base cache contents with the dictionary built by
            // WebViewStaticCacheAndroid's static Load.
            return WebViewStaticCacheAndroid.Load();
        }

        /// <summary>
        /// The order is platform and web view tag first, then the view factory, and CreateContext
        /// last, once the factory is set.
        /// </summary>
        protected override MApplication CreateApplication(APlatform platform)
        {
            MApplication app = new LordaTiaApplication();
            app.Platform = platform;
            app.WebViewTag = "SE";

            LordaTiaViewFactory viewFactory = new LordaTiaViewFactory();
            // The factory gets its login image bytes by calling back into this activity.
            viewFactory.GetLoginImageByteArrayCallBack = GetLoginImageByteArray;
            ((MLApplication)app).SetViewFactory(viewFactory);

            ((MLApplication)app).CreateContext();


            return app;
        }

        public byte[] GetLoginImageByteArray()
        {
            // Looks up a drawable by a fixed identifier in the shared context's resources and
            // converts it to a byte array.
            return ImageByteArrayConverter.ImageToByteArray(MainActivity.Context.Resources.GetDrawable(2131165337));
        }

        protected override XScreen CreateStartupScreen()
        {
            // Returns null, so this activity supplies no startup screen.
            return null;
        }

        protected override APlatform CreatePlatform()
        {
            return new AMotPlatform();
        }
    }

    [Application(Debuggable = false, AllowBackup = false)]
    class EvveTraDroidApplication : AApplication
    {
        /// <summary>
        /// The handle and ownership constructor lets the Android runtime create this Application
        /// subclass from Java.
        /// </summary>
        public EvveTraDroidApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
          : base(handle, transfer)
        {
        }
    }

    public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
    {
        public Resource()
        {
        }
    }
}
