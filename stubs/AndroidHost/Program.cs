// Stand-in host: plays Android's part for the Android program, which no device runs here. It loads the program's
// assembly (EvveTraDroid.dll beside it, or the path given), creates the class marked [Application] and the activity
// marked [Activity(MainLauncher = true)] as Android would, and runs the activity's lifecycle on the Android stand-in
// (stubs/Android): OnCreate, OnStart, OnResume, then, when told to stop (a line or the end of standard input, or
// --stop-after-start), OnPause, OnStop, OnDestroy. It prints one line a step. No logic of the program is here.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace AndroidHost
{
	public static class Program
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static void Main(string[] args) => System.Environment.Exit(Run(args));

		/// <summary>Starts the launcher activity, waits for the stop signal, stops it; returns the exit code.</summary>
		public static int Run(string[] args)
		{
			bool stopAfterStart = args.Contains("--stop-after-start");
			string path = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvveTraDroid.dll");
			Type[] types = Assembly.LoadFrom(path).GetTypes();
			Type launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			if (launcher == null)
			{
				Console.Error.WriteLine("host: no activity marked [Activity(MainLauncher = true)] in " + path);
				return 2;
			}
			Type appType = types.FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute), false));

			// This thread is the UI thread (Android's main looper): what other threads post to it runs here, in order.
			Looper.MyLooper();
			int uiThread = Thread.CurrentThread.ManagedThreadId;
			var ui = new BlockingCollection<Action>();
			ActivityHost.UiDispatcher = a => { if (Thread.CurrentThread.ManagedThreadId == uiThread) a(); else ui.Add(a); };
			try
			{
				Application app = appType == null ? new Application()
					: (Application)Activator.CreateInstance(appType, Any, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
				Console.WriteLine("host: application " + app.GetType().FullName + " OnCreate");
				app.OnCreate();

				var activity = (Activity)Activator.CreateInstance(launcher, true);
				typeof(Activity).GetProperty("Application").GetSetMethod(true).Invoke(activity, new object[] { app });
				Step(activity, "create", "OnCreate " + launcher.FullName);
				Step(activity, "start", "OnStart");
				Step(activity, "resume", "OnResume");
				ShowWebViews(activity.Window.DecorView);

				if (stopAfterStart)
					ui.Add(null);
				else
				{
					Console.WriteLine("host: running; a line or the end of input stops it");
					new Thread(() => { Console.In.ReadLine(); ui.Add(null); }) { IsBackground = true }.Start();
				}
				for (Action posted; (posted = ui.Take()) != null;)
					posted();

				Step(activity, "pause", "OnPause");
				Step(activity, "stop", "OnStop");
				Step(activity, "destroy", "OnDestroy");
				Console.WriteLine("host: stopped");
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("host: " + ((e as TargetInvocationException)?.InnerException ?? e));
				return 1;
			}
		}

		// What the screen shows: each web view in the activity's window, its address and the size of the page it holds.
		static void ShowWebViews(Android.Views.View view)
		{
			if (view is Android.Webkit.WebView web)
				Console.WriteLine("host: web view " + web.Url + ", page of " + (web.Document?.Length ?? 0) + " characters");
			else if (view is Android.Views.ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					ShowWebViews(group.GetChildAt(i));
		}

		// The stand-in's Activity runs each step as Android does (OnCreate then its options menu, OnResume then
		// OnPostResume); the steps are protected, so the host reaches them by reflection.
		static void Step(Activity activity, string what, string line)
		{
			Console.WriteLine("host: " + line);
			typeof(Activity).GetMethod("Dispatch", Any).Invoke(activity, new object[] { what, null });
		}
	}
}
