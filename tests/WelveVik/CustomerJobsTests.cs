using System;
using System.Linq;
using System.Text.RegularExpressions;
using EvviRel.AppBase;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The customer commands of LordaTiaMainMenuViewModel (X1-X9), on the Windows program against the
	// server stand-in (WelveVikProgram). The UIX menu page has no entry for them: the program offers
	// them on the legacy main menu page, which the server's page store supplies once the menu's
	// Legacy View switch is on. Each job turns it on and runs with it on, as a user of the legacy
	// menu does: it checks that the legacy menu offers its command and runs the command through the
	// menu page's bridge as a click on that entry does (FromLegacyMenu); the pages of the screens
	// come from the page store too, the program's messages are Windows message boxes. The job's
	// page calls go through the bridge as the page's bindings make them (Value, Invoke, Click,
	// Enter).
	[Collection(WelveVikProgram.Collection)]
	public class CustomerJobsTests
	{
		private readonly WelveVikProgram program;

		public CustomerJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// The sync after login brings the returned spare part master (WC-SE-RETSPAREMASTER): the
		// materials whose used parts go back, with their production range; a row the server
		// deleted is not kept.
		[Fact]
		public void LoginSyncBringsTheReturnedSparePartMaster()
		{
			Assert.Equal(new[]
			{
				"1001 2019-01..2022-12",
				"1005 2020-06..",
			}, program.Run(GetType(), nameof(ReturnSpareMaster)));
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
			}, program.Run(GetType(), nameof(LinkList)));
		}

		// X2: the printable reports of the closed task (from the task sync's report info); one whose
		// PDF is not made yet is waited for (getReportsReady, then the task sync); a report printed
		// before is shown again: its PDF, which the server makes from the kept report, is opened;
		// one not printed is printed, which the server keeps, so the next task sync shows it printed.
		[Fact]
		public void PrintReportShowsAReportPrintedBefore()
		{
			try
			{
				Assert.Equal(new[]
				{
					"8802 ready after the login's sync: False",
					"legacy menu offers PrintReportCommand: True",
					"1301: WorkReport printed, SAR_GB",
					"opened: %PDF-1.4, Task 1301, report 8801: True",
					"printing temp.pdf: %PDF-1.4, Task 1301, report 8802: True",
					"1301: WorkReport printed, SAR_GB printed",
					"after the task sync: WorkReport printed, SAR_GB printed",
				}, program.Run(GetType(), nameof(PrintReport)));
				Assert.Equal("tech", program.Server.Store.Scalar("select username from report_prints where report_id = 8802"));
			}
			finally
			{
				program.Server.Store.Execute("delete from report_prints where report_id = 8802");
				program.Server.Store.Execute("delete from report_documents where report_id = 8802");
			}
		}

		// X3: the sales service report of the newest closed task with a SAR report: a material of
		// the van sold (chosen in the search, its discount set in the line's editor), the payment
		// method chosen and the report confirmed; the stand-in stores it with the bill address of the
		// task's invoice contact, books it in the cash book under the customer and answers its job number.
		// The van's stock and the cash book are put back afterwards, as the other jobs read them.
		[Fact]
		public void SalesServiceReportSentIsStored()
		{
			try
			{
				Assert.Equal(new[]
				{
					"legacy menu offers SalesServiceReportCommand: True",
					"sold: MAT-1004 Gasket set DN20 A2 2 x 3.80 (discount 0.95)",
					"net 9.50, material discount 1.90, VAT 0.62, gross 8.22",
					"Your SaleServiceReport is created within these references: DispID: 900001 JobNumber:SSR-00001",
				}, program.Run(GetType(), nameof(SalesServiceReport)));
				Assert.Equal("tech WO-1301 8802 CARD 8.22 1004 2", program.Server.Store.Scalar(
					"select r.username || ' ' || r.task_external_id2 || ' ' || r.original_sor_id || ' ' || r.payment_method || ' ' || printf('%.2f', r.amount) || ' ' || m.material_id || ' ' || m.quantity "
					+ "from sales_reports r join sales_report_materials m on m.report_id = r.id where r.job_number = 'SSR-00001'"));
				// Billed to the invoice contact of the task's customer, whom the cash book entry names.
				Assert.Equal("Anna Berger: Lindenweg 4 8001 Zurich", program.Server.Store.Scalar("select customer || ': ' || (select group_concat(fieldvalue, ' ') from sales_report_entries "
					+ "where report_id = r.id and category = 'BILL_ADDR' and fieldname in ('STREET', 'HOUSENR', 'ZIP', 'CITY')) from cash_book_entries e join sales_reports r on r.job_number = e.report where e.report = 'SSR-00001'"));
			}
			finally
			{
				program.Server.Store.Execute("update stock set quantity = 40 where id = 5004");
				program.Server.Store.Execute("delete from cash_book_entries where report like 'SSR-%'");
			}
		}

		// X3: a sales service report without a payment method is not confirmed: the program names
		// the missing field and sends nothing.
		[Fact]
		public void SalesServiceReportWithoutPaymentMethodIsNotSent()
		{
			var before = program.Server.Store.Scalar("select count(*) from sales_reports");
			Assert.Equal(new[]
			{
				"legacy menu offers SalesServiceReportCommand: True",
				"Missing mandatory field: Payment method",
			}, program.Run(GetType(), nameof(SalesServiceReportWithoutPaymentMethod)));
			Assert.Equal(before, program.Server.Store.Scalar("select count(*) from sales_reports"));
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
			}, program.Run(GetType(), nameof(CashBook)));
			Assert.Equal("SLIP-0816", program.Server.Store.Scalar("select t.slip_nr from cash_book_entries e join cash_book_transfers t on t.id = e.transfer_id where e.reference_number = 7004"));
		}

		// X4: a bank transfer needs the entries and the slip number: without a slip number the
		// program says so and sends nothing, the entries stay new.
		[Fact]
		public void BankTransferWithoutSlipNumberIsNotSent()
		{
			Assert.Equal(new[]
			{
				"legacy menu offers CaskbookCommand: True",
				"Please select the entries and enter the slip number.",
			}, program.Run(GetType(), nameof(TransferWithoutSlip)));
			Assert.Equal(0L, program.Server.Store.Scalar("select count(*) from cash_book_entries where reference_number = 7005 and transfer_id is not null"));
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
			}, program.Run(GetType(), nameof(ReturnedMaterial)));
			Assert.Equal("tech", program.Server.Store.Scalar("select p.username from returned_material_prints p join returned_materials r on r.id = p.returned_material_id where r.task_id = 1301"));
		}

		// X6: the materials found by the filter; a material shows its substitutes (with their
		// availability) and what the other vans hold of it.
		[Fact]
		public void SubstitutesAndOtherVansOfAMaterial()
		{
			Assert.Equal(new[]
			{
				"legacy menu offers SubstitutionsCommand: True",
				"found: MAT-1002 Pressure sensor 0-4 bar",
				"substitutes of MAT-1002: MAT-1008 Flue gas thermostat, van False, kits True",
				"other vans for MAT-1002: PVB-202 Aberdeen Mia Multi A1 3",
			}, program.Run(GetType(), nameof(Substitutions)));
		}

		// X7: the materials of today's tasks (the active one and the planned ones) with their bins in
		// the van; the SNA list of the van (the spare parts ordered for the technician's tasks) and
		// its PDF.
		[Fact]
		public void DailyRequiredMaterialsAndTheSnaList()
		{
			Assert.Equal(new[]
			{
				"legacy menu offers DailyRequiredMaterialsCommand: True",
				"required: 8001 8003 8004 8005",
				"SNA: WO-1102 MAT-1006 ordered 1 delivered - Waiting for parts, WO-1103 MAT-1003 ordered 2 delivered 2 Parts delivered A2(10)",
				"SNA list: %PDF-1.4, WO-1103 MAT-1003: ordered 2, delivered 2: True",
			}, program.Run(GetType(), nameof(DailyRequiredMaterials)));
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
			}, program.Run(GetType(), nameof(WorkActivities)));
			Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd") + " " + DateTime.Today.AddHours(7.75).ToUniversalTime().ToString("HH:mm:ss"),
				program.Server.Store.Scalar("select time from work_activities where id = 1"));
		}

		// X9: the menu counts the van stock due for return (the small-data sync) and offers the list
		// where the technician's resource has it switched on; an entry returned to the warehouse in
		// part is adjusted in the van's stock (inventoryAdjustment, reason 80) and shown with what
		// is left; the serial-numbered control board is scrapped (reason 60, the list names no
		// serial), and after the sync it is neither counted nor listed nor in the van. The van's
		// stock is put back afterwards (and synced), as the other jobs read it.
		[Fact]
		public void MaterialToReturnAdjusted()
		{
			try
			{
				Assert.Equal(new[]
				{
					"legacy menu offers OpenMaterialToReturnCommand: True",
					"to return (2), offered True",
					"MAT-1001 Circulation pump 25/60 A1 2 return, MAT-1005 Control board CB-7 B1 1 scrap",
					"adjust MAT-1001: 2, Be careful: material will be returned to Warehouse",
					"MAT-1001 Circulation pump 25/60 A1 1 return, MAT-1005 Control board CB-7 B1 1 scrap",
					"adjust MAT-1005: 1, Be careful: material will be scraped",
					"MAT-1001 Circulation pump 25/60 A1 1 return, MAT-1005 Control board CB-7 B1 0 scrap",
				}, program.Run(GetType(), nameof(MaterialToReturn)));
				// The adjustments are queued (sent when the connection is there).
				WaitFor(() => (long)program.Server.Store.Scalar("select quantity from stock where id = 5001") != 2
					&& (long)program.Server.Store.Scalar("select quantity from stock where id = 5005") != 1);
				Assert.Equal("1 0", program.Server.Store.Scalar("select group_concat(quantity, ' ') from stock where id in (5001, 5005)"));
				Assert.Equal(new[]
				{
					"after the sync: to return (1), MAT-1005 in the van: 0",
					"legacy menu offers OpenMaterialToReturnCommand: True",
					"MAT-1001 Circulation pump 25/60 A1 1 return",
				}, program.Run(GetType(), nameof(MaterialToReturnSynced)));
			}
			finally
			{
				program.Server.Store.Execute("update stock set quantity = 2 where id = 5001");
				program.Server.Store.Execute("update stock set quantity = 1 where id = 5005");
				program.Run(GetType(), nameof(BoardSynced));
			}
		}

		private static void ReturnSpareMaster()
		{
			LoggedIn();
			WaitFor(() => global::LordaTia.LordaTiaApplication.LordaTiaInstance.ReturnSpareMasterManager.GetReturnSpareMasters().Any());
			foreach (var master in global::LordaTia.LordaTiaApplication.LordaTiaInstance.ReturnSpareMasterManager.GetReturnSpareMasters().OrderBy(m => m.Id))
				Fact(master.MaterialMasterid + " " + master.ProductionFrom + ".." + master.ProductionTo);
		}

		private static void LinkList()
		{
			var page = FromLegacyMenu("LinkListCommand", "/LinksList.html");
			foreach (var link in JArray.Parse(Value(page, "ListLinks")))
				Fact(link["Sequence"] + " " + link["Text"] + " " + link["LinkUrl"]);
		}

		private static void PrintReport()
		{
			LoggedIn();
			WaitFor(() => Task1301() != null);
			Fact("8802 ready after the login's sync: " + Task1301().ClosedTaskReportInfo.Single(r => r.ReportId == 8802).PrintReady);
			var page = FromLegacyMenu("PrintReportCommand", "/PrintReport.html");
			WaitFor(() => !(bool)JToken.Parse(Value(page, "IsServerProcessingReports")));
			Fact("1301: " + Reports(page));
			var since = DateTime.Now.AddSeconds(-1);
			Invoke(page, "ReportClickCommand", 8801);
			Fact("opened: " + Document("*ReportPDF*", since, "Task 1301, report 8801"));
			Invoke(page, "ReportClickCommand", 8802);
			Fact("printing " + Printed("Task 1301, report 8802"));
			Fact("1301: " + Reports(page));
			var synced = Task1301();
			global::MOT.MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(global::MOT.MLApplication.MLInstance.MOTModel.TaskModel.GetKey());
			WaitFor(() => Task1301() != synced);
			Fact("after the task sync: " + string.Join(", ", Task1301().ClosedTaskReportInfo.OrderBy(r => r.ReportId).Select(r => r.ReportTemplateName + (r.PrintedOnce ? " printed" : ""))));
		}

		private static string Reports(string page)
		{
			var task = JArray.Parse(Value(page, "ListPrintableReports")).First(t => (int)t["TaskId"] == 1301);
			return string.Join(", ", task["Reports"].Select(r => r["ReportTemplateName"] + ((bool)r["PrintedOnce"] ? " printed" : "") + ((bool)r["PrintReady"] ? "" : " not ready")));
		}

		private static global::EvveTra.Communication.Datatypes.Task.MWCTaskSe Task1301() => (global::EvveTra.Communication.Datatypes.Task.MWCTaskSe)global::MOT.MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1301);

		private static void SalesServiceReport()
		{
			var page = FromLegacyMenu("SalesServiceReportCommand", "/task/report/SsrReport.html");
			var search = Opened("/logistics/MaterialsSearch.html", () => Click(page, "add", "AddSoldMaterialCommand"));
			Enter(search, "filter", "SearchFilter", "gasket");
			var inventory = (int)JArray.Parse(Value(search, "ListMaterials")).Single()["Id"];
			Invoke(search, "SetSelectedUnusedMaterialId", inventory);
			Enter(search, "quantity", "Quantity", "2");
			Click(search, "ok", "Menus[0]");
			WaitFor(() => Screen() == "LordaTiaSSRViewModel");
			var edit = Opened("/logistics/MaterialsEdit.html", () => Invoke(page, "MaterialChangeCommand", 0));
			Enter(edit, "discount", "Discount", "20");
			Click(edit, "ok", "Menus[1]");
			WaitFor(() => Screen() == "LordaTiaSSRViewModel");
			var line = JArray.Parse(Value(page, "SoldMaterials.ListMaterials")).Single();
			Fact("sold: " + line["MaterialMaster"]["MaterialKey"] + " " + line["MaterialMaster"]["Description"] + " " + line["BinLocationName"] + " " + line["Quantity"]
				+ " x " + ((decimal)line["FinalPrice"]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
				+ " (discount " + ((decimal)line["Discount"]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ")");
			var prices = JObject.Parse(Value(page, "ReportPrices"));
			Fact("net " + Money(prices["TotalNetPrice"]) + ", material discount " + Money(prices["TotalMaterialDiscountNetto"]) + ", VAT " + Money(prices["TotalVATValue"])
				+ ", gross " + Money(prices["TotalWithDiscountAndGross"]));
			Enter(page, "payment", "PaymentMethod.SelectedEntry", "CARD");
			Fact(ShownDialog(() => Click(page, "ok", "Menus[0]")));
		}

		private static string Money(JToken value) => ((decimal)value).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

		private static void SalesServiceReportWithoutPaymentMethod()
		{
			var page = FromLegacyMenu("SalesServiceReportCommand", "/task/report/SsrReport.html");
			Fact(ShownDialog(() => Click(page, "ok", "Menus[0]")));
		}

		/// <summary>
		/// The message of the dialog that the action opens; the dialog is closed. A dialog that the
		/// sync after the login opened late is closed first.
		/// </summary>
		private static string ShownDialog(Action action)
		{
			CloseDialogs();
			action();
			return Dialog();
		}

		private static void CashBook()
		{
			var book = FromLegacyMenu("CaskbookCommand", "/Cashbook.html");
			var transfer = Opened("/CashbookBankTransfer.html", () => Invoke(book, "OnBankTransfer"));
			NewEntries(transfer);
			var entries = JArray.Parse(Value(transfer, "Entries"));
			for (int i = 0; i < 2; i++)
				Enter(transfer, "selected" + i, "Entries[" + i + "].Selected", "true");
			WaitFor(() => JArray.Parse(Value(transfer, "Entries")).Count(e => (bool)e["Selected"]) == 2);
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

		private static void TransferWithoutSlip()
		{
			var book = FromLegacyMenu("CaskbookCommand", "/Cashbook.html");
			var transfer = Opened("/CashbookBankTransfer.html", () => Invoke(book, "OnBankTransfer"));
			var last = JArray.Parse(Value(transfer, "Entries")).Count - 1;
			Enter(transfer, "selected" + last, "Entries[" + last + "].Selected", "true");
			Invoke(transfer, "OnSend");
			Fact(Dialog());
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
			var since = DateTime.Now.AddSeconds(-1);
			Fact("confirm: " + Confirm(() => Invoke(page, "PrintEntry", entry)));
			Fact("document: " + Document("*ReturnedMaterial*", since, "Door seal WM 800"));
			WaitFor(() => JArray.Parse(Value(page, "ListOfEntries")).Any(e => (int)e["ReturnEntryId"] == entry && (bool)e["Printed"]));
			ReturnedEntries(page);
		}

		private static void ReturnedEntries(string page, string prefix = "")
		{
			Fact(prefix + string.Join(", ", JArray.Parse(Value(page, "ListOfEntries")).Select(e => e["ExternalID2"] + " " + e["SparePartNumber"] + " " + e["SparePartDesc"] + ((bool)e["Printed"] ? " printed" : ""))));
		}

		private static void Substitutions()
		{
			var page = FromLegacyMenu("SubstitutionsCommand", "/Substitutions.html");
			Enter(page, "filter", "Filter", "sensor");
			WaitFor(() => JArray.Parse(Value(page, "FilteredListMaterials")).Count > 0);
			Fact("found: " + string.Join(", ", JArray.Parse(Value(page, "FilteredListMaterials")).Select(m => m["MaterialKey"] + " " + m["Description"])));
			var result = Opened("/SubstitutionResult.html", () => Invoke(page, "OnMaterialClick", 1002));
			Fact("substitutes of " + string.Join(", ", JArray.Parse(Value(result, "SubstitutionMaterials")).Select(g => g["ParentMaterial"]["MaterialKey"] + ": "
				+ string.Join(", ", g["Materials"].Select(m => m["MaterialKey"] + " " + m["Description"] + ", van " + m["VanstockAvailable"]))))
				+ ", kits " + Json(Value(result, "KitEnabled")));
			var vans = Opened("/logistics/InventorySearchInOtherVans.html", () => Invoke(page, "SearchOnOtherVans", 1002, "MAT-1002"));
			Fact("other vans for " + Json(Value(vans, "OriginalMaterialKeySearch")) + ": " + string.Join(", ", JArray.Parse(Value(vans, "ListInvs"))
				.Select(i => i["PvbNumber"] + " " + i["Region"] + " " + i["ServiceEngineer"] + " " + i["BinLocation"] + " " + i["Quantity"])));
		}

		private static void DailyRequiredMaterials()
		{
			var page = FromLegacyMenu("DailyRequiredMaterialsCommand", "/DailyRequiredMaterials.html");
			Fact("required: " + string.Join(" ", JArray.Parse(Value(page, "TodayRequiredMaterials")).Select(m => (int)(m["RequiredMaterial"] ?? m["SuggestedMaterial"])["MaterialMasterId"]).OrderBy(i => i)));
			var sna = Opened("/DailySNAMaterials.html", () => Click(page, "sna", "Menus[0]"));
			Fact("SNA: " + string.Join(", ", JArray.Parse(Value(sna, "SNAEntries")).Select(e => e["JobNumber"] + " " + e["SpareNumber"] + " ordered " + e["PoQty"]
				+ " delivered " + (e["DlQty"].Type == JTokenType.Null ? "-" : e["DlQty"]) + " " + e["JobStatus"] + (e["BinInv"].Type == JTokenType.Null ? "" : " " + e["BinInv"]))));
			var since = DateTime.Now.AddSeconds(-1);
			Click(sna, "pdf", "Menus[0]");
			Fact("SNA list: " + Document("*SNA_200*", since, "WO-1103 MAT-1003: ordered 2, delivered 2"));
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

		private static void ActivityGroups(string page, int groups = 2)
		{
			foreach (var group in JArray.Parse(Value(page, "ActivityGroups")).Take(groups))
				Fact(((DateTime)group["Date"] == DateTime.Today ? "today" : (DateTime)group["Date"] == DateTime.Today.AddDays(-1) ? "yesterday" : (string)group["Date"])
					+ ((bool)group["Editable"] ? " editable" : "") + ": "
					+ string.Join(", ", group["Activities"].OrderBy(Time).Select(a => a["Description"] + " " + Time(a))));
		}

		private static string Time(JToken activity) => ((DateTime)activity["Time"]).ToLocalTime().ToString("HH:mm");

		private static void MaterialToReturn()
		{
			var page = FromLegacyMenu("OpenMaterialToReturnCommand", "/MaterialToReturn.html");
			Fact("to return " + Json(Value(MenuPage(), "MaterialToReturnCount")) + ", offered " + Json(Value(MenuPage(), "OpenMaterialToReturnCommand.IsVisible")));
			WaitFor(() => JArray.Parse(Value(page, "MaterialsList")).Count > 0);
			MaterialsToReturn(page);
			Invoke(page, "SetSelectedEntryId", 5001);
			var adjustment = Opened("/MaterialToReturnAdjustment.html", () => Click(page, "return", "Menus[0]"));
			Fact("adjust " + Json(Value(adjustment, "EntryToManage.MaterialKey")) + ": " + Json(Value(adjustment, "Quantity")) + ", " + Json(Value(adjustment, "WarningMessage")));
			Enter(adjustment, "quantity", "Quantity", "1");
			Click(adjustment, "ok", "Menus[0]");
			WaitFor(() => Screen() == "LordaTiaMaterialToReturnViewModel");
			MaterialsToReturn(page);
			Invoke(page, "SetSelectedEntryId", 5005);
			var scrap = Opened("/MaterialToReturnAdjustment.html", () => Click(page, "scrap", "Menus[1]"));
			Fact("adjust " + Json(Value(scrap, "EntryToManage.MaterialKey")) + ": " + Json(Value(scrap, "Quantity")) + ", " + Json(Value(scrap, "WarningMessage")));
			Click(scrap, "ok", "Menus[0]");
			WaitFor(() => Screen() == "LordaTiaMaterialToReturnViewModel");
			MaterialsToReturn(page);
		}

		private static int Board() => global::MOT.Storage.InventoryStorage.Instance.FindInventories(1005).Sum(i => i.Quantity);

		private static void MaterialToReturnSynced()
		{
			global::MOT.MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
			WaitFor(() => Json(Value(MenuPage(), "MaterialToReturnCount")) != "(2)" && Board() != 1);
			Fact("after the sync: to return " + Json(Value(MenuPage(), "MaterialToReturnCount")) + ", MAT-1005 in the van: " + Board());
			var page = FromLegacyMenu("OpenMaterialToReturnCommand", "/MaterialToReturn.html");
			WaitFor(() => JArray.Parse(Value(page, "MaterialsList")).Count > 0);
			MaterialsToReturn(page);
		}

		private static void BoardSynced()
		{
			global::MOT.MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
			WaitFor(() => Board() == 1);
		}

		private static void MaterialsToReturn(string page)
		{
			Fact(string.Join(", ", JArray.Parse(Value(page, "MaterialsList")).Select(m => m["MaterialKey"] + " " + m["Description"] + " " + m["BinLocName"] + " " + m["Quantity"]
				+ ((bool)m["ReturnPossible"] ? " return" : " scrap"))));
		}

		// ---------------------------------------------------------------------------------------

		/// <summary>
		/// Logged in, turns the menu's Legacy View switch on (it stays on: the job runs as a user of
		/// the legacy menu does, its messages are Windows message boxes), loads the legacy main menu
		/// into the menu's frame and notes whether it offers the command; clicks the command there.
		/// Returns the page id of the screen.
		/// </summary>
		private static string FromLegacyMenu(string command, string page)
		{
			LoggedIn();
			var menu = MenuPage();
			Enter(menu, "legacy", "LegacyView", "true");
			WaitFor(() => MApplication.Instance.UIXStyleForceLegacy);
			var html = Browser.LoadFrame(MenuAddress() + "?page_id=" + menu) ?? "";
			Fact("legacy menu offers " + command + ": " + Regex.IsMatch(html, @"data-bind=""command: " + command + @"\b"));
			return Opened(page, () => Click(menu, command, command));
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
			// One element a call: an element keeps the binding it was first given.
			var call = method + "(" + string.Join(",", arguments.Select(a =>
				a is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")";
			return Call(page, "bindKoObservable", "invoke-" + call, call);
		}

		private static string Json(string value) => JToken.Parse(value).ToString();

		/// <summary>
		/// The document that the program wrote to print (its name and start, and whether it holds the
		/// text), read while the print dialog is open; the dialog is closed (no printer here).
		/// </summary>
		private static string Printed(string text)
		{
			System.Windows.Forms.Form dialog = null;
			WaitFor(() => (dialog = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Text == "Print")) != null);
			var folder = System.IO.Path.GetDirectoryName(MApplication.Instance.Platform.FileSystemService.GetFullTempPath("x"));
			var file = new System.IO.DirectoryInfo(folder).GetFiles("temp*").OrderBy(f => f.LastWriteTime).Last();
			var content = System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(file.FullName));
			dialog.Invoke(new Action(dialog.Close));
			return file.Name + ": " + content.Substring(0, 8) + ", " + text + ": " + content.Contains(text);
		}

		/// <summary>
		/// The start of the document that the program wrote to its temporary folder (the newest of
		/// the name) to open it, and whether it holds the text; the viewer's answer (no program here
		/// opens a PDF) is closed.
		/// </summary>
		private static string Document(string name, DateTime since, string text)
		{
			var folder = System.IO.Path.GetDirectoryName(MApplication.Instance.Platform.FileSystemService.GetFullTempPath("x"));
			System.IO.FileInfo file = null;
			WaitFor(() => (file = new System.IO.DirectoryInfo(folder).GetFiles(name).Where(f => f.LastWriteTime >= since).OrderBy(f => f.LastWriteTime).LastOrDefault()) != null);
			Dialog();
			var content = System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(file.FullName));
			return content.Substring(0, 8) + ", " + text + ": " + content.Contains(text);
		}
	}
}
