using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AppBase.X.UIX;
using CefSharp.WinForms;
using EvviRel.AppBase.X;
using MOT;
using MOT.ViewModel.Login;
using MOT_Win.Winform;
using Platform_Win;
using Platform_Win.Controls;
using Xunit;

namespace Tests.WelveVik
{
	// The jobs that the login screen offers without a server, on the Windows program started as
	// StartTests does, in a domain of its own (its working folder holds AppConfig.json, whose only
	// server, http://127.0.0.1:8080/, does not listen). The pages are driven as their scripts
	// would: CsJsInterop.call(pageId, "bindKoObservable" | "updateProperty" | "execute", args).
	[Collection(Collection)]
	public partial class LoginJobsTests
	{
		// StartTests runs in this collection too, so this program's domain is made before the
		// start test unloads its own.
		public const string Collection = "WelveVik program";

		[CollectionDefinition(Collection)]
		public class ProgramCollection : ICollectionFixture<Program>
		{
		}

		private readonly Program program;

		public LoginJobsTests(Program program)
		{
			this.program = program;
		}

		// Settings: the login page's SettingsCommand opens the settings page, which starts from the
		// stored server address; the address typed there is stored when the page is left and
		// switches the login command off (no address) and on (an address).
		[Fact]
		public void SettingsStoreTheServerAddressThatTheLoginUses()
		{
			var facts = program.Run(nameof(Settings));
			Assert.Equal(new[]
			{
				"settings page: True",
				"address shown: http://127.0.0.1:8080/",
				"stored: , login enabled: False",
				"address shown: ",
				"stored: http://127.0.0.1:8080/, login enabled: True",
			}, facts);
		}

		// Login while the server is unreachable: the login command goes through the application's
		// communication manager, fails on the connection and shows the program's message in a
		// dialog over the login screen once the wait indicator is gone; the screen stays usable (a
		// second attempt ends the same way).
		[Fact]
		public void LoginWithoutServerShowsTheConnectionErrorOverTheLoginScreen()
		{
			var facts = program.Run(nameof(Login));
			Assert.Equal(new[]
			{
				"dialog: No connection available!, on top of LoginViewModel, login enabled: True",
				"dialog: No connection available!, on top of LoginViewModel, login enabled: True",
			}, facts);
		}

		private static void Settings()
		{
			var login = LoginPage();
			var loginVm = (LoginViewModel)Stack.Last.Model;
			for (int round = 0; round < 2; round++)
			{
				Call(login, "bindKoObservable", "settings", "SettingsCommand");
				Call(login, "execute", "{\"key\":\"settings\"}");
				var settings = AddedScreen("/settings/SettingsView.html", round + 1);
				if (round == 0)
					Fact("settings page: " + Browser.LoadFrame(settings.Item2 + "?page_id=" + settings.Item1).Contains("ServerAddresses"));
				Fact("address shown: " + Call(settings.Item1, "bindKoObservable", "address", "ServerAddress").Trim('"'));
				Call(settings.Item1, "updateProperty", "address", round == 0 ? "" : "http://127.0.0.1:8080/");
				Call(settings.Item1, "bindKoObservable", "back", "BackCommand");
				Call(settings.Item1, "execute", "{\"key\":\"back\"}");
				WaitFor(() => Stack.Last.Model == loginVm);
				Fact("stored: " + MLApplication.MLInstance.Preferences.SelectedServerAddress + ", login enabled: " + loginVm.LoginCommand.IsEnabled);
			}
		}

