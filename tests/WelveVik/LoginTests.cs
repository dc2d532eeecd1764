using System;
using System.Linq;
using System.Threading;
using EvviRel.AppBase;
using MOT;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel.Login;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// L1, the login screen against the server stand-in: the seeded users tech (one profile), multi
	// (two profiles) and otp (a one-time code), all with the password "secret".
	[Collection(WelveVikProgram.Collection)]
	public class LoginTests
	{
		/// <summary>The one-time code secret of the user otp in the stand-in's seed (login.sql).</summary>
		private const string OtpSecret = "JBSWY3DPEHPK3PXP";

		private const string CheckPage = "~/login/PageStoreCheck.html";

		private readonly WelveVikProgram program;

		public LoginTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// L1: the technician logs in with the login button; the stand-in checks the password and
		// opens the session with the user's one profile, the program shows its main menu, and the
		// sync after the login fills the local tables from the store: the texts (NLS), the grants
		// and parameters of the small-data sync (the organization's parameter over the general
		// one), the scheduling partitions, the page store, and the database files of the lists of
		// values (the sales service report's VAT and payment methods), the code lists and the code
		// map.
		[Fact]
		public void TechnicianLogsInAndTheSyncFillsTheLocalTables()
		{
			program.Server.Store.Execute("delete from web_pages where name = @name", new { name = CheckPage });
			program.Server.Store.Execute("insert into web_pages (name, content, postprocessing, changed) values (@name, @content, 0, @now)",
				new { name = CheckPage, content = System.Text.Encoding.UTF8.GetBytes("<html>store</html>"), now = DateTime.Now });
			Assert.Equal(new[]
			{
				"menu: True",
				"text: Scheduled tasks",
				"grant synced: True",
				"parameter: 20",
				"partitions: North, South",
				"page: <html>store</html>",
				"lists of values: SAR/TAX 8.1; SSR/PAYMENT_METHOD Cash, Card, Invoice",
				"code list: COUNTRY Switzerland, United Kingdom",
				"code map: FAULT_CODE/HEATING F01 Boiler does not start, F02 Pump noise",
			}, program.Run(GetType(), nameof(LogInTechnician)));
			Assert.Equal("TECHNICIAN", program.Server.Store.Scalar("select profile from sessions where username = 'tech' and logged_out is null order by created desc limit 1"));
		}

		// L1: a wrong password is refused by the stand-in (2009); the program shows its "Access
		// denied" over the login screen and opens no session.
		[Fact]
		public void WrongPasswordShowsAccessDeniedOverTheLoginScreen()
		{
			var sessions = program.Server.Store.Scalar("select count(*) from sessions");
			Assert.Equal(new[] { "dialog: Access denied, on top of LoginViewModel" }, program.Run(GetType(), nameof(LogInWithWrongPassword)));
			Assert.Equal(sessions, program.Server.Store.Scalar("select count(*) from sessions"));
		}

		// L1: with no user name the login command stops before it sends anything: no message, the
		// login screen stays, the password stays for the next attempt.
		[Fact]
		public void EmptyUserNameSendsNothing()
		{
			var sessions = program.Server.Store.Scalar("select count(*) from sessions");
			Assert.Equal(new[] { "screen: LoginViewModel, dialogs: 0, password kept: True" }, program.Run(GetType(), nameof(LogInWithoutUserName)));
			Assert.Equal(sessions, program.Server.Store.Scalar("select count(*) from sessions"));
		}

		// L1: the user otp needs a one-time code: the first attempt makes the program show the
		// code's field (LOGIN_TAN_STEP_NEEDED), the second with the code of the seeded secret logs
		// in.
		[Fact]
		public void OneTimeCodeStepLogsIn()
		{
			Assert.Equal(new[] { "code field: True, screen: LoginViewModel", "logged in: True" }, program.Run(GetType(), nameof(LogInWithOneTimeCode)));
			Assert.Equal(1L, program.Server.Store.Scalar("select count(*) from sessions where username = 'otp' and profile = 'TECHNICIAN'"));
		}

		// L1: the user multi has two profiles: the first attempt offers them on the login screen,
		// the second with the profile chosen logs in with it.
		[Fact]
		public void ProfileChoiceLogsInWithTheChosenProfile()
		{
			Assert.Equal(new[] { "profiles: TECHNICIAN, DISPATCHER, screen: LoginViewModel", "logged in: True, profile: DISPATCHER" },
				program.Run(GetType(), nameof(LogInWithProfileChoice)));
			Assert.Equal("DISPATCHER", program.Server.Store.Scalar("select profile from sessions where username = 'multi' order by created desc limit 1"));
		}

		// The lists of values, code lists and code map after another user's login, which clears the
		// program's data (the user multi, with the technician's profile): the sync brings the files
		// again. A list, a code and a code map entry changed on the server then reach the program
		// at the next sync, which replaces the files it holds.
		[Fact]
		public void ListsComeAgainAfterAnotherUsersLoginAndChangesAtTheNextSync()
		{
			var store = program.Server.Store;
			try
			{
				Assert.Equal(new[]
				{
					"user: multi, lists of values: SAR/TAX 8.1; SSR/PAYMENT_METHOD Cash, Card, Invoice",
					"code list: COUNTRY Switzerland, United Kingdom",
					"code map: FAULT_CODE/HEATING F01 Boiler does not start, F02 Pump noise",
				}, program.Run(GetType(), nameof(ListsAfterAnotherUsersLogin)));
				store.Execute("insert into lov_entries (id, group_id, text, code, showsequence) values (10054, 1005, 'Voucher', 'VOUCHER', 4)");
				store.Execute("update lov_groups set hash = 2 where id = 1005");
				store.Execute("insert into env_codes values (5, null, null, 'COUNTRY', 'DE', 'Germany', null, 3)");
				store.Execute("insert into code_map (id, logicname, field1, field2, codevalue, caption, showsequence, changed) values (4, 'FAULT_CODE', 'HEATING', 'BURNER', 'F03', 'Burner fault', 3, @now)",
					new { now = DateTime.Now });
				Assert.Equal(new[]
				{
					"changed: SAR/TAX 8.1; SSR/PAYMENT_METHOD Cash, Card, Invoice, Voucher",
					"code list: COUNTRY Switzerland, United Kingdom, Germany",
					"code map: FAULT_CODE/HEATING F01 Boiler does not start, F02 Pump noise, F03 Burner fault",
				}, program.Run(GetType(), nameof(ListsAfterTheNextSync)));
			}
			finally
			{
				store.Execute("delete from lov_entries where id = 10054");
				store.Execute("update lov_groups set hash = 1 where id = 1005");
				store.Execute("delete from env_codes where id = 5");
				store.Execute("delete from code_map where id = 4");
			}
		}

		private static void ListsAfterAnotherUsersLogin()
		{
			LoggedIn();
			AtLoginScreen();
			var login = LoginPage();
			var vm = (LoginViewModel)Stack.Last.Model;
			Enter(login, "user", "Username", "multi");
			Enter(login, "password", "Password", "secret");
			Click(login, "login", "LoginCommand");
			Settled();
			WaitFor(() => vm.Profiles.Count == 2 && MLApplication.MLInstance.MonoService == null);
			Enter(login, "profile", "Profile", "TECHNICIAN");
			Click(login, "login", "LoginCommand");
			LoginEnded();
			WaitFor(() => Lists() != "" && CodeList() != "" && CodeMap() != "", 60);
			Fact("user: " + MLApplication.MLInstance.ResourceModel.UserInfo?.Username + ", lists of values: " + Lists());
			Fact("code list: " + CodeList());
			Fact("code map: " + CodeMap());
		}

		private static void ListsAfterTheNextSync()
		{
			try
			{
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow("LOV_SQLITE", "ENV_CODE_SQLITE", "CODE_MAP");
				Fact("changed: " + Lists());
				Fact("code list: " + CodeList());
				Fact("code map: " + CodeMap());
			}
			finally
			{
				LoggedIn();
				AtLoginScreen();
			}
		}

		private static void LogInTechnician()
		{
			LogIn();
			Fact("menu: " + Script("setMenu(").Any(s => s.Contains("/MainMenu.html")));
			WaitFor(() => MApplication.Translate("MLTaskList_Title_Scheduled", "-") == "Scheduled tasks", 60);
			Fact("text: " + MApplication.Translate("MLTaskList_Title_Scheduled", "-"));
			WaitFor(() => SmallStuffStorage.Instance.Get<System.Collections.Generic.List<string>>(SmallStuffStorage.GRANTS) != null, 60);
			Fact("grant synced: " + SmallStuffStorage.Instance.Get<System.Collections.Generic.List<string>>(SmallStuffStorage.GRANTS).Contains("ADM.SWITCHUSER_w"));
			WaitFor(() => ParametersStorage.Instance.Get("UPLOADABLE_FILE_MAX_SIZE_MB") == "20", 60);
			Fact("parameter: " + ParametersStorage.Instance.Get("UPLOADABLE_FILE_MAX_SIZE_MB"));
			WaitFor(() => SchedulerPartitionsStorage.Instance.FindAll().Count == 2, 60);
			Fact("partitions: " + string.Join(", ", SchedulerPartitionsStorage.Instance.FindAll().Select(p => p.Name).OrderBy(n => n)));
			WaitFor(() => Page() != null, 60);
			Fact("page: " + Page());
			WaitFor(() => Lists() != "" && CodeList() != "" && CodeMap() != "", 60);
			Fact("lists of values: " + Lists());
			Fact("code list: " + CodeList());
			Fact("code map: " + CodeMap());
		}

		/// <summary>The lists of values of the sales service report (LordaTiaSSRViewModel): the VAT and the payment methods.</summary>
		private static string Lists()
		{
			var vat = MLApplication.MLInstance.LOVManager.GetLov("SAR", "TAX");
			var payment = MLApplication.MLInstance.LOVManager.GetLov("SSR", "PAYMENT_METHOD");
			if (vat.Count == 0 || payment.Count == 0)
				return "";
			return "SAR/TAX " + string.Join(", ", vat.Select(l => l.Code)) + "; SSR/PAYMENT_METHOD " + string.Join(", ", payment.Select(l => l.Text));
		}

		/// <summary>The code list of the countries, as a form field of list type "EnvCode" reads it.</summary>
		private static string CodeList()
		{
			var countries = global::MOT.Managers.LOVManagerNew.Instance.GetEnvLov(null, "COUNTRY").ToList();
			return countries.Count == 0 ? "" : "COUNTRY " + string.Join(", ", countries.OrderBy(c => c.ShowSequence).Select(c => c.Text));
		}

		/// <summary>The codes of a group of the code map, as a form's code map field reads them (the first entry is the field's empty one).</summary>
		private static string CodeMap()
		{
			var filter = new SearchFilter("FAULT_CODE", false);
			filter.AddFilter("field1", "HEATING");
			var codes = MLApplication.MLInstance.CodeMapManager.Get(filter);
			return codes == null || codes.Count < 2 ? "" : "FAULT_CODE/HEATING " + string.Join(", ", codes.Skip(1).Select(c => c.code + " " + c.text));
		}

		/// <summary>The check page as the web view's cache has it from the page store.</summary>
		private static string Page()
		{
			var content = global::EvviRel.AppBase.WebView.WebViewCacheManager.Instance.Get(CheckPage.Substring(1), false);
			return content == null ? null : System.Text.Encoding.UTF8.GetString(content);
		}

		private static void LogInWithWrongPassword()
		{
			AtLoginScreen();
			var login = LoginPage();
			Enter(login, "user", "Username", "tech");
			Enter(login, "password", "Password", "wrong");
			Click(login, "login", "LoginCommand");
			Fact("dialog: " + Dialog() + ", on top of " + Screen());
		}

		private static void LogInWithoutUserName()
		{
			AtLoginScreen();
			var login = LoginPage();
			Enter(login, "user", "Username", "");
			Enter(login, "password", "Password", "secret");
			Click(login, "login", "LoginCommand");
			Settled();
			Fact("screen: " + Screen() + ", dialogs: " + Stack.Dialogs.Count + ", password kept: " + (((LoginViewModel)Stack.Last.Model).Password == "secret"));
		}

		private static void LogInWithOneTimeCode()
		{
			AtLoginScreen();
			try
			{
				var login = LoginPage();
				var vm = (LoginViewModel)Stack.Last.Model;
				Enter(login, "user", "Username", "otp");
				Enter(login, "password", "Password", "secret");
				Click(login, "login", "LoginCommand");
				Settled();
				// The program shows the code's field from its UI thread.
				WaitFor(() => vm.SecondFactorEnabled);
				Fact("code field: " + vm.SecondFactorEnabled + ", screen: " + Screen());
				Enter(login, "secondFactor", "SecondFactor", new OtpNet.Totp(OtpNet.Base32Encoding.ToBytes(OtpSecret)).ComputeTotp());
				Click(login, "login", "LoginCommand");
				LoginEnded();
				Fact("logged in: " + (MLApplication.MLInstance.ResourceModel.UserInfo?.Username == "otp" && Screen() != "LoginViewModel"));
			}
			finally
			{
				LoggedIn();
				AtLoginScreen();
			}
		}

		private static void LogInWithProfileChoice()
		{
			AtLoginScreen();
			try
			{
				var login = LoginPage();
				var vm = (LoginViewModel)Stack.Last.Model;
				Enter(login, "user", "Username", "multi");
				Enter(login, "password", "Password", "secret");
				Click(login, "login", "LoginCommand");
				Settled();
				// The program stops its communication while the user chooses (shortly after it shows the profiles).
				WaitFor(() => vm.Profiles.Count == 2 && MLApplication.MLInstance.MonoService == null);
				Fact("profiles: " + string.Join(", ", vm.Profiles) + ", screen: " + Screen());
				Enter(login, "profile", "Profile", "DISPATCHER");
				Click(login, "login", "LoginCommand");
				LoginEnded();
				Fact("logged in: " + (MLApplication.MLInstance.ResourceModel.UserInfo?.Username == "multi" && Screen() != "LoginViewModel")
					+ ", profile: " + MLApplication.MLInstance.ResourceModel.UserInfo?.Profile);
			}
			finally
			{
				LoggedIn();
				AtLoginScreen();
			}
		}
	}
}
