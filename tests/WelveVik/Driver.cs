using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AppBase.X.UIX;
using CefSharp.WinForms;
using EvviRel.AppBase.X;
using MOT;
using MOT_Win.Winform;
using Platform_Win;
using Platform_Win.Controls;

namespace Tests.WelveVik
{
	// Drives the Windows program in its domain (WelveVikProgram) as its pages' scripts would: the
	// desktop page adds each screen's frame (addScreen), and a page calls its view model through
	// CsJsInterop.call(pageId, "bindKoObservable" | "updateProperty" | "execute", args).
	public static class Driver
	{
		private static DesktopForm Window;

		public static ChromiumWebBrowser Browser { get; private set; }

		public static global::EvviRel.AppBase.ScreenStack Stack => WinPlatform.Instance.NavigationHandler.ScreenStack;

		// Waits until the program's Main has shown its window with its first screen: the login
		// screen, or the one after the login that the start runs for a stored user.
		public static void Started()
		{
			WaitFor(() => (Window = Application.OpenForms.OfType<DesktopForm>().FirstOrDefault()) != null, 120);
			Browser = Window.WebView.Browser;
			WaitFor(() => Screen() != "", 120);
			if (Screen() == "LoginViewModel")
				LoginPage();
		}

		public static void RunJob()
		{
			var job = ((string)AppDomain.CurrentDomain.GetData("job")).Split('|');
			try
			{
				Type.GetType(job[0]).GetMethod(job[1], System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(null, null);
			}
			catch (Exception e)
			{
				Fact((e.InnerException ?? e).ToString().Replace('\n', ' '));
			}
		}

		public static void Stop()
		{
			MLApplication.MLInstance.StopCommunicationManager();
			// Disposed, not closed: closing the main window ends the process (DesktopForm.OnFormClosed).
			Window.Invoke(new Action(Window.Dispose));
		}

		/// <summary>Notes a fact of the job for the test to compare.</summary>
		public static void Fact(string fact)
		{
			AppDomain.CurrentDomain.SetData("facts", AppDomain.CurrentDomain.GetData("facts") + fact + "\n");
		}

		/// <summary>Page id of the login screen shown last.</summary>
		public static string LoginPage()
		{
			// The login screen on top, whose page calls its view model (after a logout the page of
			// the one before may still be the last added for a moment).
			string id = null;
			WaitFor(() => Screen() == "LoginViewModel" && Platform_Win.Controls.WebView.JsBridge.GetHandlerByPageId(id = LastScreen("/settings/LoginView.html")) != null);
			return id;
		}

		/// <summary>Page id of the last screen of that page that the desktop page added.</summary>
		public static string LastScreen(string page)
		{
			string id = null;
			// The last one that the desktop page still shows (not removed since it was added).
			WaitFor(() => (id = Script("addScreen(").Where(s => s.Contains(page)).Select(s => Regex.Match(s, @"addScreen\('([^']+)'").Groups[1].Value).LastOrDefault()) != null
				&& !Script("removeScreen('" + id + "'").Any());
			return id;
		}

		/// <summary>Page id and address of the count-th screen of that page that the desktop page added.</summary>
		public static Tuple<string, string> AddedScreen(string page, int count)
		{
			WaitFor(() => Script("addScreen(").Count(s => s.Contains(page)) >= count);
			var match = Regex.Match(Script("addScreen(").Where(s => s.Contains(page)).ElementAt(count - 1), @"addScreen\('([^']+)','([^']+)'");
			return Tuple.Create(match.Groups[1].Value, match.Groups[2].Value);
		}

		/// <summary>The page that the desktop page's frame of that page id loads (addScreen, setMenu).</summary>
		public static string Frame(string pageId)
		{
			var shown = Script("").Last(s => (s.StartsWith("addScreen(") || s.StartsWith("setMenu(")) && s.Contains(pageId));
			return Browser.LoadFrame(System.Text.RegularExpressions.Regex.Match(shown, @"\('[^']+','([^']+)'").Groups[1].Value + "?page_id=" + pageId) ?? "";
		}

		public static string[] Script(string start)
		{
			lock (Browser.ExecutedScripts)
				return Browser.ExecutedScripts.Where(s => s.StartsWith(start)).ToArray();
		}

		public static string Call(string pageId, string method, params string[] args)
		{
			return Browser.JavascriptObjectRepository.Call("CsJsInterop", "call", pageId, method, Newtonsoft.Json.JsonConvert.SerializeObject(args)) as string ?? "";
		}

		/// <summary>Binds the page's element to the view model's path and sets it, as the page does when the user types.</summary>
		public static void Enter(string pageId, string element, string path, string value)
		{
			Call(pageId, "bindKoObservable", element, path);
			Update(pageId, element, value);
		}

		/// <summary>
		/// Sets the bound element's value as the page does when the user types, and returns once the
		/// view model holds it (called off the UI thread, the program queues the write as an event).
		/// </summary>
		public static void Update(string pageId, string element, string value)
		{
			Call(pageId, "updateProperty", element, value);
			Settled();
		}

		/// <summary>
		/// Waits until the program's events queued so far have run, and those that they queued in
		/// turn (a page's command runs as an event that queues the command's own): the program runs
		/// its events one after the other, so an event queued now runs after them.
		/// </summary>
		public static void Settled()
		{
			for (int pass = 0; pass < 3; pass++)
			{
				var done = new System.Threading.ManualResetEventSlim();
				global::EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(new global::EvviRel.AppBase.MEventHandler((ev, result) =>
				{
					done.Set();
					return null;
				}));
				if (!done.Wait(TimeSpan.FromSeconds(60)))
					throw new TimeoutException();
			}
		}

		/// <summary>
		/// Once the program's events have run, notes the message of a dialog left open: an action
		/// that ends cleanly leaves none (the program shows an error's message in one).
		/// </summary>
		public static void NoDialog()
		{
			Settled();
			if (Stack.Dialogs.Count > 0)
				Fact("dialog: " + OpenDialog<YesNoCancelDialogVM>()?.Message);
		}

		/// <summary>The view model of the last dialog of that type open over the screens (null while none is).</summary>
		public static T OpenDialog<T>(Func<T, bool> which = null) where T : XViewModel =>
			Stack.Dialogs.ToList().Select(d => d.Proxy?.WebViewHandler?.ViewModel).OfType<T>().LastOrDefault(which ?? (m => true));

		/// <summary>Binds the page's element to a command of the view model and executes it, as a click does.</summary>
		public static void Click(string pageId, string element, string command)
		{
			Call(pageId, "bindKoObservable", element, command);
			Call(pageId, "execute", "{\"key\":\"" + element + "\"}");
		}

		public static void WaitFor(Func<bool> condition, int seconds = 30)
		{
			var clock = Stopwatch.StartNew();
			while (!Holds(condition))
			{
				if (clock.Elapsed > TimeSpan.FromSeconds(seconds))
					throw new TimeoutException();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>A condition that read the program's state while the program changed it (a list being filled, a screen being replaced) is asked again.</summary>
		private static bool Holds(Func<bool> condition)
		{
			try
			{
				return condition();
			}
			catch (Exception e) when (e is InvalidOperationException || e is NullReferenceException)
			{
				return false;
			}
		}

		/// <summary>
		/// The message of the dialog on top, once the wait indicator is gone (a message box, which
		/// holds the program until it is answered, at once); the dialog is closed.
		/// </summary>
		public static string Dialog()
		{
			WaitFor(() => MessageBox() != null || Stack.Dialogs.Count > 0 && Script("setWaitVisible(").LastOrDefault() == "setWaitVisible(false)");
			var box = MessageBox();
			if (box != null)
				return (string)box.Invoke(new Func<string>(() => { var text = box.Controls.OfType<Label>().First().Text; box.Close(); return text; }));
			var dialog = Stack.Dialogs.ToList().LastOrDefault(d => d.Proxy?.WebViewHandler?.ViewModel is YesNoCancelDialogVM) ?? Stack.Dialogs.LastOrDefault();
			var message = dialog?.Proxy?.WebViewHandler?.ViewModel as YesNoCancelDialogVM;
			if (message != null)
				XApplication.Instance.CloseDialog(message);
			// Gone, while another dialog that the program opened meanwhile may stay.
			WaitFor(() => message == null ? Stack.Dialogs.Count == 0 : !Stack.Dialogs.Contains(dialog));
			return message?.Message;
		}

		/// <summary>The Windows message box that the program shows in place of its message dialog while Legacy View is on (null while none is open).</summary>
		public static YesNoCancelDialog MessageBox() => Application.OpenForms.OfType<YesNoCancelDialog>().FirstOrDefault(f => f.Visible);

		/// <summary>The message of the Windows message box that the action opens, answered with its first button (yes or OK).</summary>
		public static string Confirm(Action action)
		{
			action();
			WaitFor(() => MessageBox() != null);
			var box = MessageBox();
			var message = (string)box.Invoke(new Func<string>(() =>
			{
				var text = box.Controls.OfType<Label>().First().Text;
				box.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == box.PositiveButtonText).PerformClick();
				return text;
			}));
			// Answered once it is gone: a box that the answer opens is not this one.
			WaitFor(() => MessageBox() != box);
			return message;
		}

		/// <summary>Page id of the main menu that the desktop page shows beside the screens (setMenu).</summary>
		public static string MenuPage()
		{
			WaitFor(() => Script("setMenu(").Any());
			return Regex.Match(Script("setMenu(").Last(), @"setMenu\('([^']+)'").Groups[1].Value;
		}

		/// <summary>Clicks an item of the main menu (a command of the menu's view model), as the menu page does.</summary>
		public static void Menu(string command)
		{
			Click(MenuPage(), command, command);
		}

		/// <summary>
		/// Logged in (with the technician unless another user is named), no dialog open and the wait
		/// indicator gone: logs in from the login screen where needed.
		/// </summary>
		public static void LoggedIn(string user = "tech", string password = "secret")
		{
			// A screen is on top (none while the program changes the whole stack, as after a logout).
			WaitFor(() => Screen() != "");
			CloseDialogs();
			if (Screen() == "LoginViewModel")
				LogIn(user, password);
			WaitFor(() => Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)", 120);
			CloseDialogs();
		}

		/// <summary>Closes the dialogs that are open.</summary>
		public static void CloseDialogs()
		{
			var clock = Stopwatch.StartNew();
			while (Stack.Dialogs.Count > 0)
			{
				if (clock.Elapsed > TimeSpan.FromSeconds(30))
					throw new TimeoutException();
				// A dialog gone is awaited, not a lower count: the program may open more meanwhile,
				// and the one closed may be one it is still adding, so it closes again after a while.
				var open = Stack.Dialogs.ToArray();
				Window.Invoke(new Action(() => XApplication.Instance.CloseLastOpenDialog()));
				var wait = Stopwatch.StartNew();
				while (!open.Except(Stack.Dialogs.ToArray()).Any() && wait.Elapsed < TimeSpan.FromSeconds(2))
					System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>Brings the program back to the login screen: closes the dialogs and logs out (the menu's LogoutCommand) where a user is logged in.</summary>
		public static void AtLoginScreen()
		{
			CloseDialogs();
			if (Screen() == "LoginViewModel")
				return;
			Window.Invoke(new Action(() => MLApplication.MLInstance.Logout()));
			WaitFor(() => Screen() == "LoginViewModel");
			CloseDialogs();
		}

		/// <summary>The type name of the top screen's view model ("" while there is none).</summary>
		public static string Screen() => Stack.Last?.Model?.GetType().Name ?? "";

		/// <summary>Logs in from the login screen with the login button and waits for the first screen after it.</summary>
		public static void LogIn(string user = "tech", string password = "secret")
		{
			AtLoginScreen();
			var login = LoginPage();
			Enter(login, "user", "Username", user);
			Enter(login, "password", "Password", password);
			Click(login, "login", "LoginCommand");
			LoginEnded();
		}

		/// <summary>
		/// Waits for the end of a login: the first screen after it on top (none is while the program
		/// changes the whole stack), or the program's message open over the login screen; then for
		/// the steps that the login queued after its first screen (the van stock choice that takes
		/// its place for a user who has none).
		/// </summary>
		public static void LoginEnded()
		{
			WaitFor(() => Screen() != "LoginViewModel" && Screen() != ""
				|| OpenDialog<YesNoCancelDialogVM>() != null, 60);
			Settled();
		}
	}
}
