using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MOT_Win.Winform;
using Platform_Win.Controls;
using Xunit;

namespace Tests.WelveVik
{
	[Collection(LoginJobsTests.Collection)]
	public class StartTests
	{
		// The Windows program's start (WelveVikApplication through MlWinApplication.Start, on
		// EvveTraWinPlatform): the main window is the UIX desktop titled "EvveTra MOT", the desktop
		// page places the login screen in a frame, and that frame gets the login view model's page.
		[Fact]
		public void StartOpensTheMainWindowOnTheLoginPage()
		{
			// The program runs in a domain of its own, so the application it leaves behind (and
			// its finalizers) goes with the domain and the other tests see none.
			var tests = typeof(StartTests).Assembly.Location;
			var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(tests), ConfigurationFile = tests + ".config" };
			var domain = AppDomain.CreateDomain("WelveVik", null, setup);
			try
			{
				domain.DoCallBack(Start);

				Assert.Equal(nameof(DesktopForm), domain.GetData("window"));
				Assert.Equal("EvveTra MOT", domain.GetData("title"));
				Assert.Contains("<html", (string)domain.GetData("desktop"));
				Assert.Matches(@"^addScreen\('[^']+','http://this.is.fake/settings/LoginView.html'", (string)domain.GetData("addScreen"));
				var login = (string)domain.GetData("login");
				Assert.Contains("Username", login);
				Assert.Contains("id=\"password\"", login);
				Assert.Contains("LoginCommand", login);
				Assert.Contains("SettingsCommand", login);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		// Starts the program, shows its window until the desktop page adds the login screen, and
		// loads that screen's frame (url?page_id=pageId) as the desktop page would.
		private static void Start()
		{
			var type = typeof(MlWinApplication).Assembly.GetType("WelveVik.WelveVikApplication");
			var program = (MlWinApplication)Activator.CreateInstance(type, true);
			program.Start();

			var data = AppDomain.CurrentDomain;
			var window = program.MainForm;
			data.SetData("window", window.GetType().Name);
			data.SetData("title", window.Text);
			if (!(window is DesktopForm desktop))
				return;
			try
			{
				window.Show();
				var browser = desktop.WebView.Browser;
				string addScreen = null;
				var clock = Stopwatch.StartNew();
				while (addScreen == null && clock.Elapsed < TimeSpan.FromSeconds(60))
				{
					Application.DoEvents();
					lock (browser.ExecutedScripts)
						addScreen = browser.ExecutedScripts.FirstOrDefault(s => s.StartsWith("addScreen(") && s.Contains("/settings/LoginView.html"));
				}
				data.SetData("desktop", browser.Page);
				data.SetData("addScreen", addScreen);
				var frame = addScreen == null ? null : Regex.Match(addScreen, @"addScreen\('([^']+)','([^']+)'");
				if (frame != null)
					data.SetData("login", browser.LoadFrame(frame.Groups[2].Value + "?page_id=" + frame.Groups[1].Value));
			}
			finally
			{
				window.Dispose();
			}
		}
	}
}
