using System;
using System.Linq;
using System.Text.RegularExpressions;
using EvviRel.AppBase;
using MOT;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The customer commands of LordaTiaMainMenuViewModel (X1-X9), on the Windows program against the
	// server stand-in (WelveVikProgram). The UIX menu page has no entry for them: the program offers
	// them on the legacy main menu page, which the server's page store supplies once the menu's
	// Legacy View switch is on. Each job turns it on, checks that the legacy menu offers its
	// command, runs the command through the menu page's bridge as a click on that entry does, and
	// turns Legacy View off again.
	[Collection(WelveVikProgram.Collection)]
	public class CustomerJobsTests
	{
		private readonly WelveVikProgram program;

		public CustomerJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// X1: the link list shows the links of the store in their order.
		[Fact]
		public void LinkListShowsTheLinks()
		{
			Assert.Equal(new[]
			{
				"legacy menu offers LinkListCommand: True",
				"1 Service portal https://service.example.com/portal",
				"2 Spare parts catalogue https://parts.example.com/catalogue",
				"3 Safety instructions https://service.example.com/safety.pdf",
			}, Debug(program.Run(GetType(), nameof(LinkList)), nameof(LinkList)));
		}

		// X8: the work activities of the last days, newest day first, only today's editable; an
		// activity of today set to another time is stored and shown at its new time.
		[Fact]
		public void WorkActivityUpdatedIsStored()
		{
			Assert.Equal(new[]
			{
				"legacy menu offers OpenWorkActivitiesCommand: True",
				"today editable: Travel to customer 07:30, Repair 09:00",
				"yesterday: Travel to customer 08:00, Repair 10:15",
				"today editable: Travel to customer 07:45, Repair 09:00",
			}, Debug(program.Run(GetType(), nameof(WorkActivities)), nameof(WorkActivities)));
			Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd") + " " + DateTime.Today.AddHours(7.75).ToUniversalTime().ToString("HH:mm:ss"),
				program.Server.Store.Scalar("select time from work_activities where id = 1"));
		}

		// X4: the bank transfer lists the new entries with the carry of the last transfer; the
		// selected entries sent with the slip number are settled (they leave the new entries, the
		// amount not paid is the next carry); the overview shows the month's entries with their
		// slips, the archive the transfers.
		[Fact]
		public void CashBookEntriesSentLeaveTheNewEntries()
		{
			Assert.Equal(new[]
			{
				"legacy menu offers CaskbookCommand: True",
				"carry 12.50, new: 7003 120.00, 7004 45.50, 7005 210.00",
				"selected 7003, 7004: total 178.00",
				"carry 8.00, new: 7005 210.00",
				"overview: 7001 95.00 SLIP-0815, 7002 85.00 SLIP-0815, 7003 120.00 SLIP-0816, 7004 45.50 SLIP-0816, 7005 210.00 ",
				"archive: SLIP-0816 178.00 170.00 8.00, SLIP-0815 180.00 167.50 12.50",
			}, Debug(program.Run(GetType(), nameof(CashBook)), nameof(CashBook)));
			Assert.Equal("SLIP-0816", program.Server.Store.Scalar("select t.slip_nr from cash_book_entries e join cash_book_transfers t on t.id = e.transfer_id where e.reference_number = 7004"));
		}

		// X5: the material returned with the technician's tasks closed in the last ten days (the
		// days before hold none), and its return document: printed after the confirmation, which
		// the store keeps.
		[Fact]
		public void ReturnedMaterialListAndItsDocument()
		{
			Assert.Equal(new[]
			{
				"legacy menu offers ReturnedMaterialCommand: True",
				"WO-1301 S-200 Door seal WM 800",
				"before: ",
				"WO-1301 S-200 Door seal WM 800",
				"confirm: Do you really want to proceed printing?",
				"document: %PDF-1.4, Door seal WM 800: True",
				"WO-1301 S-200 Door seal WM 800 printed",
			}, Debug(program.Run(GetType(), nameof(ReturnedMaterial)), nameof(ReturnedMaterial)));
			Assert.Equal("tech", program.Server.Store.Scalar("select p.username from returned_material_prints p join returned_materials r on r.id = p.returned_material_id where r.task_id = 1301"));
		}

		private static void LinkList()
		{
			var page = FromLegacyMenu("LinkListCommand", "/LinksList.html");
			foreach (var link in JArray.Parse(Value(page, "ListLinks")))
				Fact(link["Sequence"] + " " + link["Text"] + " " + link["LinkUrl"]);
		}

		private static void WorkActivities()
		{
			var page = FromLegacyMenu("OpenWorkActivitiesCommand", "/WorkActivities.html");
			WaitFor(() => JArray.Parse(Value(page, "ActivityGroups")).Count > 0);
			ActivityGroups(page);
			var today = JArray.Parse(Value(page, "ActivityGroups"))[0];
			var travel = today["Activities"].First(a => (string)a["Description"] == "Travel to customer");
			Invoke(page, "UpdateWorkActivity", (int)travel["Id"], DateTime.Today.AddHours(7.75));
			WaitFor(() => JArray.Parse(Value(page, "ActivityGroups"))[0]["Activities"].Any(a => Time(a) == "07:45"));
			ActivityGroups(page, 1);
		}

		private static void CashBook()
		{
			var book = FromLegacyMenu("CaskbookCommand", "/Cashbook.html");
			var transfer = Opened("/CashbookBankTransfer.html", () => Invoke(book, "OnBankTransfer"));
			NewEntries(transfer);
			var entries = JArray.Parse(Value(transfer, "Entries"));
			for (int i = 0; i < 2; i++)
				Enter(transfer, "selected" + i, "Entries[" + i + "].Selected", "true");
			Invoke(transfer, "OnSelectionChanged");
			Fact("selected " + entries[0]["ReferenceNumber"] + ", " + entries[1]["ReferenceNumber"] + ": total " + Json(Value(transfer, "Total")));
			Enter(transfer, "slip", "SlipNr", "SLIP-0816");
			Enter(transfer, "paid", "Payed", "170.00");
			Invoke(transfer, "OnSend");
			WaitFor(() => Screen() == "LordaTiaCashBookViewModel");
			NewEntries(Opened("/CashbookBankTransfer.html", () => Invoke(book, "OnBankTransfer")));
			var overview = Opened("/CashbookOverview.html", () => Invoke(book, "OnCashbookOverview"));
			Invoke(overview, "OnSearch");
			WaitFor(() => JArray.Parse(Value(overview, "Entries")).Count > 0);
			Fact("overview: " + string.Join(", ", JArray.Parse(Value(overview, "Entries")).Select(e => e["ReferenceNumber"] + " " + e["Amount"] + " " + e["SlipNumber"])));
			var archive = Opened("/CashbookHistory.html", () => Invoke(book, "OnCashbookArchive"));
			Invoke(archive, "OnLoadHistory");
			WaitFor(() => JArray.Parse(Value(archive, "History")).Count > 0);
			Fact("archive: " + string.Join(", ", JArray.Parse(Value(archive, "History")).Select(h => h["Hid"] + " " + h["Total"] + " " + h["Paid"] + " " + h["Outstanding"])));
		}

		private static void NewEntries(string transfer)
		{
			Fact("carry " + Json(Value(transfer, "Carry")) + ", new: " + string.Join(", ", JArray.Parse(Value(transfer, "Entries")).Select(e => e["ReferenceNumber"] + " " + e["Amount"])));
		}

		private static void ReturnedMaterial()
		{
			var page = FromLegacyMenu("ReturnedMaterialCommand", "/ReturnedMaterialList.html");
			ReturnedEntries(page);
			Click(page, "previous", "PrevWeekCommand");
			WaitFor(() => JArray.Parse(Value(page, "ListOfEntries")).Count == 0);
			ReturnedEntries(page, "before: ");
			Click(page, "next", "NextWeekCommand");
			WaitFor(() => JArray.Parse(Value(page, "ListOfEntries")).Count > 0);
			ReturnedEntries(page);
			var entry = (int)JArray.Parse(Value(page, "ListOfEntries"))[0]["ReturnEntryId"];
			var files = MApplication.Instance.Platform.FileSystemService;
			var document = files.GetFullTempPath(files.buildtempFilename(-1, 200007, -1, "ReturnedMaterial", ".pdf"));
			System.IO.File.Delete(document);
			var dialogs = Script("showDialog(").Length;
			Invoke(page, "PrintEntry", entry);
			WaitFor(() => Script("showDialog(").Length > dialogs);
			var dialog = Regex.Match(Script("showDialog(").Skip(dialogs).First(), @"showDialog\('([^']+)'").Groups[1].Value;
			Fact("confirm: " + Json(Value(dialog, "Message")));
			Click(dialog, "yes", "YesCommand");
			WaitFor(() => JArray.Parse(Value(page, "ListOfEntries")).Any(e => (int)e["ReturnEntryId"] == entry && (bool)e["Printed"]));
			var text = System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(document));
			Fact("document: " + text.Substring(0, 8) + ", Door seal WM 800: " + text.Contains("Door seal WM 800"));
			Dialog(); // the viewer's answer: no program here opens a PDF
			ReturnedEntries(page);
		}

		private static void ReturnedEntries(string page, string prefix = "")
		{
			Fact(prefix + string.Join(", ", JArray.Parse(Value(page, "ListOfEntries")).Select(e => e["ExternalID2"] + " " + e["SparePartNumber"] + " " + e["SparePartDesc"] + ((bool)e["Printed"] ? " printed" : ""))));
		}

		private static string[] Debug(string[] facts, string name) { System.IO.File.WriteAllLines("/tmp/facts-" + name, facts); return facts; }

		private static string Json(string value) => JToken.Parse(value).ToString();

		private static void ActivityGroups(string page, int groups = 2)
		{
			foreach (var group in JArray.Parse(Value(page, "ActivityGroups")).Take(groups))
				Fact(((DateTime)group["Date"] == DateTime.Today ? "today" : (DateTime)group["Date"] == DateTime.Today.AddDays(-1) ? "yesterday" : (string)group["Date"])
					+ ((bool)group["Editable"] ? " editable" : "") + ": "
					+ string.Join(", ", group["Activities"].OrderBy(Time).Select(a => a["Description"] + " " + Time(a))));
		}

		private static string Time(JToken activity) => ((DateTime)activity["Time"]).ToLocalTime().ToString("HH:mm");

		// ---------------------------------------------------------------------------------------

		/// <summary>
		/// Logged in, turns the menu's Legacy View switch on, loads the legacy main menu into the
		/// menu's frame and notes whether it offers the command; clicks the command there and turns
		/// Legacy View off again once its screen is added (with Legacy View on, the program's
		/// messages are Windows message boxes, which the test can't answer). Returns the page id of
		/// the screen.
		/// </summary>
		private static string FromLegacyMenu(string command, string page)
		{
			LoggedIn();
			var menu = MenuPage();
			Enter(menu, "legacy", "LegacyView", "true");
			WaitFor(() => MApplication.Instance.UIXStyleForceLegacy);
			try
			{
				var html = Browser.LoadFrame(MenuAddress() + "?page_id=" + menu) ?? "";
				Fact("legacy menu offers " + command + ": " + Regex.IsMatch(html, @"data-bind=""command: " + command + @"\b"));
				return Opened(page, () => Click(menu, command, command));
			}
			finally
			{
				Enter(menu, "legacy", "LegacyView", "false");
				WaitFor(() => !MApplication.Instance.UIXStyleForceLegacy);
			}
		}

		private static string MenuAddress() => Regex.Match(Script("setMenu(").Last(), @"setMenu\('[^']+','([^']+)'").Groups[1].Value;

		/// <summary>Page id of the screen of that page that the action adds.</summary>
		private static string Opened(string page, Action action)
		{
			var shown = Script("addScreen(").Count(s => s.Contains(page));
			action();
			return AddedScreen(page, shown + 1).Item1;
		}

		/// <summary>The value of a view model's path as the page's binding reads it (JSON).</summary>
		private static string Value(string page, string path) => Call(page, "bindKoObservable", "value-" + path, path);

		/// <summary>Calls a view model's method with arguments, as the page's click on an item does (a binding of the call).</summary>
		private static string Invoke(string page, string method, params object[] arguments)
		{
			return Call(page, "bindKoObservable", "invoke-" + method, method + "(" + string.Join(",", arguments.Select(a =>
				a is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")");
		}
	}
}
