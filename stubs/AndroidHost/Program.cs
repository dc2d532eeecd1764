// Stand-in host: plays Android's part for the Android program, which no device runs here. It loads the program's
// assembly (EvveTraDroid.dll beside it, or the path given), creates the class marked [Application] and the activity
// marked [Activity(MainLauncher = true)] as Android would, and runs the activity's lifecycle on the Android stand-in
// (stubs/Android): OnCreate, OnStart, OnResume, then, when told to stop (a line other than a page call, the end of
// standard input, or --stop-after-start), OnPause, OnStop, OnDestroy. It prints one line a step, and one each time a
// web view of the window shows a page it did not show before. No logic of the program is here.
// While it runs, a line "call <page> <method> <arguments as a JSON array>" plays the page's script: it calls the
// object that the program bound to the web view of that page (the newest one showing it) as CsJsInterop, as
// CsJsInterop.call(pageId, method, arguments) in the page would, on the reader's thread as Android's bridge thread
// does, and prints "host: call <method> answered <result>" or "host: call <method> failed: <error>".
// An activity that the program starts in another app (an intent without a component of the program, such as a web
// address to view, which Android hands to the browser) is printed as "host: activity <action> <data>", and the
// program's activity then goes to the background as under that app (OnPause, OnStop); a line "return" brings it back
// to the front, as when the user returns from that app (OnRestart, OnStart, OnResume).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace AndroidHost
{
	public static class Program
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// The process ends at once after the last step, as Android ends an app's process: the runtime's own shutdown
		// waits to suspend the program's threads, which may be at work then (a synchronisation), and can hang.
		public static void Main(string[] args)
		{
			int code = Run(args);
			Console.Out.Flush();
			Console.Error.Flush();
			_exit(code);
		}

		[System.Runtime.InteropServices.DllImport("libc")]
		static extern void _exit(int status);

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
					Console.WriteLine("host: running; a line \"call <page> <method> <arguments>\" calls the page's bridge, another line or the end of input stops it");
					new Thread(() =>
					{
						for (string line; (line = Console.In.ReadLine()) != null && (line.StartsWith("call ") || line == "return");)
							if (line == "return")
								ui.Add(() =>
								{
									Step(activity, "restart", "OnRestart");
									Step(activity, "start", "OnStart");
									Step(activity, "resume", "OnResume");
								});
							else
							{
								Call(activity, ui, line.Split(new[] { ' ' }, 4));
								ui.Add(() => { });
							}
						ui.Add(null);
					}) { IsBackground = true, Name = "JavaBridge" }.Start();
				}
				for (Action posted; (posted = ui.Take()) != null;)
				{
					posted();
					ShowWebViews(activity.Window.DecorView);
					OtherApps(activity);
				}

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

		static int activitiesSeen;

		// The activities that the program started in other apps since last looked at: each is printed, and the program's
		// activity goes to the background under the first.
		static void OtherApps(Activity activity)
		{
			List<Android.Content.Intent> started;
			lock (Android.Content.Services.StartedActivities)
			{
				started = Android.Content.Services.StartedActivities.Skip(activitiesSeen).Where(i => i.Component == null).ToList();
				activitiesSeen = Android.Content.Services.StartedActivities.Count;
			}
			foreach (var intent in started)
				Console.WriteLine("host: activity " + intent.Action + " " + intent.DataString);
			if (started.Count > 0)
			{
				Step(activity, "pause", "OnPause");
				Step(activity, "stop", "OnStop");
			}
		}

		// What the screen shows: each web view in the activity's window that shows a page it did not show when last
		// looked at, with its address and the size of the page it holds.
		static readonly ConditionalWeakTable<Android.Webkit.WebView, string> shown = new ConditionalWeakTable<Android.Webkit.WebView, string>();

		static void ShowWebViews(Android.Views.View view)
		{
			foreach (var web in WebViews(view))
			{
				string page = web.Url + ", page of " + (web.Document?.Length ?? 0) + " characters";
				if (shown.TryGetValue(web, out var before) && before == page)
					continue;
				shown.Remove(web);
				shown.Add(web, page);
				Console.WriteLine("host: web view " + page);
			}
		}

		static IEnumerable<Android.Webkit.WebView> WebViews(Android.Views.View view)
		{
			if (view is Android.Webkit.WebView web)
				yield return web;
			else if (view is Android.Views.ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					foreach (var inner in WebViews(group.GetChildAt(i)))
						yield return inner;
		}

		// A call of the page's script: the newest web view of the window showing the page (its address ends with it)
		// gives the object bound as CsJsInterop and the page's id (which the program hands the page's view); its
		// method exported as "call" is called here, off the UI thread.
		static void Call(Activity activity, BlockingCollection<Action> ui, string[] words)
		{
			string method = words.Length > 2 ? words[2] : "";
			try
			{
				if (words.Length < 3)
					throw new ArgumentException("call <page> <method> <arguments as a JSON array>");
				Android.Webkit.WebView web = null;
				using (var found = new ManualResetEventSlim())
				{
					ui.Add(() => { web = WebViews(activity.Window.DecorView).LastOrDefault(w => w.Url?.EndsWith(words[1]) == true); found.Set(); });
					found.Wait();
				}
				if (web == null)
					throw new InvalidOperationException("no web view shows " + words[1]);
				var bridge = web.GetJavascriptInterface("CsJsInterop") ?? throw new InvalidOperationException("nothing bound as CsJsInterop");
				var call = bridge.GetType().GetMethods().First(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == "call");
				Android.Views.View page = web;
				while (page != null && !(page is EvviRel.AppBase.HtmlBinding.IWebView))
					page = page.Parent as Android.Views.View;
				string pageId = (page as EvviRel.AppBase.HtmlBinding.IWebView)?.WebViewHandler?.PageId;
				object answer = call.Invoke(bridge, new object[] { pageId, method, words.Length > 3 ? words[3] : "[]" });
				Console.WriteLine("host: call " + method + " answered " + (answer ?? "").ToString().Replace('\n', ' '));
			}
			catch (Exception e)
			{
				Console.WriteLine("host: call " + method + " failed: " + ((e as TargetInvocationException)?.InnerException ?? e).Message.Replace('\n', ' '));
			}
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
