using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using AppBase.X.UIX;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel.AbsenceRequest;
using MOT.ViewModel.Expenses;
using MOT.ViewModel.MainMenu;
using MOT.ViewModel.MlogisticsAlerts;
using MOT.ViewModel.PersonalText;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The jobs of the user area on the Windows program against the server stand-in:
	// expenses, info alerts, personal texts, notifications, the menu's switches, the configuration
	// menu, and the login screen's settings (clear cache, barcode scanner).
	[Collection(WelveVikProgram.Collection)]
	public class UserJobsTests
	{
		private readonly WelveVikProgram program;

		public UserJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		private object Stored(string sql) => program.Server.Store.Scalar(sql);

		/// <summary>Seconds to wait for what needs the stand-in's answer or a sync (ample for a slow machine).</summary>
		private const int Slow = 60;

		// M27: the overview shows the expenses of the month from the EXPENSES sync with the total per
		// unit; the month before holds the approved hotel night, which is listed with only its delete
		// button held back.
		[Fact]
		public void ExpensesOverviewShowsTheMonthsExpensesFromTheSync()
		{
			Assert.Equal(new[]
			{
				"approval check guards: fab",
				"this month: MEAL 18.50 GBP Lunch at the customer, MILEAGE 42 km Trip to the warehouse",
				"month before: HOTEL 120 GBP approved 10 editable False",
				"back: True",
			}, program.Run(GetType(), nameof(ExpensesOverview)));
		}

		// M28: a new expense with a receipt: saving without an amount gets the program's own message
		// and sends nothing; with the amount the receipt is uploaded as a temporary attachment,
		// createExpense stores both, and the overview shows the expense; opened again, the expense's
		// receipt is downloaded (pub/queryStream by its hid) and opened. Changing it (updateExpense)
		// and removing the receipt (removeExpenseAttachment) reach the store as well.
		[Fact]
		public void NewExpenseWithReceiptReachesTheStoreAndTheOverview()
		{
			var before = Convert.ToInt64(Stored("select count(*) from expenses"));
			var facts = program.Run(GetType(), nameof(CreateExpense));
			Assert.Equal(new[]
			{
				"no amount: Check the type, the amount, the date and the comment of the expense.",
				"sent without amount: 0",
				"attachment: receipt-22.txt",
				"overview: MEAL 23.40 GBP Dinner with the apprentice, receipt-22",
				"open: Download attachment?",
				"receipt: Receipt 22: dinner 23.40",
				"changed: 25.10, receipt removed: True",
			}, facts);
			Assert.Equal(before + 1, Convert.ToInt64(Stored("select count(*) from expenses")));
			var id = Stored("select id from expenses where comment = 'Dinner with the apprentice'");
			Assert.Equal("25.10", Stored("select amount || '' from expenses where id = " + id));
			Assert.Equal("Receipt 22: dinner 23.40", System.Text.Encoding.UTF8.GetString((byte[])Stored(
				"select q.body from expense_attachments a join query_streams q on q.hid = a.hid where a.expense_id = " + id)));
			Assert.NotNull(Stored("select removed from expense_attachments where expense_id = " + id));
		}

		// M33: the info alerts of the small-data sync; reading one (its button passes the alert's id)
		// is confirmed and marked in the store; its attachment is fetched from the server
		// (getMLogisticsAlertsAttachById) and opened.
		[Fact]
		public void InfoAlertIsMarkedReadAndItsAttachmentOpened()
		{
			Assert.Equal(new[]
			{
				"alerts: Van inspection (1 attachment), New safety rules (1 attachment)",
				"button passes: ko.unwrap(Id)",
				"confirm: Do you want to mark alert as read?",
				"read: True",
				"open: Open attachment?",
				"file: Inspection checklist: lights, tyres, brakes.",
			}, program.Run(GetType(), nameof(InfoAlerts)));
			Assert.NotNull(Stored("select read_at from alert_reads where alert_id = 7001 and username = 'tech'"));
		}

		// M35: a personal text added on its page reaches the store and shows with the server's id,
		// before any sync; so a change is stored, and removing it removes it from the store and the list.
		[Fact]
		public void PersonalTextAddedShowsAfterTheSyncAndItsRemovalRemovesIt()
		{
			var facts = program.Run(GetType(), nameof(PersonalTexts));
			var id = facts.Select(f => Regex.Match(f, @"^reopened: Gate locked (-?\d+)$")).First(m => m.Success).Groups[1].Value;
			Assert.Equal(new[]
			{
				"list: No access, Parts ordered",
				"added: Gate locked",
				"reopened: Gate locked " + id,
				"changed: The gate was locked, nobody answered.",
				"removed: No access, Parts ordered",
			}, facts);
			Assert.True(int.Parse(id) > 0);
			Assert.Null(Stored("select 1 from personal_texts where name = 'Gate locked'"));
			Assert.Equal(2L, Stored("select count(*) from personal_texts where username = 'tech'"));
		}

		// M36: the notifications of the sync, the count of new ones beside the menu's entry; opening a
		// new one marks it seen, deleting one marks it deleted, both in the store
		// (setNotificationMessagesStatus).
		[Fact]
		public void NotificationsAreMarkedSeenAndDeleted()
		{
			Assert.Equal(new[]
			{
				"messages: Please call the office. (10), Your absence request for next Friday is approved. (10), Old message. (20)",
				"new on the menu: 2",
				"detail: Please call the office.",
				"new on the menu: 1",
				"deleted: Please call the office. (20), Your absence request for next Friday is approved. (10)",
			}, program.Run(GetType(), nameof(Notifications)));
			WaitForStore("select status from user_notifications where id = 9003", 30L);
			Assert.Equal(20L, Stored("select status from user_notifications where id = 9002"));
			Assert.Equal(10L, Stored("select status from user_notifications where id = 9001"));
		}

		// M40: the menu's switches set the legacy view (pages from the page store instead of the UIX
		// views) and the dark mode (stored in the preferences, pages built dark), and back.
		[Fact]
		public void MenuSwitchesLegacyViewAndDarkMode()
		{
			Assert.Equal(new[]
			{
				"legacy: True, UIX page: False",
				"legacy: False, UIX page: True",
				"dark: True, stored: True, page dark: True",
				"dark: False, stored: False, page dark: False",
			}, program.Run(GetType(), nameof(LegacyViewAndDarkMode)));
		}

		// C3: the configuration menu switches the new UIX off; the preference is stored for the next
		// start, the running program keeps its style. A program started with it off offers to switch
		// it on again.
		[Fact]
		public void ConfigurationSwitchesTheNewUix()
		{
			Assert.Equal(new[]
			{
				"title: Disable New UIX",
				"stored: False, running: True",
				"title: Enable New UIX",
				"stored: True, running: False",
			}, program.Run(GetType(), nameof(NewUix)));
		}

		// L5: the login screen's settings clear the attachments (local files), the client
		// certificates and the local cache, each with the program's message; the next login's sync
		// fills the cache anew.
		[Fact]
		public void SettingsClearAttachmentsCertificatesAndCache()
		{
			Assert.Equal(new[]
			{
				"attachments: Attachments successfully cleared, file left: False",
				"certificates: Client Certification successfully cleared",
				"cache: All local cached data successfully cleared, expenses left: 0",
				"after login: expenses True, page store True",
			}, program.Run(GetType(), nameof(ClearLocalData)));
		}

		// L7: the barcode scanner settings (a page of the server's page store) store prefix and
		// suffix, which the page shows again when opened anew.
		[Fact]
		public void BarcodeScannerSettingsAreStored()
		{
			Assert.Equal(new[]
			{
				"page: True, suffixes: #, <Tab>",
				"shown: , #",
				"stored: ]C1, \t",
				"shown again: ]C1, \t",
			}, program.Run(GetType(), nameof(BarcodeScanner)));
		}

		// The EXPENSES sync takes an expense that the server no longer holds off the device (and
		// keeps those it holds unchanged, with their hash, without sending them again).
		[Fact]
		public void ExpenseGoneOnTheServerLeavesTheDevice()
		{
			program.Server.Store.Execute("insert into expenses (id, username, begin_date, exp_type, exp_name, amount, unit, comment) "
				+ "values (5099, 'tech', datetime('now', 'start of month', '+1 day', '+11 hours'), 'MEAL', 'Meal', '7', 'GBP', 'Coffee')");
			try
			{
				Assert.Equal(new[] { "synced: Coffee" }, program.Run(GetType(), nameof(ExpenseOnServer)));
				program.Server.Store.Execute("delete from expenses where id = 5099");
				Assert.Equal(new[] { "after removal: MEAL 18.50 GBP Lunch at the customer, MILEAGE 42 km Trip to the warehouse" },
					program.Run(GetType(), nameof(ExpenseGoneOnServer)));
			}
			finally
			{
				program.Server.Store.Execute("delete from expenses where id = 5099");
			}
		}

		// A personal text of a name the list holds already gets the program's message and is not sent.
		[Fact]
		public void PersonalTextOfAnExistingNameIsRefused()
		{
			var before = Stored("select count(*) from personal_texts");
			Assert.Equal(new[] { "refused: Name already exists, please change name.", "still on its page: True" },
				program.Run(GetType(), nameof(PersonalTextOfExistingName)));
			Assert.Equal(before, Stored("select count(*) from personal_texts"));
		}

		private void WaitForStore(string sql, object value)
		{
			WaitFor(() => Equals(Stored(sql), value), Slow);
		}

		#region Jobs

		private static void ExpensesOverview()
		{
			var vm = OpenExpenses(out var page);
			Fact("approval check guards: " + System.Text.RegularExpressions.Regex.Match(Page("/resource/ExpensesOverview.html"), @"<!-- ko if: [^\n]*isExpenseApproved[^\n]*-->\s*<(\w+)").Groups[1].Value);
			Fact("this month: " + Describe(Expenses(vm).Where(e => e.Id == 5001 || e.Id == 5002)));
			var month = vm.CurrentMonth;
			Call(page, "bindKoObservable", "previous" + Guid.NewGuid(), "PreviousExpense()");
			WaitFor(() => Expenses(vm).Any(e => e.Id == 5003), Slow);
			Fact("month before: " + string.Join(", ", Expenses(vm).Select(e => e.ExpType + " " + e.Amount + " " + e.Unit + " approved " + e.ApprovalStatus + " editable " + e.Editable)));
			Call(page, "bindKoObservable", "current" + Guid.NewGuid(), "CurrentMonthExpense()");
			WaitFor(() => Expenses(vm).Any(e => e.Id == 5001), Slow);
			Fact("back: " + (vm.CurrentMonth == month));
		}

		private static void CreateExpense()
		{
			var vm = OpenExpenses(out var overview);
			var edit = Opened("EditExpenseViewModel", () => MenuCommand(overview, "New"));
			var expense = (EditExpenseViewModel)Stack.Last.Model;
			Enter(edit, "type", "SelectedExpenseType", "MEAL");
			Enter(edit, "comment", "Expense.Comment", "Dinner with the apprentice");
			var sent = MLApplication.MLInstance.MainCommunicationManager.QueueSize;
			MenuCommand(edit, "Save");
			Fact("no amount: " + Dialog());
			Fact("sent without amount: " + (MLApplication.MLInstance.MainCommunicationManager.QueueSize - sent));

			var file = Path.Combine(Path.GetTempPath(), "receipt-22.txt");
			File.WriteAllText(file, "Receipt 22: dinner 23.40");
			ChooseFile(file, () => Call(edit, "bindKoObservable", "upload", "AddAttachment"));
			WaitFor(() => expense.Expense.Attachments.Count == 1, Slow);
			Fact("attachment: " + expense.Expense.Attachments[0].Filename);
			Enter(edit, "amount", "Expense.Amount", "23.40");
			MenuCommand(edit, "Save");
			WaitFor(() => Screen() == "ExpenseViewModel" && Expenses(vm).Any(e => e.Comment == "Dinner with the apprentice"), 60);
			var created = Expenses(vm).First(e => e.Comment == "Dinner with the apprentice");
			Fact("overview: " + Describe(new[] { created }) + ", " + string.Join(", ", created.Attachments.Select(a => a.Name)));

			// The saved expense opened again: its receipt opens (downloaded from the stand-in), then
			// another amount, the receipt removed.
			var page = Opened("EditExpenseViewModel", () => Call(overview, "bindKoObservable", "select" + Guid.NewGuid(), "SelectExpense(" + created.Id + ")"));
			var change = (EditExpenseViewModel)Stack.Last.Model;
			var name = global::MOT.Helpers.AttachmentHelper.Instance.GetAttachmentTmpFileName(change.Expense.Attachments[0]);
			Fact("open: " + Answer(() => Call(page, "bindKoObservable", "show" + Guid.NewGuid(), "ShowAttachment(" + change.Expense.Attachments[0].Id + ")"), "YesCommand"));
			WaitFor(() => MLApplication.MLInstance.Platform.FileSystemService.ReadTmpFile(name) != null, Slow);
			Fact("receipt: " + System.Text.Encoding.UTF8.GetString(MLApplication.MLInstance.Platform.FileSystemService.ReadTmpFile(name)));
			Enter(page, "amount", "Expense.Amount", "25.10");
			change.Expense.Attachments[0].Deleted = true;
			MenuCommand(page, "Save");
			WaitFor(() => Screen() == "ExpenseViewModel" && Expenses(vm).Any(e => e.Id == created.Id && e.Amount == "25.10"), 60);
			var changed = Expenses(vm).First(e => e.Id == created.Id);
			WaitFor(() => MLApplication.MLInstance.MainCommunicationManager.QueueSize == 0, Slow);
			Fact("changed: " + changed.Amount + ", receipt removed: " + (changed.Attachments.Count == 0));
		}

		private static void InfoAlerts()
		{
			LoggedIn();
			var page = Opened("MLogisticsAlertViewModel", () => Menu("OpenMlogisticsAlertsCommand"));
			var vm = (MLogisticsAlertViewModel)Stack.Last.Model;
			Fact("alerts: " + string.Join(", ", OnUi(() => vm.MlogisticsAlerts.ToList()).Select(a => a.AlertName + " (" + a.MlogisticsAlertAttachments.Count + " attachment)")));
			var alert = OnUi(() => vm.MlogisticsAlerts.ToList()).First(a => a.Id == 7001);
			Fact("button passes: " + System.Text.RegularExpressions.Regex.Match(Page("/resource/MlogisticsAlert.html"), @"MarkAlertAsRead\((.*?)\)\(event\)").Groups[1].Value);
			Fact("confirm: " + Answer(() => Call(page, "bindKoObservable", "read" + Guid.NewGuid(), "MarkAlertAsRead(7001)"), "YesCommand"));
			WaitFor(() => !OnUi(() => MlogisticsAlertsStorage.Instance.MlogisticsAlertsNotReaded.Contains(alert)), Slow);
			Fact("read: " + alert.Read);

			var index = OnUi(() => vm.MlogisticsAlerts.ToList()).IndexOf(alert);
			var name = MLApplication.MLInstance.Platform.FileSystemService.buildtempFilename(0, 0, 7101, "inspection.txt", null);
			Fact("open: " + Answer(() => Call(page, "bindKoObservable", "open" + Guid.NewGuid(), "OpenAttachment(7101," + index + ")"), "YesCommand"));
			WaitFor(() => MLApplication.MLInstance.Platform.FileSystemService.ReadTmpFile(name) != null, Slow);
			Fact("file: " + System.Text.Encoding.UTF8.GetString(MLApplication.MLInstance.Platform.FileSystemService.ReadTmpFile(name)));
			CloseDialogs();
		}

		private static void PersonalTexts()
		{
			LoggedIn();
			var vm = OpenPersonalTexts(out var list);
			Fact("list: " + string.Join(", ", Texts(vm).Select(t => t.Name)));

			var page = Opened("MLPersonalTextViewModel", () => Call(list, "bindKoObservable", "new" + Guid.NewGuid(), "AddEditPersonalById(0)"));
			Enter(page, "name", "Name", "Gate locked");
			Enter(page, "text", "Descr", "The gate was locked.");
			MenuCommand(page, "Save");
			WaitFor(() => Screen() == "MLPersonalTextListViewModel" && Texts(vm).Any(t => t.Name == "Gate locked" && t.Id > 0), Slow);
			Fact("added: " + Texts(vm).Last().Name);

			// The list opened anew, before any sync, holds the text with the server's id.
			vm = OpenPersonalTexts(out list);
			var added = Texts(vm).First(t => t.Name == "Gate locked");
			Fact("reopened: " + added.Name + " " + added.Id);

			page = Opened("MLPersonalTextViewModel", () => Call(list, "bindKoObservable", "edit" + Guid.NewGuid(), "AddEditPersonalById(" + added.Id + ")"));
			Enter(page, "text", "Descr", "The gate was locked, nobody answered.");
			MenuCommand(page, "Save");
			WaitFor(() => Screen() == "MLPersonalTextListViewModel");
			WaitFor(() => MLApplication.MLInstance.MainCommunicationManager.QueueSize == 0, Slow);
			SmallStuffSync();
			vm = OpenPersonalTexts(out list);
			Fact("changed: " + Texts(vm).First(t => t.Id == added.Id).Value);

			Call(list, "bindKoObservable", "delete" + Guid.NewGuid(), "DeletePersonalText(" + added.Id + ")");
			WaitFor(() => Texts(vm).All(t => t.Id != added.Id), Slow);
			WaitFor(() => MLApplication.MLInstance.MainCommunicationManager.QueueSize == 0, Slow);
			SmallStuffSync();
			vm = OpenPersonalTexts(out list);
			Fact("removed: " + string.Join(", ", Texts(vm).Select(t => t.Name)));
		}

		private static void Notifications()
		{
			LoggedIn();
			var page = Opened("MlNotificationMessageViewModel", () => Menu("MessagesCommand"));
			var vm = (MlNotificationMessageViewModel)Stack.Last.Model;
			Fact("messages: " + string.Join(", ", vm.MessageList.OrderByDescending(m => m.DATETIME).Select(m => m.MESSAGE + " (" + m.STATUS + ")")));
			Fact("new on the menu: " + Call(MenuPage(), "bindKoObservable", "count" + Guid.NewGuid(), "NotificationMessageCount"));
			Opened("MlNotificationMessageViewModel", () => Call(page, "bindKoObservable", "select" + Guid.NewGuid(), "SelectMessage(9002)"));
			Fact("detail: " + vm.SelectedMessage.MESSAGE);
			Fact("new on the menu: " + Call(MenuPage(), "bindKoObservable", "count" + Guid.NewGuid(), "NotificationMessageCount"));
			XApplication.Instance.BackToPreviousScreen();
			WaitFor(() => Screen() == "MlNotificationMessageViewModel" && Stack.Last.Model == vm);
			Call(page, "bindKoObservable", "delete" + Guid.NewGuid(), "DeleteNotification(9003)");
			Fact("deleted: " + string.Join(", ", vm.MessageList.OrderByDescending(m => m.DATETIME).Select(m => m.MESSAGE + " (" + m.STATUS + ")")));
		}

		private static void LegacyViewAndDarkMode()
		{
			LoggedIn();
			var menu = MenuPage();
			var application = MLApplication.MLInstance;
			foreach (var value in new[] { "true", "false" })
			{
				Enter(menu, "legacy", "LegacyView", value);
				WaitFor(() => application.UIXStyleForceLegacy == (value == "true"));
				Fact("legacy: " + application.UIXStyleForceLegacy + ", UIX page: " + Page("/Configuration.html").Contains("ConfigView_Title"));
			}
			foreach (var value in new[] { "true", "false" })
			{
				Enter(menu, "dark", "DarkMode", value);
				WaitFor(() => application.DarkMode == (value == "true"));
				Fact("dark: " + application.DarkMode + ", stored: " + application.Preferences.DarkMode + ", page dark: " + Page("/Configuration.html").Contains("dark bg-white/5"));
			}
		}

		private static void NewUix()
		{
			LoggedIn();
			var page = Opened("MlConfigViewModel", () => Menu("ConfigurationCommand"));
			Fact("title: " + ((MlConfigViewModel)Stack.Last.Model).EnableNewUIXCommandTitle);
			try
			{
				Click(page, "uix", "EnableNewUIXCommand");
				WaitFor(() => !MLApplication.MLInstance.Preferences.UIXStyleEnabled);
				Fact("stored: " + MLApplication.MLInstance.Preferences.UIXStyleEnabled + ", running: " + MLApplication.MLInstance.UIXStyleEnabled);

				// The style as the next start takes it from the preferences (MLApplication.CreateContext);
				// the window keeps the style it was built with, so the page stays open.
				MLApplication.MLInstance.UIXStyleEnabled = MLApplication.MLInstance.Preferences.UIXStyleEnabled;
				Fact("title: " + Newtonsoft.Json.JsonConvert.DeserializeObject<string>(Call(page, "bindKoObservable", "title" + Guid.NewGuid(), "EnableNewUIXCommandTitle")));
				Click(page, "uix-on", "EnableNewUIXCommand");
				WaitFor(() => MLApplication.MLInstance.Preferences.UIXStyleEnabled);
				Fact("stored: " + MLApplication.MLInstance.Preferences.UIXStyleEnabled + ", running: " + MLApplication.MLInstance.UIXStyleEnabled);
			}
			finally
			{
				// The new UIX as the other jobs run it, now and at the next start.
				MLApplication.MLInstance.UIXStyleEnabled = true;
				MLApplication.MLInstance.Preferences.UIXStyleEnabled = true;
			}
		}

		private static void ClearLocalData()
		{
			LoggedIn();
			WaitFor(() => MLApplication.MLInstance.ExpenseManager.GetExpenses(null, null, false).Any(), Slow);
			var files = MLApplication.MLInstance.Platform.FileSystemService;
			using (var leftover = files.CreateTmpFile("leftover-22.txt").Stream)
				leftover.WriteByte(22);
			AtLoginScreen();
			var settings = Opened("SettingsViewModel", () => Click(Opened("LoginViewModel", null), "settings", "SettingsCommand"));
			Click(settings, "attachments", "ClearAttachmentsCommand");
			Fact("attachments: " + Dialog() + ", file left: " + (files.ReadTmpFile("leftover-22.txt") != null));
			Click(settings, "certificates", "ClearClientCertificatesCommand");
			Fact("certificates: " + Dialog());
			Click(settings, "cache", "ClearCacheCommand");
			Fact("cache: " + Dialog() + ", expenses left: " + MLApplication.MLInstance.ExpenseManager.GetExpenses(null, null, false).Count());
			Click(settings, "back", "BackCommand");
			WaitFor(() => Screen() == "LoginViewModel");

			// The next login's sync brings back what the cache held, the page store too.
			LoggedIn();
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (clock.Elapsed < TimeSpan.FromSeconds(90) && !(MLApplication.MLInstance.ExpenseManager.GetExpenses(null, null, false).Any() && Page("/personaltext/PersonalTextList.html") != ""))
				Thread.Sleep(50);
			Fact("after login: expenses " + MLApplication.MLInstance.ExpenseManager.GetExpenses(null, null, false).Any() + ", page store " + Page("/personaltext/PersonalTextList.html").Contains("PersonalTextList"));
		}

		private static void BarcodeScanner()
		{
			// The page comes from the page store, which a login's sync fills.
			LoggedIn();
			AtLoginScreen();
			var settings = Opened("SettingsViewModel", () => Click(Opened("LoginViewModel", null), "settings", "SettingsCommand"));
			for (int round = 0; round < 2; round++)
			{
				var id = Opened("EvveTraBarcodeScannerConfig", () => Click(settings, "scanner", "BarcodeScannerConfigCommand"));
				var scanner = Tuple.Create(id, Regex.Match(Script("addScreen('" + id + "'").Last(), @"addScreen\('[^']+','([^']+)'").Groups[1].Value);
				if (round == 0)
				{
					Fact("page: " + Browser.LoadFrame(scanner.Item2 + "?page_id=" + scanner.Item1).Contains("ScanSuffix")
						+ ", suffixes: " + string.Join(", ", ((global::MOT.ViewModel.InventoryCounting.BarcodeScannerConfig)Stack.Last.Model).PredefinedSuffix.Select(s => s.Text)));
					Fact("shown: " + Call(scanner.Item1, "bindKoObservable", "prefix", "ScanPrefix").Trim('"') + ", " + Call(scanner.Item1, "bindKoObservable", "suffix", "ScanSuffix").Trim('"'));
					Update(scanner.Item1, "prefix", "]C1");
					Update(scanner.Item1, "suffix", "\t");
					WaitFor(() => MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "#") == "\t");
					Fact("stored: " + MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_PREFIX", "") + ", " + MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "#"));
				}
				else
				{
					Fact("shown again: " + Newtonsoft.Json.JsonConvert.DeserializeObject<string>(Call(scanner.Item1, "bindKoObservable", "prefix", "ScanPrefix"))
						+ ", " + Newtonsoft.Json.JsonConvert.DeserializeObject<string>(Call(scanner.Item1, "bindKoObservable", "suffix", "ScanSuffix")));
					// The settings as they were: no prefix, the suffix "#".
					Update(scanner.Item1, "prefix", "");
					Update(scanner.Item1, "suffix", "#");
					WaitFor(() => MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "") == "#");
				}
				XApplication.Instance.BackToPreviousScreen();
				WaitFor(() => Screen() == "SettingsViewModel");
			}
			Click(settings, "back", "BackCommand");
			WaitFor(() => Screen() == "LoginViewModel");
		}

		private static void ExpenseOnServer()
		{
			var vm = OpenExpenses(out _);
			ExpensesSync();
			WaitFor(() => Expenses(vm).Any(e => e.Id == 5099), Slow);
			Fact("synced: " + Expenses(vm).First(e => e.Id == 5099).Comment);
		}

		private static void ExpenseGoneOnServer()
		{
			var vm = OpenExpenses(out _);
			ExpensesSync();
			WaitFor(() => Expenses(vm).All(e => e.Id != 5099), Slow);
			Fact("after removal: " + Describe(Expenses(vm).Where(e => e.Id < 5100)));
		}

		private static void PersonalTextOfExistingName()
		{
			LoggedIn();
			var list = Opened("MLPersonalTextListViewModel", () => Menu("OpenPersonalTextCommand"));
			var page = Opened("MLPersonalTextViewModel", () => Call(list, "bindKoObservable", "new" + Guid.NewGuid(), "AddEditPersonalById(0)"));
			Enter(page, "name", "Name", "No access");
			Enter(page, "text", "Descr", "Another text of the same name.");
			MenuCommand(page, "Save");
			Fact("refused: " + Dialog());
			Fact("still on its page: " + (Screen() == "MLPersonalTextViewModel"));
			XApplication.Instance.BackToPreviousScreen();
		}

		#endregion

		#region Steps

		private static ExpenseViewModel OpenExpenses(out string page)
		{
			LoggedIn();
			page = Opened("ExpenseViewModel", () => Menu("ExpensesCommand"));
			var vm = (ExpenseViewModel)Stack.Last.Model;
			WaitFor(() => Expenses(vm).Any(e => e.Id == 5001), Slow);
			return vm;
		}

		private static MLPersonalTextListViewModel OpenPersonalTexts(out string page)
		{
			page = Opened("MLPersonalTextListViewModel", () => Menu("OpenPersonalTextCommand"));
			return (MLPersonalTextListViewModel)Stack.Last.Model;
		}

		/// <summary>A value read on the program's UI thread, where its lists change.</summary>
		private static T OnUi<T>(Func<T> read)
		{
			return (T)Application.OpenForms.OfType<Platform_Win.Controls.DesktopForm>().First().Invoke(read);
		}

		private static List<MExpense> Expenses(ExpenseViewModel vm) => OnUi(() => vm.FilteredExpenses.ToList());

		private static List<MPersonalText> Texts(MLPersonalTextListViewModel vm) => OnUi(() => vm.PersonalTextList.ToList());

		private static string Describe(IEnumerable<MExpense> expenses)
		{
			return string.Join(", ", expenses.OrderBy(e => e.Id).Select(e => e.ExpType + " " + e.Amount + " " + e.Unit + " " + e.Comment));
		}

		/// <summary>The expenses' sync, as the program forces it.</summary>
		private static void ExpensesSync()
		{
			MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey("EXPENSES")).Wait();
		}

		/// <summary>The small-data sync, as the program forces it.</summary>
		private static void SmallStuffSync()
		{
			MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(SmallStuffStorage.Instance.GetKey())).Wait();
		}

		/// <summary>
		/// Runs <paramref name="open"/> (if any) and waits for a screen of that view model on top
		/// whose page is there to call; returns the page id.
		/// </summary>
		private static string Opened(string model, Action open)
		{
			var before = Stack.Last;
			open?.Invoke();
			string id = null;
			WaitFor(() => Screen() == model && (open == null || Stack.Last != before)
				&& (id = Stack.Last.WebViewHandler?.PageId) != null && Platform_Win.Controls.WebView.JsBridge.GetHandlerByPageId(id) != null
				&& Script("addScreen('" + id + "'").Any());
			return id;
		}

		/// <summary>Executes a command of the screen's menu (its action bar), found by its text.</summary>
		private static void MenuCommand(string page, string text)
		{
			var index = Stack.Last.Model.Menus.FindIndex(m => m.Text == text);
			// A command takes no second press within 200 ms of the last (MCommand.Execute).
			System.Threading.Thread.Sleep(250);
			Click(page, "menu" + Guid.NewGuid(), "Menus[" + index + "]");
		}

		/// <summary>
		/// Runs <paramref name="ask"/>, which shows a dialog, and answers it with one of its commands
		/// (YesCommand, NoCommand, CancelCommand) as its page does; returns its message.
		/// </summary>
		private static string Answer(Action ask, string command)
		{
			var shown = Script("showDialog(").Length;
			ask();
			WaitFor(() => Script("showDialog(").Length > shown && XApplication.Instance.GetLastDialogWrapper()?.GetModel() is YesNoCancelDialogVM);
			var dialog = (YesNoCancelDialogVM)XApplication.Instance.GetLastDialogWrapper().GetModel();
			var page = Regex.Match(Script("showDialog(")[shown], @"showDialog\('([^']+)'").Groups[1].Value;
			Click(page, "answer", command);
			WaitFor(() => Stack.Dialogs.All(d => d.Proxy?.WebViewHandler?.ViewModel != dialog));
			return dialog.Message;
		}

		/// <summary>
		/// Runs <paramref name="open"/>, which shows the platform's file dialog, on the program's UI
		/// thread (one thread draws on the display), and chooses the file in the dialog as a user does.
		/// </summary>
		private static void ChooseFile(string path, Action open)
		{
			var window = Application.OpenForms.OfType<Platform_Win.Controls.DesktopForm>().First();
			var shown = window.BeginInvoke(open);
			Form dialog = null;
			WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)) != null);
			dialog.Invoke(new Action(() =>
			{
				var controls = dialog.Controls.Cast<Control>().ToList();
				controls.OfType<ComboBox>().First(c => !c.Text.Contains("*")).Text = path;
				controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
			}));
			window.EndInvoke(shown);
		}

		/// <summary>The page that the web view cache gives for a name, as the browser loads it.</summary>
		private static string Page(string name)
		{
			var content = global::EvviRel.AppBase.WebView.WebViewCacheManager.Instance.Get(name, false);
			return content == null ? "" : System.Text.Encoding.UTF8.GetString(content);
		}

		#endregion
	}
}