		private static void Login()
		{
			var login = LoginPage();
			Call(login, "bindKoObservable", "user", "Username");
			Call(login, "updateProperty", "user", "tech");
			Call(login, "bindKoObservable", "password", "Password");
			Call(login, "updateProperty", "password", "secret");
			Call(login, "bindKoObservable", "login", "LoginCommand");
			for (int attempt = 0; attempt < 2; attempt++)
			{
				Call(login, "execute", "{\"key\":\"login\"}");
				WaitFor(() => Stack.Dialogs.Count > 0 && Script("setWaitVisible(").LastOrDefault() == "setWaitVisible(false)");
				var message = XApplication.Instance.GetLastDialogWrapper()?.GetModel() as YesNoCancelDialogVM;
				Fact("dialog: " + message?.Message + ", on top of " + Stack.Last.Model.GetType().Name
					+ ", login enabled: " + ((LoginViewModel)Stack.Last.Model).LoginCommand.IsEnabled);
				if (message != null)
					XApplication.Instance.CloseDialog(message);
				WaitFor(() => Stack.Dialogs.Count == 0);
			}
		}

		// The program, started once in a domain of its own for the jobs of this class. The domain
		// stays until the process ends (under Mono, a domain created after another was unloaded
		// may crash while it starts); the window is closed when the collection is done.
		public sealed class Program : IDisposable
		{
			private readonly AppDomain domain;

			public Program()
			{
				var tests = typeof(LoginJobsTests).Assembly.Location;
				var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(tests), ConfigurationFile = tests + ".config" };
				domain = AppDomain.CreateDomain("WelveVik jobs", null, setup);
				var folder = Environment.CurrentDirectory;
				try
				{
					domain.DoCallBack(Start);
				}
				finally
				{
					Environment.CurrentDirectory = folder;
				}
			}

			public string[] Run(string job)
			{
				domain.SetData("job", job);
				domain.SetData("facts", "");
				domain.DoCallBack(RunJob);
				return ((string)domain.GetData("facts")).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			}

			public void Dispose()
			{
				domain.DoCallBack(Stop);
			}
		}

		private static DesktopForm Window;

		// In the program's domain: starts it from its folder (AppConfig.json) and shows its window.
		private static void Start()
		{
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			var type = typeof(MlWinApplication).Assembly.GetType("WelveVik.WelveVikApplication");
			var program = (MlWinApplication)Activator.CreateInstance(type, true);
			program.Start();
			Window = (DesktopForm)program.MainForm;
			Window.Show();
			Browser = Window.WebView.Browser;
		}

		private static void RunJob()
		{
			try
			{
				typeof(LoginJobsTests).GetMethod((string)AppDomain.CurrentDomain.GetData("job"), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
			}
			catch (Exception e)
			{
				Fact((e.InnerException ?? e).ToString().Replace('\n', ' '));
			}
		}

		private static void Stop()
		{
			MLApplication.MLInstance.StopCommunicationManager();
			Window.Dispose();
		}

		private static ChromiumWebBrowser Browser;

		private static global::EvviRel.AppBase.ScreenStack Stack => WinPlatform.Instance.NavigationHandler.ScreenStack;

		private static void Fact(string fact)
		{
			AppDomain.CurrentDomain.SetData("facts", AppDomain.CurrentDomain.GetData("facts") + fact + "\n");
		}

		private static string LoginPage() => AddedScreen("/settings/LoginView.html", 1).Item1;

		// Page id and address of the count-th screen of that page that the desktop page added.
		private static Tuple<string, string> AddedScreen(string page, int count)
		{
			WaitFor(() => Script("addScreen(").Count(s => s.Contains(page)) >= count);
			var match = Regex.Match(Script("addScreen(").Last(s => s.Contains(page)), @"addScreen\('([^']+)','([^']+)'");
			return Tuple.Create(match.Groups[1].Value, match.Groups[2].Value);
		}

		private static string[] Script(string start)
		{
			lock (Browser.ExecutedScripts)
				return Browser.ExecutedScripts.Where(s => s.StartsWith(start)).ToArray();
		}

		private static string Call(string pageId, string method, params string[] args)
		{
			return Browser.JavascriptObjectRepository.Call("CsJsInterop", "call", pageId, method, Newtonsoft.Json.JsonConvert.SerializeObject(args)) as string ?? "";
		}

		private static void WaitFor(Func<bool> condition)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed > TimeSpan.FromSeconds(20))
					throw new TimeoutException();
				Application.DoEvents();
			}
		}
	}
}
