// Stand-in for the company's server (not part of the sources): the customer area's commands and
// synchronize key, over the tables of customer.sql. They serve the customer commands of
// LordaTiaMainMenuViewModel: link list, print report, sales service report, cash book, returned
// material, substitutions, daily required materials (SNA list), work activities; and the returned
// spare part master that the program synchronizes after login. (The reports of X2 are the
// workflow area's: getReportsReady, retrievePDFforTaskReport.)
using System;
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

		// X3 -----------------------------------------------------------------------------------

		/// <summary>
		/// Stores a sales service report with its entries and the materials sold (which leave the
		/// van's stock), and books its payment (CASH_BOOK_CAT) as a new cash book entry; answers the
		/// job number it was filed under.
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
			{
				call.Store.Execute("insert into sales_report_materials values (@id, @material, @quantity, @bin, @storage)",
					new { id, material = m.MaterialMasterId, quantity = m.Quantity, bin = m.BinLocationId, storage = m.StorageLocationId });
				// The material sold leaves the van's stock (logistics' stock), from its bin.
				call.Store.Execute("update stock set quantity = quantity - @quantity where id = (select id from stock where storage_location_id = @storage "
					+ "and material_id = @material and (@bin is null or bin_location_id = @bin) and quantity >= @quantity order by id limit 1)",
					new { material = m.MaterialMasterId, quantity = m.Quantity, bin = m.BinLocationId, storage = m.StorageLocationId });
			}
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
			return call.Store.Rows("select e.*, t.slip_nr from cash_book_entries e left join cash_book_transfers t on t.id = e.transfer_id "
					+ "where e.username = @user and " + condition + " order by e.date, e.id", Values(call, values))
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

		/// <summary>The material returned with the user's tasks closed in the days up to the request's date.</summary>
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
				ResultList = ReturnedMaterials(call, "t.closed_dt >= @from and t.closed_dt < @to", new { from = to.AddDays(-ReturnedMaterialDays - 1), to })
					.Select(ReturnedMaterial).ToList()
			};
		}

		/// <summary>The return document of a material returned with one of the user's tasks; the entry counts as printed from then on.</summary>
		[Command("getReturnedMaterialDocument")]
		private static object GetReturnedMaterialDocument(Call call)
		{
			var request = (MWCReturnMaterialRequest)call[0];
			if (request == null || request.Action != MWCReturnMaterialRequest.GET_PDF)
				throw new Failure("getReturnedMaterialDocument takes the action " + MWCReturnMaterialRequest.GET_PDF);
			var row = ReturnedMaterials(call, "r.id = @id", new { id = request.ReturningId }).FirstOrDefault();
			if (row == null)
				throw new Failure("No returned material " + request.ReturningId);
			call.Store.Execute("delete from returned_material_prints where returned_material_id = @id", new { id = request.ReturningId });
			call.Store.Execute("insert into returned_material_prints values (@id, @user, @now)", new { id = request.ReturningId, user = call.User, now = DateTime.Now });
			return new MWCReturnMaterialResponse
			{
				Action = request.Action,
				FileType = ".pdf",
				Document = Workflow.Pdf("Returned material " + row["id"], new[] {
					"Task " + row["external_id2"] + " (" + row["task_id"] + "), closed " + Store.Date(row["closed_dt"])?.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
					"Spare part " + row["material_key"] + " " + row["description"] + ", quantity " + row["quantity"],
					"Reason " + row["reason_code"] + ": " + row["error_description"] })
			};
		}

		/// <summary>Rows of the material returned with the user's closed tasks (tasks' returned_materials), newest first.</summary>
		private static List<Dictionary<string, object>> ReturnedMaterials(Call call, string condition, object values)
		{
			return call.Store.Rows("select r.*, t.external_id2, t.closed_dt, m.material_key, m.description, p.printed from returned_materials r "
				+ "join tasks t on t.id = r.task_id left join task_material_master m on m.id = r.material_id "
				+ "left join returned_material_prints p on p.returned_material_id = r.id "
				+ "where t.username = @user and t.closed_dt is not null and " + condition + " order by t.closed_dt desc, r.id", Values(call, values));
		}

		private static MWCRerutnMaterialEntry ReturnedMaterial(Dictionary<string, object> r)
		{
			return new MWCRerutnMaterialEntry
			{
				ReturnEntryId = Int(r["id"]),
				ExternalID2 = (string)r["external_id2"],
				TaskCloseDate = Store.Date(r["closed_dt"])?.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
				MatId = Int(r["material_id"]),
				SparePartNumber = (string)r["material_key"],
				SparePartDesc = (string)r["description"],
				Printed = r["printed"] != null
			};
		}

		// X6 -----------------------------------------------------------------------------------

		/// <summary>The substitutes of a material, at most the number asked for, with their availability (the user's van, central and local warehouses).</summary>
		[Command("getSubstitutionList")]
		private static object GetSubstitutionList(Call call)
		{
			var max = call.Param<int>(1);
			return call.Store.Rows("select p.id as parent_id, p.material_key as parent_key, m.*, "
					+ Available("'V'", "c.username = @user", "join current_vans c on c.van_id = s.storage_location_id") + " as van, "
					+ Available("'W'", "l.central = 1") + " as central, " + Available("'W'", "l.central = 0") + " as local "
					+ "from substitutions x join materials p on p.id = x.parent_material_id join materials m on m.id = x.material_id "
					+ "where x.parent_material_id = @material order by m.material_key limit @max",
					new { material = call.Param<int>(0), max = max > 0 ? max : -1, user = call.User })
				.Select(r => new MSubstitutionSearchResult
				{
					ParentMaterialId = Int(r["parent_id"]),
					ParentKey = (string)r["parent_key"],
					MaterialId = Int(r["id"]),
					MaterialKey = (string)r["material_key"],
					MaterialDescription = (string)r["description"],
					UnitPrice = Text(Convert.ToDecimal(r["unit_price"] ?? 0m)),
					Managed = Int(r["managed"]) != 0,
					VanstockAvailable = Int(r["van"]) != 0,
					CentralWhAvailable = Int(r["central"]) != 0,
					LocalWhAvailable = Int(r["local"]) != 0
				}).ToList();
		}

		/// <summary>Whether storage locations of that kind (and condition) hold the material (m.id).</summary>
		private static string Available(string kind, string condition, string join = "")
		{
			return "exists (select 1 from stock s join storage_locations l on l.id = s.storage_location_id " + join
				+ " where l.kind = " + kind + " and " + condition + " and s.material_id = m.id and s.quantity > 0)";
		}

		/// <summary>What the vans other than the user's current one hold of a material (a van's region: its city, else its return warehouse's).</summary>
		[Command("getInvetoryOnOtherVan")]
		private static object GetInventoryOnOtherVan(Call call)
		{
			return call.Store.Rows("select v.pvb_number, coalesce(v.city, w.city) as city, coalesce(v.attached_resource_name, u.first_name || ' ' || u.last_name, v.owner) as engineer, "
					+ "b.name as bin, s.quantity from stock s join storage_locations v on v.id = s.storage_location_id "
					+ "left join bin_locations b on b.id = s.bin_location_id left join users u on u.username = v.owner "
					+ "left join storage_locations w on w.id = v.return_storage_location_id "
					+ "where v.kind = 'V' and s.material_id = @material and s.quantity > 0 "
					+ "and v.id not in (select van_id from current_vans where username = @user) order by v.pvb_number, b.name",
					new { material = call.Param<int>(0), user = call.User })
				.Select(r => new MInventoryOtherVansSearchResult
				{
					PvbNumber = (string)r["pvb_number"],
					Region = (string)r["city"],
					ServiceEngineer = (string)r["engineer"],
					BinLocation = (string)r["bin"],
					Quantity = Int(r["quantity"])
				}).ToList();
		}

		// X7 -----------------------------------------------------------------------------------

		/// <summary>The spare parts not available (SNA) for the open tasks of the van's technician, with what the van holds of them.</summary>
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
			if (request == null || call.Store.Scalar("select id from storage_locations where id = @van and kind = 'V'", new { van = request.VanstockID }) == null)
				throw new Failure("No van " + request?.VanstockID);
			var spares = SnaSpares(call.Store, request.VanstockID);
			var body = Workflow.Pdf("SNA list of van " + request.VanstockID, spares.Select(s => s.JobNumber + " " + s.SpareNumber + ": ordered " + s.PoQty + ", delivered " + (s.DlQty ?? 0) + ", " + s.JobStatus));
			return new MGetSNAListDocumentResponse { Body = body, FileExtension = ".pdf", Filename = "SNA_" + request.VanstockID, Name = "SNA list", Size = body.Length };
		}

		private static List<MWCSNASpareEntry> SnaSpares(Store store, long van)
		{
			return store.Rows("select o.*, t.external_id2, t.info, t.loc_first_name, t.loc_last_name, t.loc_street, t.loc_house_nr, t.loc_zip, t.loc_city, t.loc_phone, "
					+ "t.sched_start, t.call_dt, m.material_key, (select group_concat(b.name || '(' || s.quantity || ')', ' ') from stock s join bin_locations b on b.id = s.bin_location_id "
					+ "where s.storage_location_id = v.id and s.material_id = o.material_id and s.quantity > 0) as bins "
					+ "from sna_orders o join tasks t on t.id = o.task_id join storage_locations v on v.owner = t.username join materials m on m.id = o.material_id "
					+ "where v.id = @van and v.kind = 'V' and t.status not in (180, 200) order by o.task_id, o.id", new { van })
				.Select(r => new MWCSNASpareEntry
				{
					TaskID = Convert.ToInt64(r["task_id"]),
					JobNumber = (string)r["external_id2"],
					JobStatus = (string)r["job_status"],
					JobNote = (string)r["info"],
					SpareNumber = (string)r["material_key"],
					PoQty = Int(r["po_qty"]),
					PoDate = Store.Date(r["po_date"]),
					DlQty = r["dl_qty"] == null ? (int?)null : Int(r["dl_qty"]),
					DlDate = Store.Date(r["dl_date"]),
					BinInv = (string)r["bins"],
					CustomerName = ((string)r["loc_first_name"] + " " + (string)r["loc_last_name"]).Trim(),
					CustomerStreet = ((string)r["loc_street"] + " " + (string)r["loc_house_nr"]).Trim(),
					CustomerZip = (string)r["loc_zip"],
					CustomerCity = (string)r["loc_city"],
					CustomerPhone = (string)r["loc_phone"],
					LastAppointmentDate = Store.Date(r["call_dt"]),
					NextAppointmentDate = Store.Date(r["sched_start"])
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

		/// <summary>The values of an anonymous object, and the session's user as @user.</summary>
		private static Dictionary<string, object> Values(Call call, object values)
		{
			var parameters = new Dictionary<string, object> { ["user"] = call.User };
			if (values != null)
				foreach (var p in values.GetType().GetProperties())
					parameters[p.Name] = p.GetValue(values);
			return parameters;
		}

		private static int Int(object value) => Convert.ToInt32(value, CultureInfo.InvariantCulture);

		private static string Text(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);

		private static decimal Amount(string text)
		{
			if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value))
				return value;
			throw new Failure("Not an amount: " + text);
		}
	}
}
