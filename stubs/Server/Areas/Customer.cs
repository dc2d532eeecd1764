// Stand-in for the company's server (not part of the sources): the customer area's commands and
// synchronize key, over the tables of customer.sql. They serve the customer commands of
// LordaTiaMainMenuViewModel: link list, print report, sales service report, cash book, returned
// material, substitutions, daily required materials (SNA list), work activities; and the returned
// spare part master that the program synchronizes after login.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Cashbook;
using EvveTra.Communication.Datatypes.Report;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace Server
{
	public static class Customer
	{
		/// <summary>The days of returned material that one page of the list covers, ending at the request's date.</summary>
		private const int ReturnedMaterialDays = 10;

		/// <summary>The returned spare part master rows changed since the client's last sync (all of them on the first), deletions as such.</summary>
		[Sync("WC-SE-RETSPAREMASTER")]
		private static MSyncResult ReturnSpareMaster(Call call, MSyncRequest request)
		{
			var since = request.LastSyncDate;
			var rows = call.Store.Rows("select * from return_spare_master where @since is null or changed > @since order by id",
				new { since = since == null || since == DateTime.MinValue ? null : since });
			return new MSyncResult
			{
				LastSyncDate = DateTime.Now,
				SyncList = rows.Select(r => new MSyncObject
				{
					Id = Int(r["id"]),
					Key = Convert.ToString(r["id"], CultureInfo.InvariantCulture),
					Deleted = Int(r["deleted"]) != 0,
					Value = Int(r["deleted"]) != 0 ? null : new MWCReturnSpareMaster
					{
						MaterialMasterId = Int(r["material_master_id"]),
						ProductionFrom = (string)r["production_from"],
						ProductionTo = (string)r["production_to"]
					}
				}).ToList()
			};
		}

		// X1 -----------------------------------------------------------------------------------

		[Command("getLinkList")]
		private static object GetLinkList(Call call)
		{
			return new MWCLinkListResponse
			{
				ListEntries = call.Store.Rows("select * from links order by sequence").Select(r => new MWCLinkListElement
				{
					Sequence = Int(r["sequence"]),
					Text = (string)r["text"],
					LinkUrl = (string)r["link_url"]
				}).ToList()
			};
		}

		// X2 -----------------------------------------------------------------------------------

		/// <summary>True when the PDF of any of the reports asked for is ready now.</summary>
		[Command("getReportsReady")]
		private static object GetReportsReady(Call call)
		{
			var ids = ((IEnumerable)call[0] ?? new object[0]).Cast<object>().Where(i => i != null).Select(Convert.ToInt64).ToList();
			var ready = ids.Count(id => Convert.ToInt64(call.Store.Scalar(
				"select count(*) from task_reports where report_id = @id and ready_at is not null and ready_at <= datetime('now')", new { id })) > 0);
			return new MWCTasksReportReady { Result = ready > 0 };
		}

		/// <summary>The PDF of a task's report once it is ready; the report counts as printed from then on.</summary>
		[Command("retrievePDFforTaskReport")]
		private static object RetrievePdfForTaskReport(Call call)
		{
			var taskId = call.Param<int>(0);
			var reportId = call.Param<int>(1);
			var report = call.Store.Rows("select *, ready_at is not null and ready_at <= datetime('now') as ready from task_reports where task_id = @taskId and report_id = @reportId",
				new { taskId, reportId }).FirstOrDefault();
			if (report == null)
				throw new Failure("Task " + taskId + " has no report " + reportId);
			if (Int(report["ready"]) == 0)
				throw new Failure("The PDF of report " + reportId + " is not ready yet");
			var firstVisit = Int(report["printed_once"]) == 0;
			call.Store.Execute("update task_reports set printed_once = 1 where report_id = @reportId", new { reportId });
			return new MWCPrintableReport
			{
				Body = Pdf.Document("Report " + reportId + ": " + report["report_template_name"],
					"Task " + taskId,
					"Created " + Store.Date(report["created"])?.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)),
				FileExtension = ".pdf",
				FirstVisit = firstVisit
			};
		}

		// X3 -----------------------------------------------------------------------------------

		/// <summary>
		/// Stores a sales service report with its entries and the materials sold, and books its
		/// payment (CASH_BOOK_CAT) as a new cash book entry; answers the job number it was filed under.
		/// </summary>
		[Command("sendSalesReport")]
		private static object SendSalesReport(Call call)
		{
			var request = (StoreSalesServiceReportRequest)call[0];
			var entries = request?.SsrReport?.Entries ?? new List<MReportEntry>();
			string Entry(string category, string field) => entries.FirstOrDefault(e => e.Category == category && e.Fieldname == field)?.Fieldvalue;
			var paymentMethod = Entry("CASH_BOOK_CAT", "PAYMENT_METHOD");
			if (string.IsNullOrEmpty(paymentMethod))
				throw new Failure("The sales service report names no payment method");
			var amount = Amount(Entry("CASH_BOOK_CAT", "AMOUNT"));
			var id = Convert.ToInt64(call.Store.Scalar("select coalesce(max(id), 0) + 1 from sales_reports"));
			var jobNumber = "SSR-" + id.ToString("00000", CultureInfo.InvariantCulture);
			var original = Entry("-", "ORIGINAL_SOR_ID");
			call.Store.Execute("insert into sales_reports (id, username, task_external_id2, original_sor_id, payment_method, amount, job_number, mot_time, received) "
				+ "values (@id, @user, @task, @original, @paymentMethod, @amount, @jobNumber, @motTime, @now)",
				new { id, user = call.User, task = Entry("-", "TASK_EXTID2"), original = original == null ? (long?)null : long.Parse(original, CultureInfo.InvariantCulture), paymentMethod, amount, jobNumber, motTime = request.MotTime, now = DateTime.Now });
			foreach (var e in entries)
				call.Store.Execute("insert into sales_report_entries values (@id, @category, @field, @value, @sequence)",
					new { id, category = e.Category, field = e.Fieldname, value = e.Fieldvalue, sequence = e.Sequence });
			foreach (var m in request.UsedMaterials ?? new List<MUsedMaterial>())
				call.Store.Execute("insert into sales_report_materials values (@id, @material, @quantity, @bin, @storage)",
					new { id, material = m.MaterialMasterId, quantity = m.Quantity, bin = m.BinLocationId, storage = m.StorageLocationId });
			call.Store.Execute("insert into cash_book_entries (username, reference_number, date, task, external_id, report, customer, payment_method, amount) "
				+ "values (@user, (select coalesce(max(reference_number), 7000) + 1 from cash_book_entries), @now, @jobNumber, @task, @jobNumber, @customer, @paymentMethod, @amount)",
				new { user = call.User, now = DateTime.Now, jobNumber, task = Entry("-", "TASK_EXTID2"), customer = (Entry("BILL_ADDR", "FIRST_NAME") + " " + Entry("BILL_ADDR", "LAST_NAME")).Trim(), paymentMethod, amount });
			return new StoreSalesServiceReportResponse { TaskId = 900000 + id, JobNumber = jobNumber };
		}

		// X4 -----------------------------------------------------------------------------------

		/// <summary>The user's cash book entries not yet settled by a bank transfer, and the carry that the last transfer left.</summary>
		[Command("getNewCashBookEntries")]
		private static object GetNewCashBookEntries(Call call)
		{
			return new MNewCashBookEntriesResult
			{
				Carry = Text(Carry(call)),
				Entries = CashBookEntries(call, "transfer_id is null", null)
			};
		}

		/// <summary>The user's cash book entries between the two dates of the request (either bound may be open, the last day counts whole).</summary>
		[Command("getAllCashBookEntries")]
		private static object GetAllCashBookEntries(Call call)
		{
			var request = (MGetAllCashBookEntriesRequest)call[0];
			return new MGetAllCashBookEntriesResponse
			{
				Entries = CashBookEntries(call, "(@from is null or e.date >= @from) and (@to is null or e.date < @to)",
					new { from = request?.FromDate?.Date, to = request?.ToDate?.Date.AddDays(1) })
			};
		}

		/// <summary>The user's bank transfers, newest first.</summary>
		[Command("getCashBookHistory")]
		private static object GetCashBookHistory(Call call)
		{
			return new MGetCashBookHistoryResponse
			{
				History = call.Store.Rows("select * from cash_book_transfers where username = @user order by date desc, id desc", new { user = call.User })
					.Select(r => new MWCCashbookHistory
					{
						Id = Int(r["id"]),
						Hid = (string)r["slip_nr"],
						Date = Store.Date(r["date"]),
						PaymentMethod = (string)r["payment_method"],
						Total = Text(Convert.ToDecimal(r["total"])),
						Paid = Text(Convert.ToDecimal(r["paid"])),
						Outstanding = Text(Convert.ToDecimal(r["outstanding"]))
					}).ToList()
			};
		}

		/// <summary>
		/// A bank transfer: settles the selected new entries of the user with the slip number. Its
		/// total is the carry plus their amounts; what the amount paid leaves of it is the next carry.
		/// </summary>
		[Command("sendSelectedCashBookEntries")]
		private static object SendSelectedCashBookEntries(Call call)
		{
			var request = (MSendSelectedCashbookRentriesRequest)call[0];
			var ids = (request?.SelectedIds ?? new List<long?>()).Where(i => i.HasValue).Select(i => i.Value).Distinct().ToList();
			if (ids.Count == 0)
				throw new Failure("No cash book entry selected");
			if (string.IsNullOrWhiteSpace(request.SlipNr))
				throw new Failure("The slip number is missing");
			decimal sum = 0;
			foreach (var id in ids)
			{
				var amount = call.Store.Scalar("select amount from cash_book_entries where id = @id and username = @user and transfer_id is null", new { id, user = call.User });
				if (amount == null)
					throw new Failure("Cash book entry " + id + " is not a new entry of " + call.User);
				sum += Convert.ToDecimal(amount);
			}
			var total = Carry(call) + sum;
			var paid = string.IsNullOrWhiteSpace(request.Payed) ? total : Amount(request.Payed);
			var transfer = Convert.ToInt64(call.Store.Scalar("select coalesce(max(id), 0) + 1 from cash_book_transfers"));
			call.Store.Execute("insert into cash_book_transfers values (@transfer, @user, @now, @slip, 'BANK_TRANSFER', @total, @paid, @outstanding)",
				new { transfer, user = call.User, now = DateTime.Now, slip = request.SlipNr.Trim(), total, paid, outstanding = total - paid });
			foreach (var id in ids)
				call.Store.Execute("update cash_book_entries set transfer_id = @transfer where id = @id", new { transfer, id });
			return new MSendSelectedCashbookRentriesResult { ReportId = transfer };
		}

		private static decimal Carry(Call call)
		{
			var carry = call.Store.Scalar("select outstanding from cash_book_transfers where username = @user order by date desc, id desc limit 1", new { user = call.User });
			return carry == null ? 0 : Convert.ToDecimal(carry);
		}

		private static List<MWCCashBookEntry> CashBookEntries(Call call, string condition, object values)
		{
			var parameters = new Dictionary<string, object> { ["user"] = call.User };
			if (values != null)
				foreach (var p in values.GetType().GetProperties())
					parameters[p.Name] = p.GetValue(values);
			return call.Store.Rows("select e.*, t.slip_nr from cash_book_entries e left join cash_book_transfers t on t.id = e.transfer_id "
					+ "where e.username = @user and " + condition + " order by e.date, e.id", parameters)
				.Select(r => new MWCCashBookEntry
				{
					Id = Int(r["id"]),
					ReferenceNumber = Int(r["reference_number"]),
					Date = Store.Date(r["date"])?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
					Task = (string)r["task"],
					ExternalID = (string)r["external_id"],
					Report = (string)r["report"],
					Customer = (string)r["customer"],
					PaymentMethod = (string)r["payment_method"],
					Amount = Text(Convert.ToDecimal(r["amount"])),
					SlipNumber = (string)r["slip_nr"]
				}).ToList();
		}

		// X5 -----------------------------------------------------------------------------------

		/// <summary>The user's returned material of the tasks closed in the days up to the request's date.</summary>
		[Command("retrieveReturnedMaterialList")]
		private static object RetrieveReturnedMaterialList(Call call)
		{
			var request = (MWCReturnMaterialRequest)call[0];
			if (request == null || request.Action != MWCReturnMaterialRequest.GET_LIST)
				throw new Failure("retrieveReturnedMaterialList takes the action " + MWCReturnMaterialRequest.GET_LIST);
			var to = (request.InitialDate ?? DateTime.Now).Date.AddDays(1);
			return new MWCReturnMaterialResponse
			{
				Action = request.Action,
				ResultList = call.Store.Rows("select * from returned_materials where username = @user and task_closed >= @from and task_closed < @to order by task_closed desc, id",
						new { user = call.User, from = to.AddDays(-ReturnedMaterialDays - 1), to })
					.Select(ReturnedMaterial).ToList()
			};
		}

		/// <summary>The return document of one returned material of the user; the entry counts as printed from then on.</summary>
		[Command("getReturnedMaterialDocument")]
		private static object GetReturnedMaterialDocument(Call call)
		{
			var request = (MWCReturnMaterialRequest)call[0];
			if (request == null || request.Action != MWCReturnMaterialRequest.GET_PDF)
				throw new Failure("getReturnedMaterialDocument takes the action " + MWCReturnMaterialRequest.GET_PDF);
			var row = call.Store.Rows("select * from returned_materials where id = @id and username = @user", new { id = request.ReturningId, user = call.User }).FirstOrDefault();
			if (row == null)
				throw new Failure("No returned material " + request.ReturningId);
			call.Store.Execute("update returned_materials set printed = 1 where id = @id", new { id = request.ReturningId });
			var entry = ReturnedMaterial(row);
			return new MWCReturnMaterialResponse
			{
				Action = request.Action,
				FileType = ".pdf",
				Document = Pdf.Document("Returned material " + entry.ReturnEntryId,
					"Task " + entry.ExternalID2 + ", closed " + entry.TaskCloseDate,
					"Spare part " + entry.SparePartNumber + " " + entry.SparePartDesc)
			};
		}

		private static MWCRerutnMaterialEntry ReturnedMaterial(Dictionary<string, object> r)
		{
			return new MWCRerutnMaterialEntry
			{
				ReturnEntryId = Int(r["id"]),
				ExternalID2 = (string)r["task_external_id2"],
				TaskCloseDate = Store.Date(r["task_closed"])?.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
				MatId = Int(r["material_id"]),
				SparePartNumber = (string)r["spare_part_number"],
				SparePartDesc = (string)r["spare_part_desc"],
				Printed = Int(r["printed"]) != 0
			};
		}

		// X6 -----------------------------------------------------------------------------------

		/// <summary>The substitutes of a material, at most the number asked for.</summary>
		[Command("getSubstitutionList")]
		private static object GetSubstitutionList(Call call)
		{
			var material = call.Param<int>(0);
			var max = call.Param<int>(1);
			return call.Store.Rows("select * from substitutions where parent_material_id = @material order by material_key limit @max",
					new { material, max = max > 0 ? max : -1 })
				.Select(r => new MSubstitutionSearchResult
				{
					ParentMaterialId = Int(r["parent_material_id"]),
					ParentKey = (string)r["parent_key"],
					MaterialId = Int(r["material_id"]),
					MaterialKey = (string)r["material_key"],
					MaterialDescription = (string)r["description"],
					UnitPrice = (string)r["unit_price"],
					Managed = Int(r["managed"]) != 0,
					VanstockAvailable = Int(r["vanstock_available"]) != 0,
					CentralWhAvailable = Int(r["central_wh_available"]) != 0,
					LocalWhAvailable = Int(r["local_wh_available"]) != 0
				}).ToList();
		}

		/// <summary>What the other vans hold of a material.</summary>
		[Command("getInvetoryOnOtherVan")]
		private static object GetInventoryOnOtherVan(Call call)
		{
			return call.Store.Rows("select * from other_van_stock where material_id = @material and quantity > 0 order by pvb_number", new { material = call.Param<int>(0) })
				.Select(r => new MInventoryOtherVansSearchResult
				{
					PvbNumber = (string)r["pvb_number"],
					Region = (string)r["region"],
					ServiceEngineer = (string)r["service_engineer"],
					BinLocation = (string)r["bin_location"],
					Quantity = Int(r["quantity"])
				}).ToList();
		}

		// X7 -----------------------------------------------------------------------------------

		/// <summary>The spare parts not available (SNA) for the tasks of a van.</summary>
		[Command("retrieveMaterialListRelatedToTaskInVanStock")]
		private static object RetrieveMaterialListRelatedToTaskInVanStock(Call call)
		{
			return SnaSpares(call.Store, call.Param<long>(0));
		}

		/// <summary>The SNA list of a van as a PDF.</summary>
		[Command("retrieveSNAListDocument")]
		private static object RetrieveSnaListDocument(Call call)
		{
			var request = (MGetSNAListDocumentRequest)call[0];
			var spares = SnaSpares(call.Store, request?.VanstockID ?? 0);
			var lines = new List<string> { "SNA list of van " + request?.VanstockID };
			lines.AddRange(spares.Select(s => s.JobNumber + "  " + s.SpareNumber + "  ordered " + s.PoQty + "  delivered " + (s.DlQty ?? 0) + "  " + s.JobStatus));
			var body = Pdf.Document(lines.ToArray());
			return new MGetSNAListDocumentResponse { Body = body, FileExtension = ".pdf", Filename = "SNA_" + request?.VanstockID, Name = "SNA list", Size = body.Length };
		}

		private static List<MWCSNASpareEntry> SnaSpares(Store store, long van)
		{
			return store.Rows("select * from sna_spares where van_id = @van order by task_id, id", new { van })
				.Select(r => new MWCSNASpareEntry
				{
					TaskID = Convert.ToInt64(r["task_id"]),
					JobNumber = (string)r["job_number"],
					JobStatus = (string)r["job_status"],
					JobNote = (string)r["job_note"],
					SpareNumber = (string)r["spare_number"],
					PoQty = Int(r["po_qty"]),
					PoDate = Store.Date(r["po_date"]),
					DlQty = r["dl_qty"] == null ? (int?)null : Int(r["dl_qty"]),
					DlDate = Store.Date(r["dl_date"]),
					BinInv = (string)r["bin_inv"],
					CustomerName = (string)r["customer_name"],
					CustomerStreet = (string)r["customer_street"],
					CustomerZip = (string)r["customer_zip"],
					CustomerCity = (string)r["customer_city"],
					CustomerPhone = (string)r["customer_phone"],
					CustomerPhone2 = (string)r["customer_phone2"],
					LastAppointmentDate = Store.Date(r["last_appointment"]),
					NextAppointmentDate = Store.Date(r["next_appointment"])
				}).ToList();
		}

		// X8 -----------------------------------------------------------------------------------

		/// <summary>The user's work activities of the last week.</summary>
		[Command("getWorkActivities")]
		private static object GetWorkActivities(Call call)
		{
			return call.Store.Rows("select * from work_activities where username = @user and time >= @since order by time", new { user = call.User, since = DateTime.Now.Date.AddDays(-7) })
				.Select(r => new MWCWorkActivity { Id = Int(r["id"]), Description = (string)r["description"], Time = Store.Date(r["time"]) }).ToList();
		}

		/// <summary>Sets the time of one of the user's work activities.</summary>
		[Command("updateWorkActivity")]
		private static object UpdateWorkActivity(Call call)
		{
			var id = call.Param<int>(0);
			var time = call[1] as DateTime?;
			if (time == null)
				throw new Failure("The time of work activity " + id + " is missing");
			if (call.Store.Execute("update work_activities set time = @time where id = @id and username = @user", new { time, id, user = call.User }) == 0)
				throw new Failure("No work activity " + id);
			return null;
		}

		// ---------------------------------------------------------------------------------------

		private static int Int(object value) => Convert.ToInt32(value, CultureInfo.InvariantCulture);

		private static string Text(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);

		private static decimal Amount(string text)
		{
			if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value))
				return value;
			throw new Failure("Not an amount: " + text);
		}
	}

	/// <summary>A one-page PDF of text lines, for the documents that the customer commands answer.</summary>
	public static class Pdf
	{
		public static byte[] Document(params string[] lines)
		{
			var text = new StringBuilder("BT /F1 11 Tf 50 790 Td 14 TL");
			foreach (var line in lines)
				text.Append(" (").Append((line ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
			text.Append(" ET");
			var objects = new[]
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
				"<< /Length " + Encoding.ASCII.GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream"
			};
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (int i = 0; i < objects.Length; i++)
			{
				offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}
			var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
			pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
			foreach (var offset in offsets)
				pdf.Append(offset.ToString("0000000000", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}
	}
}
