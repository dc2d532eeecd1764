using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MOT;
using Platform_Win.Controls;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	[Collection(WelveVikProgram.Collection)]
	public class StartTests
	{
		private readonly WelveVikProgram program;

		public StartTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// The Windows program's start (WelveVik.exe's Main: WelveVikApplication through
		// MlWinApplication, on EvveTraWinPlatform): the main window is the UIX desktop titled
		// "EvveTra MOT", the desktop page places the login screen in a frame, and that frame gets
		// the login view model's page.
		[Fact]
		public void StartOpensTheMainWindowOnTheLoginPage()
		{
			var facts = program.Run(GetType(), nameof(Start));
			Assert.Equal(new[] { "window: DesktopForm, EvveTra MOT", "desktop page: True" }, facts.Take(2));
			Assert.Matches(@"^addScreen\('[^']+','http://this.is.fake/settings/LoginView.html'", facts[2]);
			Assert.Contains("Username", facts[3]);
			Assert.Contains("id=\"password\"", facts[3]);
			Assert.Contains("LoginCommand", facts[3]);
			Assert.Contains("SettingsCommand", facts[3]);
		}

		// L1 and M39 on the local database of a fresh start (no other test of this class logs in):
		// logged out while the login's sync still runs, whose new lookup files ask for the active
		// task's sync after the logout has dropped the sync manager; the login screen comes back
		// with no error.
		[Fact]
		public void LogoutDuringTheFirstLoginsSyncShowsNoError()
		{
			Assert.Equal(new[] { "screen: LoginViewModel" }, program.Run(GetType(), nameof(LogOutDuringTheFirstSync)));
		}

		private static void LogOutDuringTheFirstSync()
		{
			var login = LoginPage();
			Enter(login, "user", "Username", "tech");
			Enter(login, "password", "Password", "secret");
			Click(login, "login", "LoginCommand");
			// The sync begins with its manager.
			WaitFor(() => MLApplication.MLInstance.MOTModel.SynchronizationManager != null, 60);
			Application.OpenForms.OfType<DesktopForm>().Single().Invoke(new Action(() => MLApplication.MLInstance.Logout()));
			WaitFor(() => MLApplication.MLInstance.ResourceModel.UserInfo == null && Screen() == "LoginViewModel", 60);
			NoDialog();
			Fact("screen: " + Screen());
		}

		private static void Start()
		{
			AtLoginScreen();
			var window = Application.OpenForms.OfType<DesktopForm>().Single();
			Fact("window: " + window.GetType().Name + ", " + window.Text);
			Fact("desktop page: " + Browser.Page.Contains("<html"));
			var addScreen = Script("addScreen(").Last(s => s.Contains("/settings/LoginView.html"));
			Fact(addScreen);
			var frame = Regex.Match(addScreen, @"addScreen\('([^']+)','([^']+)'");
			Fact(Browser.LoadFrame(frame.Groups[2].Value + "?page_id=" + frame.Groups[1].Value).Replace('\n', ' '));
		}
	}
}
