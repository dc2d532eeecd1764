using System.Linq;
using MOT;
using MOT.ViewModel.Login;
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
				// The command's state follows the stored address on the program's UI thread.
				try
				{
					WaitFor(() => loginVm.LoginCommand.IsEnabled == (round == 1), 10);
				}
				catch (System.TimeoutException)
				{
				}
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
