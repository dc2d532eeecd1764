using System;
using System.IO;
using System.Linq;
using System.Text;
using AppBase.X.UIX;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication;
using MOT.Managers;
using MOT.Synchronization;
using MOT.ViewModel.AppUpdate;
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
		// password typed there (no session yet); the stand-in keeps them for that user. A wrong
		// password ends with the program's message of the stand-in's refusal.
		[Fact]
		public void SendLogFilesFromTheLoginSettings()
		{
			var before = LogFiles();
			Assert.Equal(new[] { "message: Access denied", "message: Log files successfully sent" }, program.Run(GetType(), nameof(SendLogFromSettings)));
			Assert.True(LogFiles() > before);
		}

		// L1: the login asks the stand-in for the version that the program must run; a newer one
		// than the program's offers the mandatory update and the login goes no further.
		[Fact]
		public void LoginWithANewerServerVersionOffersTheUpdate()
		{
			program.Server.Store.Execute("update application_versions set version = '99.0.0.0', download_url = 'download/WelveVik.zip' where app_type = 135");
			try
			{
				Assert.Equal(new[] { "update: 0.0.0.0 -> 99.0.0.0, mandatory: True, login screen: True" }, program.Run(GetType(), nameof(LoginWithNewerVersion)));
			}
			finally
			{
				program.Server.Store.Execute("update application_versions set version = '0.0.0.0', download_url = null where app_type = 135");
			}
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

		// M40: with Legacy View on, every page comes from the server's page store: after a logout
		// the store's login page logs in again and the store's menu page follows; the store's task
		// list shows the planned tasks; the legacy menu's configuration screen sends the log files,
		// its confirmation and message being Windows message boxes.
		[Fact]
		public void LegacyViewLogsOutAndInAndSendsTheLogFiles()
		{
			var before = LogFiles();
			Assert.Equal(new[]
			{
				"login page: value: Username True",
				"menu page: command: ConfigurationCommand True",
				"planned list page: 1102 Keller AG, 1103 Rossi, 1104 Berger, 1105 Keller AG",
				"configuration page: command: SendLogToServerCommand True",
				"confirm: You are going to send the LOG files to the server. Proceed?",
				"message: Log files successfully sent",
			}, program.Run(GetType(), nameof(LegacyView)));
			Assert.True(LogFiles() > before);
		}

		// C1: changing the password: a new password against the policy that the page shows, and a
		// wrong current password, are refused with the stand-in's message on the page; the right
		// one stores the new password, so the old one then fails ("Access denied") and the new one
		// logs in. The seed's password is put back afterwards.
		[Fact]
		public void ChangePasswordReplacesTheOldOne()
		{
			try
			{
				Assert.Equal(new[]
				{
					"policy: At least 6 characters, one of them a digit, error: At least 6 characters, one of them a digit",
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

		// M31: the technician switches to the user multi: the first switch offers multi's two
		// profiles, the second with the profile chosen logs multi in; the stand-in opened multi's
		// session for the technician.
		[Fact]
		public void SwitchUserLogsInTheOtherUser()
		{
			Assert.Equal(new[] { "profiles: TECHNICIAN, DISPATCHER", "user: multi, profile: TECHNICIAN, menu: True" }, program.Run(GetType(), nameof(SwitchUser)));
			Assert.Equal("tech", program.Server.Store.Scalar("select switched_by from sessions where username = 'multi' and profile = 'TECHNICIAN' order by created desc limit 1"));
		}

		// M32: the user multi, logged in with TECHNICIAN, switches to DISPATCHER: the program logs
		// in again with it (doLogin) and the stand-in's session takes the new profile. Switch
		// pressed before a profile is chosen does nothing.
		[Fact]
		public void SwitchProfileLogsInWithTheOtherProfile()
		{
			var facts = program.Run(GetType(), nameof(SwitchProfile));
			Assert.Equal(new[] { "profiles: TECHNICIAN, DISPATCHER", "none chosen: SwitchProfileViewModel", "profile: DISPATCHER, menu: True" }, facts.Skip(1));
			var token = facts[0].Substring("session: ".Length);
			Assert.Equal("DISPATCHER", program.Server.Store.Scalar("select profile from sessions where token = @token", new { token }));
		}

		// M34: synchronising the active order from the menu runs the task sync of the active task
		// (which asks the stand-in for it, getActiveTaskInfo).
		[Fact]
		public void SynchroniseActiveOrderSyncsTheActiveTask()
		{
			Assert.Equal(new[] { "active task synchronised: True" }, program.Run(GetType(), nameof(SynchroniseActiveOrder)));
		}

		// M37, M38: going offline from the menu: the stand-in switches the user at once
		// (goOffline, QrOfflineStatus) and the program works offline; started again, it logs the
		// stored user in itself and comes to the main menu, which offers to go online; going
		// online asks for the password again, then the stand-in switches back (goOnline), the
		// program is online and its menu offers to go offline again.
		[Fact]
		public void GoOfflineAndOnline()
		{
			Assert.Equal(new[] { "offline: True" }, program.Run(GetType(), nameof(GoOffline)));
			program.Restart();
			Assert.Equal(new[] { "main menu after the restart, offline: True", "menu: go online true, go offline false", "password asked: True", "online: True", "menu: go online false, go offline true" },
				program.Run(GetType(), nameof(GoOnline)));
			Assert.Equal("1,0", string.Join(",", program.Server.Store.Rows("select offline from offline_processes where username = 'tech' order by id desc limit 2")
				.Select(r => r["offline"]).Reverse()));
		}

		// The main menu's counters show what the program's storages hold, and follow them: a
		// delivery that the delivery storage lists counts at once, and no more once gone.
		[Fact]
		public void MenuCountersFollowTheStorages()
		{
			Assert.Equal(new[] { "counters as stored: True", "deliveries after one more: +1", "after it is gone: +0" },
				program.Run(GetType(), nameof(MenuCounters)));
		}

		private int LogFiles() => Convert.ToInt32(program.Server.Store.Scalar("select count(*) from log_files where username = 'tech'"));

		private static void SendLogFromSettings()
		{
			AtLoginScreen();
			// The communication of the last session has ended (its thread notices a stop on its next round).
			var app = MLApplication.MLInstance;
			WaitFor(() => app.MonoService != null || app.MainCommunicationManager == null || app.MainCommunicationManager.Status == CommunicationManager.ConnectionStatus.Stopped);
			var login = LoginPage();
			var shown = Script("addScreen(").Count(s => s.Contains("/settings/SettingsView.html"));
			Click(login, "settings", "SettingsCommand");
			var settings = AddedScreen("/settings/SettingsView.html", shown + 1).Item1;
			WaitFor(() => Platform_Win.Controls.WebView.JsBridge.GetHandlerByPageId(settings) != null);
			Enter(settings, "username", "Username", "tech");
			foreach (var password in new[] { "nope", "secret" })
			{
				Enter(settings, "password", "Password", password);
				Click(settings, "send", "SendLogToServerCommand");
				Fact("message: " + DialogModel<YesNoCancelDialogVM>(d => true).Message);
				CloseDialogs();
			}
			Click(settings, "back", "BackCommand");
			WaitFor(() => Screen() == "LoginViewModel");
		}

		private static void LoginWithNewerVersion()
		{
			AtLoginScreen();
			var login = LoginPage();
			Enter(login, "user", "Username", "tech");
			Enter(login, "password", "Password", "secret");
			Click(login, "login", "LoginCommand");
			var update = DialogModel<AppUpdateViewModel>(d => true);
			Fact("update: " + update.CurrentVersion + " -> " + update.NewVersion + ", mandatory: " + update.MandatoryUpdate + ", login screen: " + (Screen() == "LoginViewModel"));
			CloseDialogs();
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
			Fact("message: " + DialogModel<YesNoCancelDialogVM>(d => d != confirm).Message);
			CloseDialogs();
		}

		private static void LegacyView()
		{
			LoggedIn();
			MenuShown();
			Enter(MenuPage(), "legacy", "LegacyView", "true");
			WaitFor(() => MLApplication.MLInstance.UIXStyleForceLegacy);
			try
			{
				Menu("LogoutCommand");
				var login = LoginPage();
				Fact("login page: value: Username " + Frame(login).Contains("data-bind=\"value: Username\""));
				LogIn();
				MenuShown();
				Fact("menu page: command: ConfigurationCommand " + Frame(MenuPage()).Contains("data-bind=\"command: ConfigurationCommand\""));
				Fact("planned list page: " + Rows(Opened("/task/TaskList.html", () => Menu("OpenScheduledTaskListCommand"))));
				var config = Opened("/Configuration.html", () => Menu("ConfigurationCommand"));
				Fact("configuration page: command: SendLogToServerCommand " + Frame(config).Contains("data-bind=\"command: SendLogToServerCommand\""));
				Fact("confirm: " + Confirm(() => Click(config, "sendLog", "SendLogToServerCommand")));
				Fact("message: " + Dialog());
			}
			finally
			{
				MLApplication.MLInstance.UIXStyleForceLegacy = false;
			}
		}

		/// <summary>A task list's rows as its page binds them: the rows of each group (the page's inner foreach), each row's Id and customer (the text after ExternalId).</summary>
		private static string Rows(string list)
		{
			var row = System.Text.RegularExpressions.Regex.Match(Frame(list), @"foreach: (\w+)"">\s*<li.*?text: ExternalId.*?text: ([\w.]+)""");
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.TaskList.MLTasksListViewModel model && model.ItemsSource.Any(g => g.TaskInfos.Any()));
			var groups = Newtonsoft.Json.Linq.JArray.Parse(Call(list, "bindKoObservable", "rows", "ItemsSource"));
			return string.Join(", ", groups.SelectMany(g => g[row.Groups[1].Value]).Select(t => t["Id"] + " " + t.SelectToken(row.Groups[2].Value)).OrderBy(r => r));
		}

		private static void ChangePassword()
		{
			LoggedIn();
			MenuShown();
			var config = Opened("/Configuration.html", () => Menu("ConfigurationCommand"));
			var page = Opened("/settings/ChangePassword.html", () => Click(config, "changePassword", "ChangePasswordCommand"));
			WaitFor(() => Stack.Last.Model is ChangePasswordViewModel);
			var vm = (ChangePasswordViewModel)Stack.Last.Model;
			Enter(page, "actualpassword", "ActualPassword", "secret");
			Enter(page, "newpassword", "NewPassword", "abc");
			Enter(page, "newpasswordconfirmed", "NewPasswordConfirmed", "abc");
			// The page's action bar runs the screen's menu command (OK).
			vm.Menus.First().Execute(null);
			Settled();
			Fact("policy: " + vm.PwPolicyDescription + ", error: " + vm.ErrorMsg);
			Enter(page, "actualpassword", "ActualPassword", "wrong");
			Enter(page, "newpassword", "NewPassword", "secret2");
			Enter(page, "newpasswordconfirmed", "NewPasswordConfirmed", "secret2");
			// Pressed again later than the command's guard against a double press (200 ms).
			System.Threading.Thread.Sleep(500);
			vm.Menus.First().Execute(null);
			Settled();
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

		private static void SwitchUser()
		{
			LoggedIn();
			MenuShown();
			try
			{
				var page = Opened("/settings/SwitchUser.html", () => Menu("SwitchUserCommand"));
				var vm = (SwitchUserViewModel)Stack.Last.Model;
				Enter(page, "username", "Username", "multi");
				Click(page, "switch", "SwitchCommand");
				Settled();
				// The program stops its communication while the user chooses.
				WaitFor(() => vm.Profiles.Count == 2 && MLApplication.MLInstance.MonoService == null);
				Fact("profiles: " + string.Join(", ", vm.Profiles));
				Enter(page, "profile", "Profile", "TECHNICIAN");
				Click(page, "switch", "SwitchCommand");
				Settled();
				MenuShown();
				var user = MLApplication.MLInstance.ResourceModel.UserInfo;
				Fact("user: " + user?.Username + ", profile: " + user?.Profile + ", menu: " + (Stack.MainMenu != null));
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static void SwitchProfile()
		{
			LogInWithProfile("multi", "TECHNICIAN");
			try
			{
				Fact("session: " + MLApplication.MLInstance.ResourceModel.UserInfo.SessionToken);
				MenuShown();
				var page = Opened("/settings/SwitchProfile.html", () => Menu("SwitchProfileCommand"));
				var vm = (SwitchProfileViewModel)Stack.Last.Model;
				// The page tells its view model when it is ready; the profiles are fetched then.
				Call(page, "NotifyKnockoutReady");
				WaitFor(() => vm.Profiles.Count == 2);
				Fact("profiles: " + string.Join(", ", vm.Profiles));
				Click(page, "switch", "SwitchCommand");
				NoDialog();
				Fact("none chosen: " + Screen());
				Enter(page, "profile", "NewProfile", "DISPATCHER");
				Click(page, "switch", "SwitchCommand");
				Settled();
				MenuShown();
				Fact("profile: " + MLApplication.MLInstance.ResourceModel.UserInfo?.Profile + ", menu: " + (Stack.MainMenu != null));
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static void SynchroniseActiveOrder()
		{
			LoggedIn();
			MenuShown();
			var before = TaskSync.LastActiveTaskSync;
			Menu("ForceSynchronizeActiveTaskCommand");
			Settled();
			Fact("active task synchronised: " + (TaskSync.LastActiveTaskSync > before));
		}

		private static void GoOffline()
		{
			LoggedIn();
			MenuShown();
			var offline = MLApplication.MLInstance.OfflineManager;
			Menu("EnableOfflineModeCommand");
			WaitFor(() => offline.IsOffline() && !offline.InTransition, 60);
			Fact("offline: " + offline.IsOffline());
		}

		private static void GoOnline()
		{
			// No login: the start logs the stored user in.
			WaitFor(() => Stack.MainMenu?.Model is MlMainMenuViewModel, 120);
			var offline = MLApplication.MLInstance.OfflineManager;
			Fact("main menu after the restart, offline: " + offline.IsOffline());
			MenuShown();
			Fact(OfflineMenu());
			Menu("DisableOfflineModeCommand");
			var password = DialogModel<UserAuthenticationViewModel>(d => true);
			Fact("password asked: " + (password.Username == "tech"));
			password.Password = "secret";
			password.LoginCommand.Execute(null);
			WaitFor(() => !offline.IsOffline() && !offline.InTransition, 60);
			Fact("online: " + !offline.IsOffline());
			MenuShown();
			Fact(OfflineMenu());
			// The sync round that going online started (all that the offline start could not
			// sync) has ended before the next job, which may switch the user.
			MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(MLApplication.MLInstance.ResourceModel.GetKey());
		}

		/// <summary>Which of the menu page's items of the offline mode are shown.</summary>
		private static string OfflineMenu()
		{
			return "menu: go online " + Call(MenuPage(), "bindKoObservable", "online", "DisableOfflineModeCommand.IsVisible")
				+ ", go offline " + Call(MenuPage(), "bindKoObservable", "offline", "EnableOfflineModeCommand.IsVisible");
		}

		private static void MenuCounters()
		{
			LoggedIn();
			MenuShown();
			var vm = (MlMainMenuViewModel)Stack.MainMenu.Model;
			var app = MLApplication.MLInstance;
			Fact("counters as stored: " + (vm.DeliveriesCount == (app.DeliveryManager?.Deliveries.Count ?? 0)
				&& vm.InventoryTaskCount == (global::MOT.Storage.InventoryCountStorage.Instance.ActiveInventoryTask == null ? 0 : 1)
				&& vm.PurchaseOrdersCount == (app.PurchaseOrderManager.GetAll()?.Count() ?? 0)
				&& vm.NotificationMessageCount == UserNotifications.Instance.NotificationsCount));
			var deliveries = app.DeliveryManager.Deliveries;
			var before = vm.DeliveriesCount;
			var delivery = new global::MOT.Storage.OM.Delivery();
			deliveries.Add(delivery);
			WaitFor(() => vm.DeliveriesCount != before);
			Fact("deliveries after one more: +" + (vm.DeliveriesCount - before));
			deliveries.Remove(delivery);
			WaitFor(() => vm.DeliveriesCount == before);
			Fact("after it is gone: +" + (vm.DeliveriesCount - before));
		}

		/// <summary>Logs in a user of several profiles with the one chosen on the login screen.</summary>
		private static void LogInWithProfile(string user, string profile)
		{
			AtLoginScreen();
			var login = LoginPage();
			var vm = (LoginViewModel)Stack.Last.Model;
			Enter(login, "user", "Username", user);
			Enter(login, "password", "Password", "secret");
			Click(login, "login", "LoginCommand");
			Settled();
			WaitFor(() => vm.Profiles.Count > 1 && MLApplication.MLInstance.MonoService == null);
			Enter(login, "profile", "Profile", profile);
			Click(login, "login", "LoginCommand");
			LoginEnded();
			LoggedIn(user);
		}

		/// <summary>
		/// The main menu shown beside the screens; after the login the program may have taken it
		/// away for a screen it forces (the van stock choice), and shows it again as it does after
		/// that screen.
		/// </summary>
		public static void MenuShown()
		{
			// What the login queued (the sync, then the screens it forces) has run first.
			Settled();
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

		/// <summary>The model of the last dialog of that type open once the wait indicator is gone.</summary>
		public static T DialogModel<T>(Func<T, bool> which) where T : XViewModel
		{
			T model = null;
			WaitFor(() => (model = OpenDialog(which)) != null && Script("setWaitVisible(").LastOrDefault() == "setWaitVisible(false)");
			return model;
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
				if (round > 0)
					WaitFor(() => Platform_Win.Controls.WebView.JsBridge.GetHandlerByPageId(settings.Item1) != null);
				if (round == 0)
					Fact("settings page: " + Browser.LoadFrame(settings.Item2 + "?page_id=" + settings.Item1).Contains("ServerAddresses"));
				Fact("address shown: " + Call(settings.Item1, "bindKoObservable", "address", "ServerAddress").Trim('"'));
				Update(settings.Item1, "address", round == 0 ? "" : (string)System.AppDomain.CurrentDomain.GetData("address"));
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
