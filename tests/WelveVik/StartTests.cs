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
				domain.DoCallBack(StartAndReachTheLoginPage);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		private static void StartAndReachTheLoginPage()
		{
			var type = typeof(MlWinApplication).Assembly.GetType("WelveVik.WelveVikApplication");
			var program = (MlWinApplication)Activator.CreateInstance(type, true);
			program.Start();

			var window = Assert.IsType<DesktopForm>(program.MainForm);
			try
			{
				Assert.Equal("EvveTra MOT", window.Text);
				window.Show();
				var browser = window.WebView.Browser;
				string addScreen = null;
				var clock = Stopwatch.StartNew();
				while (addScreen == null && clock.Elapsed < TimeSpan.FromSeconds(60))
				{
					Application.DoEvents();
					lock (browser.ExecutedScripts)
						addScreen = browser.ExecutedScripts.FirstOrDefault(s => s.StartsWith("addScreen(") && s.Contains("/settings/LoginView.html"));
				}
				Assert.NotNull(addScreen);
				Assert.Contains("<html", browser.Page);

				// The frame the desktop page's addScreen(pageId, url, align) makes: url?page_id=pageId.
				var args = Regex.Match(addScreen, @"addScreen\('([^']+)','([^']+)'");
				var page = browser.LoadFrame(args.Groups[2].Value + "?page_id=" + args.Groups[1].Value);
				Assert.NotNull(page);
				Assert.Contains("Username", page);
				Assert.Contains("id=\"password\"", page);
				Assert.Contains("LoginCommand", page);
				Assert.Contains("SettingsCommand", page);
			}
			finally
			{
				window.Dispose();
			}
		}
	}
}
