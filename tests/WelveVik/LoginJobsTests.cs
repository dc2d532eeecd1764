using System;
using System.IO;
using System.Linq;
using System.Text;
using AppBase.X.UIX;
using EvviRel.AppBase.X;
using MOT;
using MOT.Managers;
using MOT.Synchronization;
using MOT.ViewModel.ChangePassword;
using MOT.ViewModel.Login;
using MOT.ViewModel.MainMenu;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The jobs of the login screen, on the Windows program against the server stand-in
	// (WelveVikProgram).
	[Collection(WelveVikProgram.Collection)]
	public class LoginJobsTests
	{
		private readonly WelveVikProgram program;

		public LoginJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// Settings: the login page's SettingsCommand opens the settings page, which starts from the
		// stored server address; the address typed there is stored when the page is left and
		// switches the login command off (no address) and on (an address).
		[Fact]
		public void SettingsStoreTheServerAddressThatTheLoginUses()
		{
			var facts = program.Run(GetType(), nameof(Settings));
			Assert.Equal(new[]
			{
				"settings page: True",
				"address shown: " + program.Address,
				"stored: , login enabled: False",
				"address shown: ",
				"stored: " + program.Address + ", login enabled: True",
			}, facts);
		}

		// Login while the server is unreachable: the login command goes through the application's
		// communication manager, fails on the connection and shows the program's message in a
		// dialog over the login screen once the wait indicator is gone; the screen stays usable (a
		// second attempt ends the same way).
		[Fact]
		public void LoginWithoutServerShowsTheConnectionErrorOverTheLoginScreen()
		{
			program.StopServer();
			try
			{
				Assert.Equal(new[]
				{
					"dialog: No connection available!, on top of LoginViewModel, login enabled: True",
					"dialog: No connection available!, on top of LoginViewModel, login enabled: True",
				}, program.Run(GetType(), nameof(LoginTwice)));
			}
			finally
			{
				program.StartServer();
			}
		}

		// L6: the login screen's settings send the program's log files with the user name and
		// password typed there (no session yet); the stand-in keeps them for that user.
		[Fact]
		public void SendLogFilesFromTheLoginSettings()
		{
			var before = LogFiles();
			Assert.Equal(new[] { "message: Log files successfully sent" }, program.Run(GetType(), nameof(SendLogFromSettings)));
			Assert.True(LogFiles() > before);
		}

		// C2: the configuration menu sends the log files after the user confirms, in the session.
		[Fact]
		public void SendLogFilesFromTheConfigurationMenu()
		{
			var before = LogFiles();
			Assert.Equal(new[] { "confirm: You are going to send the LOG files to the server. Proceed?", "message: Log files successfully sent" },
				program.Run(GetType(), nameof(SendLogFromConfiguration)));
			Assert.True(LogFiles() > before);
		}

		// C1: changing the password: a wrong current password is refused with the stand-in's
		// message on the page; the right one stores the new password, so the old one then fails
		// ("Access denied") and the new one logs in. The seed's password is put back afterwards.
		[Fact]
		public void ChangePasswordReplacesTheOldOne()
		{
			try
			{
				Assert.Equal(new[]
				{
					"error: The current password is not correct",
					"changed, back on: " + true,
					"old password: Access denied",
					"new password logs in: True",
				}, program.Run(GetType(), nameof(ChangePassword)));
				Assert.Equal("secret2", program.Server.Store.Scalar("select password from users where username = 'tech'"));
			}
			finally
			{
				program.Server.Store.Execute("update users set password = 'secret' where username = 'tech'");
			}
		}

		// M39: logging out from the menu brings back the login screen, and the stand-in ends the
		// session (notifyLogout).
		[Fact]
		public void LogoutEndsTheSession()
		{
			var facts = program.Run(GetType(), nameof(LogOut));
			Assert.Equal("screen: LoginViewModel", facts[1]);
			var token = facts[0].Substring("session: ".Length);
			WaitFor(() => program.Server.Store.Scalar("select logged_out from sessions where token = @token", new { token }) != null);
		}

		private int LogFiles() => Convert.ToInt32(program.Server.Store.Scalar("select count(*) from log_files where username = 'tech'"));

		private static void SendLogFromSettings()
		{
			AtLoginScreen();
			var login = LoginPage();
			var shown = Script("addScreen(").Count(s => s.Contains("/settings/SettingsView.html"));
			Click(login, "settings", "SettingsCommand");
			var settings = AddedScreen("/settings/SettingsView.html", shown + 1).Item1;
			Enter(settings, "username", "Username", "tech");
			Enter(settings, "password", "Password", "secret");
			Click(settings, "send", "SendLogToServerCommand");
			Fact("message: " + Dialog());
			Click(settings, "back", "BackCommand");
			WaitFor(() => Screen() == "LoginViewModel");
		}

		private static void SendLogFromConfiguration()
		{
			LoggedIn();
			MenuShown();
			var config = Opened("/Configuration.html", () => Menu("ConfigurationCommand"));
			Click(config, "sendLog", "SendLogToServerCommand");
			var confirm = DialogModel<YesNoCancelDialogVM>(d => d.Message?.Contains("LOG files") == true);
			Fact("confirm: " + confirm.Message);
			confirm.YesCommand.Execute(null);
			Fact("message: " + Dialog());
		}

		private static void ChangePassword()
		{
			LoggedIn();
			MenuShown();
			var config = Opened("/Configuration.html", () => Menu("ConfigurationCommand"));
			var page = Opened("/settings/ChangePassword.html", () => Click(config, "changePassword", "ChangePasswordCommand"));
			WaitFor(() => Stack.Last.Model is ChangePasswordViewModel);
			var vm = (ChangePasswordViewModel)Stack.Last.Model;
			Enter(page, "actualpassword", "ActualPassword", "wrong");
			Enter(page, "newpassword", "NewPassword", "secret2");
			Enter(page, "newpasswordconfirmed", "NewPasswordConfirmed", "secret2");
			// The page's action bar runs the screen's menu command (OK).
			vm.Menus.First().Execute(null);
			LoginTests.Settled();
			Fact("error: " + vm.ErrorMsg);
			Enter(page, "actualpassword", "ActualPassword", "secret");
			// Pressed again later than the command's guard against a double press (200 ms).
			System.Threading.Thread.Sleep(500);
			vm.Menus.First().Execute(null);
			WaitFor(() => !(Stack.Last?.Model is ChangePasswordViewModel));
			Fact("changed, back on: " + (Screen() != "ChangePasswordViewModel"));
			LogIn("tech", "secret");
			Fact("old password: " + Dialog());
			LogIn("tech", "secret2");
			Fact("new password logs in: " + (Screen() != "LoginViewModel" && MLApplication.MLInstance.ResourceModel.UserInfo?.Username == "tech"));
			LoggedIn("tech", "secret2");
		}

		private static void LogOut()
		{
			LoggedIn();
			Fact("session: " + MLApplication.MLInstance.ResourceModel.UserInfo.SessionToken);
			MenuShown();
			Menu("LogoutCommand");
			WaitFor(() => Screen() == "LoginViewModel");
			Fact("screen: " + Screen());
		}

		/// <summary>
		/// The main menu shown beside the screens; after the login the program may have taken it
		/// away for a screen it forces (the van stock choice), and shows it again as it does after
		/// that screen.
		/// </summary>
		public static void MenuShown()
		{
			// What the login queued (the sync, then the screens it forces) has run first.
			LoginTests.Settled();
			var ui = new System.Threading.ManualResetEventSlim();
			MLApplication.MLInstance.PostponeExecuteInUI(() => ui.Set());
			ui.Wait(TimeSpan.FromSeconds(30));
			if (Stack.MainMenu == null)
				MLApplication.MLInstance.PostponeExecuteInUI(() => MLApplication.MLInstance.ShowMainMenu());
			WaitFor(() => Stack.MainMenu?.Model is MlMainMenuViewModel);
			CloseDialogs();
		}

		/// <summary>
		/// Page id of the screen of that page that the action opens, once its frame has loaded and
		/// the page can call its view model.
		/// </summary>
		public static string Opened(string page, Action open)
		{
			var shown = Script("addScreen(").Count(s => s.Contains(page));
			open();
			var id = AddedScreen(page, shown + 1).Item1;
			WaitFor(() => Platform_Win.Controls.WebView.JsBridge.GetHandlerByPageId(id) != null);
			return id;
		}

		/// <summary>The model of the dialog on top once it is of that type and the wait indicator is gone.</summary>
		public static T DialogModel<T>(Func<T, bool> which) where T : XViewModel
		{
			WaitFor(() => XApplication.Instance.GetLastDialogWrapper()?.GetModel() is T model && which(model) && Script("setWaitVisible(").LastOrDefault() == "setWaitVisible(false)");
			return (T)XApplication.Instance.GetLastDialogWrapper().GetModel();
		}

		private static void Settings()
		{
			AtLoginScreen();
			var login = LoginPage();
			var loginVm = (LoginViewModel)Stack.Last.Model;
			for (int round = 0; round < 2; round++)
			{
				var shown = Script("addScreen(").Count(s => s.Contains("/settings/SettingsView.html"));
				Click(login, "settings", "SettingsCommand");
				var settings = AddedScreen("/settings/SettingsView.html", shown + 1);
				if (round == 0)
					Fact("settings page: " + Browser.LoadFrame(settings.Item2 + "?page_id=" + settings.Item1).Contains("ServerAddresses"));
				Fact("address shown: " + Call(settings.Item1, "bindKoObservable", "address", "ServerAddress").Trim('"'));
				Call(settings.Item1, "updateProperty", "address", round == 0 ? "" : (string)System.AppDomain.CurrentDomain.GetData("address"));
				Click(settings.Item1, "back", "BackCommand");
				WaitFor(() => Stack.Last.Model == loginVm);
				// The settings' change notifications raised off the UI thread reach the login screen
				// when the program delivers them on its UI thread.
				Platform_Win.WinEventHandler.NotifyAllBindablePendings();
				Fact("stored: " + MLApplication.MLInstance.Preferences.SelectedServerAddress + ", login enabled: " + loginVm.LoginCommand.IsEnabled);
			}
		}

		private static void LoginTwice()
		{
			AtLoginScreen();
			var login = LoginPage();
			Enter(login, "user", "Username", "tech");
			Enter(login, "password", "Password", "secret");
			for (int attempt = 0; attempt < 2; attempt++)
			{
				Click(login, "login", "LoginCommand");
				Fact("dialog: " + Dialog() + ", on top of " + Stack.Last.Model.GetType().Name
					+ ", login enabled: " + ((LoginViewModel)Stack.Last.Model).LoginCommand.IsEnabled);
			}
		}
	}
}
