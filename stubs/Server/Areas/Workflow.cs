// Stand-in for the company's server (not part of the sources): the workflow area's synchronize keys
// and commands, over the tables of workflow.sql (and the task tables of tasks.sql): form and report
// templates, the P2C price list, and what the task's status changes, reports, workflow, trip home,
// offers and measurements send.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.MeasureDevice;
using EvveTra.Communication.Datatypes.OfferP2C;
using EvveTra.Communication.Datatypes.Report;
using EvveTra.Communication.Datatypes.Sync;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes.Task.OfferP2C;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync.Request.Form;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Communication.Datatypes.Transactionnetwork;

namespace Server
{
	public static class Workflow
	{
		/// <summary>A form template of the store as the client's MForm: its screens, each with its fields in order.</summary>
		public static MForm Form(Store store, long templateId)
		{
			var template = store.Rows("select * from form_templates where template_id = @templateId", new { templateId }).SingleOrDefault();
			if (template == null)
				return null;
			var fields = store.Rows("select * from form_template_fields where template_id = @templateId order by screen_id, sort_seq", new { templateId });
			return new MForm
			{
				FormTemplateId = templateId,
				VersionId = (long)template["version_id"],
				FinalVersionId = (long)template["version_id"],
				Type = (string)template["form_type"],
				FormName = (string)template["form_name"],
				FormLabel = (string)template["form_label"],
				Description = (string)template["description"],
				Screens = fields.GroupBy(f => (long)f["screen_id"]).Select(screen => (IFormScreen)new MFormScreen((int)screen.Key, (string)screen.First()["screen_title"], "Screen" + screen.Key, null,
					screen.Select(f => (IFormField)new MFormField((int)(long)f["field_id"], (string)f["field_name"], (string)f["label"], (string)f["field_type"], null, null, null, null,
						f["default_value"], null, null, f["max_length"] == null ? (int?)null : (int)(long)f["max_length"], null, (long)f["mandatory"] != 0, false, false, false, false)
					{ SortSeq = (int)(long)f["sort_seq"], Writable = true }).ToList())).ToList()
			};
		}

		/// <summary>
		/// The templates of the asked form types that carry the "Mot template" flag, leaving out
		/// those whose version the client holds; ids that it asks for and the store lacks are
		/// answered as errors.
		/// </summary>
		[Sync("FORM_TEMPLATES")]
		private static MSyncResult FormTemplates(Call call, MSyncRequest request)
		{
			var asked = (MFormTemplatesRequest)request;
			var held = new HashSet<long>((asked.FormVersionIds ?? new List<long?>()).Where(v => v != null).Select(v => v.Value));
			var types = asked.FormTypes ?? new List<string>();
			var ids = (asked.FormTemplateIds ?? new List<long?>()).Where(i => i != null).Select(i => i.Value).ToList();
			var rows = call.Store.Rows("select template_id, version_id, form_type from form_templates where mot_template = 1 order by template_id");
			var templates = rows.Where(r => (types.Contains((string)r["form_type"]) || ids.Contains((long)r["template_id"])) && !held.Contains((long)r["version_id"]))
				.Select(r => new MFormTemplate { Form = Form(call.Store, (long)r["template_id"]) }).ToList();
			return new MFormTemplatesResponse
			{
				FormTemplates = templates,
				FormTemplateErrors = ids.Where(i => !rows.Any(r => (long)r["template_id"] == i)).Select(i => (long?)i).ToList(),
				LastSyncDate = DateTime.Now
			};
		}

		/// <summary>
		/// The P2C price list rows changed since the client's last sync (all of them on the first),
		/// one sync object a row holding the row's element; inactive rows go too, so that the
		/// client drops them.
		/// </summary>
		[Sync("WC-SE-P2CPRICELIST")]
		private static MSyncResult P2CPriceList(Call call, MSyncRequest request)
		{
			var rows = call.Store.Rows("select * from p2c_price_list where @since is null or changed > @since order by id", new { since = request.LastSyncDate });
			return new MSyncResult
			{
				SyncList = rows.Select(r => new MSyncObject
				{
					Id = (int)(long)r["id"],
					Key = "PRICELIST",
					Value = new List<MP2CPriceListElement> { PriceListElement(r) }
				}).ToList(),
				LastSyncDate = DateTime.Now
			};
		}

		private static MP2CPriceListElement PriceListElement(Dictionary<string, object> r)
		{
			return new MP2CPriceListElement
			{
				Id = (int)(long)r["id"],
				Model12NC = (string)r["model12nc"],
				Model = (string)r["model"],
				ProdFamily = (string)r["prod_family"],
				Color = (string)r["color"],
				Dimension = (string)r["dimension"],
				Norm = (string)r["norm"],
				Art = (string)r["art"],
				Price = (string)r["price"],
				InstallPrice = (string)r["install_price"],
				RecyclePrice = (string)r["recycle_price"],
				TwoManPrice = (string)r["two_man_price"],
				BasicDiscount = (string)r["basic_discount"],
				SpecialActionDiscount = (string)r["special_action_discount"],
				SpecialActionText = (string)r["special_action_text"],
				Weight = (string)r["weight"],
				Accessory = (long)r["accessory"] != 0,
				Active = (long)r["active"] != 0
			};
		}
	
		// ---- Status changes ----

		/// <summary>
		/// A status change of a task (ChangeTaskStatusRequest, the client's time): kept with its
		/// location, hold, appointment or slot, reports, forms, workflow results and materials; the
		/// task takes the new status. Answers the status that each task reached.
		/// </summary>
		[Command("changeTaskStatus")]
		private static object ChangeTaskStatus(Call call)
		{
			var request = call.Param<ChangeTaskStatusRequest>(0);
			if (request == null)
				throw new Failure("changeTaskStatus: no request");
			var store = call.Store;
			var now = DateTime.Now;
			store.Execute(@"insert into task_status_changes (task_id, task_alloc_id, current_status, new_status, location, into_workbasket,
				appointment_start, appointment_end, slot_start, slot_end, notice, latitude, longitude, username, mot_time, received)
				values (@TaskId, @TaskAllocId, @CurrentStatus, @NewStatus, @Location, @IntoWorkBasket, @AppointmentStart, @AppointmentEnd,
				@SlotStart, @SlotEnd, @Notice, @Latitude, @Longitude, @username, @motTime, @now)", new
			{
				request.TaskId,
				request.TaskAllocId,
				request.CurrentStatus,
				request.NewStatus,
				request.Location,
				request.IntoWorkBasket,
				AppointmentStart = request.NewAppointment?.StartTime,
				AppointmentEnd = request.NewAppointment?.EndTime,
				SlotStart = request.NewAppointmentSlot?.StartDt,
				SlotEnd = request.NewAppointmentSlot?.EndDt,
				Notice = request.Notice ?? request.AppointmentRemark,
				Latitude = request.GeoPosition?.Latitude,
				Longitude = request.GeoPosition?.Longitude,
				username = call.User,
				motTime = call[1] as DateTime?,
				now
			});
			var changeId = (long)store.Scalar("select last_insert_rowid()");
			foreach (var report in request.Reports ?? new List<MTaskReport>())
				StoreReport(call, request.TaskId, changeId, "changeTaskStatus", report);
			foreach (var form in request.ModifiedForms ?? new List<MForm>())
				StoreForm(store, request.TaskId, changeId, form);
			foreach (var m in request.UsedMaterials ?? new List<MOT.Communication.Datatypes.Warehousing.Materials.MUsedMaterial>())
				UseMaterial(call, m.TaskId == 0 ? request.TaskId : m.TaskId, m.MaterialMasterId, m.Quantity, m.SerialNumber, m.BatchNumber, m.Remark);
			foreach (var m in request.ReturnedMaterials ?? new List<MOT.Communication.Datatypes.Warehousing.Materials.MReturnedMaterial>())
			{
				KnownMaterial(store, m.MaterialMasterId);
				store.Execute("insert into returned_materials (task_id, material_id, quantity, serial_nr, reason_code, error_description, equipment_state) values (@task, @MaterialMasterId, @Quantity, @SerialNr, @ReasonCode, @ErrorDescription, @EquipmentState)",
					new { task = m.TaskId ?? request.TaskId, m.MaterialMasterId, m.Quantity, m.SerialNr, m.ReasonCode, m.ErrorDescription, m.EquipmentState });
			}
			foreach (var m in request.MissingMaterials ?? new List<MOT.Communication.Datatypes.Warehousing.Materials.MTaskMissingMaterial>())
			{
				KnownMaterial(store, m.MaterialMasterId);
				store.Execute("insert into missing_materials (task_id, material_id, quantity, remarks) values (@task, @MaterialMasterId, @Quantity, @Remark)",
					new { task = m.TaskId == 0 ? request.TaskId : m.TaskId, m.MaterialMasterId, m.Quantity, m.Remark });
			}
			foreach (var network in (request.Networks ?? new List<INetwork>()).OfType<MNetwork>())
				StoreNetwork(store, network.TaskId ?? request.TaskId, changeId, network);
			var tasks = new List<TaskVisitInfo> { new TaskVisitInfo { TaskId = request.TaskId, TaskAllocId = request.TaskAllocId } };
			tasks.AddRange(request.Children ?? new List<TaskVisitInfo>());
			foreach (var task in tasks)
				SetTaskStatus(call, request, task.TaskId, call[1] as DateTime? ?? now);
			return new ChangeTaskStatusResult
			{
				Result = tasks.Select(t => new ChangeTaskStatusResultSyncObject { Id = t.TaskId, TaskAllocId = t.TaskAllocId, NewStatus = request.NewStatus }).ToList()
			};
		}

		/// <summary>
		/// The task takes its new status in the task tables (of tasks.sql): its status, its visit
		/// (task_works: accepting, 130, enters the field and starts the preparation, which the trip,
		/// 140, or the work, 150, ends; the visit ends at 160 and 180; accepting a task whose
		/// geolocation is not relevant starts its work, 150),
		/// the workbasket, the appointment or slot of a hold, the closing date; a task event tells
		/// of the change.
		/// </summary>
		private static void SetTaskStatus(Call call, ChangeTaskStatusRequest request, int taskId, DateTime at)
		{
			var store = call.Store;
			var status = request.NewStatus == 130 && store.Scalar(@"select 1 from tasks t join task_type_params p on p.task_type_id = t.task_type_id
				where t.id = @taskId and p.name = 'GEOLOCATION_NOT_RELEVANT' and (p.value = '1' or lower(p.value) = 'true')", new { taskId }) != null ? 150 : request.NewStatus;
			var values = new { taskId, status, at, username = call.User, alloc = request.TaskAllocId,
				start = request.NewAppointment?.StartTime ?? request.NewAppointmentSlot?.StartDt, end = request.NewAppointment?.EndTime ?? request.NewAppointmentSlot?.EndDt,
				workbasket = request.IntoWorkBasket == true, detail = request.CurrentStatus + " -> " + request.NewStatus };
			store.Execute(@"update tasks set previous_status = status, status = @status, changed = @at,
				in_workbasket = case when @workbasket then 1 else in_workbasket end,
				sched_start = coalesce(@start, sched_start), sched_end = coalesce(@end, sched_end),
				closed_dt = case when @status = 200 then @at else closed_dt end where id = @taskId", values);
			var open = store.Scalar("select max(id) from task_works where task_id = @taskId and leave_field is null", values);
			if (status == 130 || status == 140 || status == 150)
			{
				if (open == null)
					store.Execute("insert into task_works (task_id, task_alloc_id, username) values (@taskId, @alloc, @username)", values);
				store.Execute(status == 130
					? "update task_works set enter_field = coalesce(enter_field, @at), preparation_started = coalesce(preparation_started, @at) where task_id = @taskId and leave_field is null"
					: status == 140
					? "update task_works set trip_started = coalesce(trip_started, @at), preparation_started = null where task_id = @taskId and leave_field is null"
					: "update task_works set enter_field = coalesce(enter_field, @at), work_started = coalesce(work_started, @at), preparation_started = null where task_id = @taskId and leave_field is null", values);
			}
			else if (open != null && (status == 160 || status == 180))
				store.Execute(@"update task_works set leave_field = @at,
					travel_time = case when trip_started is null then 0 else cast(round((julianday(coalesce(work_started, @at)) - julianday(trip_started)) * 1440) as integer) end,
					work_time = case when work_started is null then 0 else cast(round((julianday(@at) - julianday(work_started)) * 1440) as integer) end
					where task_id = @taskId and leave_field is null", values);
			if (request.NewAppointmentSlot?.StartDt != null)
				store.Execute("update appointment_slots set booked = 1 where task_id = @taskId and start_dt = @start", values);
			if (values.start != null)
				store.Execute("update tasks set appointment_booked = 1 where id = @taskId", values);
			store.Execute("insert into task_events (task_id, username, action, at, detail) values (@taskId, @username, 'changeTaskStatus', @at, @detail)", values);
		}

		/// <summary>
		/// A material used on a task (tasks.sql's used_materials, its material known to the task
		/// sync); it leaves the stock of the technician's van where the van holds it.
		/// </summary>
		private static void UseMaterial(Call call, int taskId, int materialId, int quantity, string serial, string batch, string text)
		{
			KnownMaterial(call.Store, materialId);
			call.Store.Execute("insert into used_materials (task_id, material_id, quantity, serial_nr, batch_nr, consumption_text) values (@taskId, @materialId, @quantity, @serial, @batch, @text)",
				new { taskId, materialId, quantity, serial, batch, text });
			call.Store.Execute(@"update stock set quantity = quantity - @quantity
				where id = (select min(id) from stock where material_id = @materialId and quantity >= @quantity
					and storage_location_id = (select van_id from current_vans where username = @username))", new { materialId, quantity, username = call.User });
		}

		/// <summary>The material master row of a material (logistics.sql's materials) in the materials the task sync names.</summary>
		private static void KnownMaterial(Store store, int materialId)
		{
			store.Execute(@"insert into task_material_master (id, material_key, description, unit_of_measure, serial_number_managed)
				select id, material_key, description, unit_of_measure, serial_number_managed from materials
				where id = @materialId and not exists (select 1 from task_material_master where id = @materialId)", new { materialId });
		}

		private static void StoreNetwork(Store store, int taskId, long changeId, MNetwork network)
		{
			store.Execute("insert into task_network_results values (@taskId, @changeId, @Id, @State, @Progress, @LastMilestoneName, @Ignored)",
				new { taskId, changeId, network.Id, network.State, network.Progress, network.LastMilestoneName, network.Ignored });
			var step = 0;
			foreach (var history in network.History ?? new List<INodeHistory>())
			{
				var node = history as MNodeHistory;
				store.Execute("insert into task_network_steps values (@taskId, @changeId, @network, @step, @node, @chosen, @passed)",
					new { taskId, changeId, network = network.Id, step = step++, node = node?.NodeId ?? 0, chosen = (history as MNodeHistoryDecision)?.ChooseNodeId, passed = node?.TimeStamp });
			}
		}

		/// <summary>A form of the status change, as a report of its own whose values are the form's fields.</summary>
		private static void StoreForm(Store store, int taskId, long changeId, MForm form)
		{
			store.Execute(@"insert into task_reports (task_id, status_change_id, command, name, username, received)
				values (@taskId, @changeId, 'form', @name, '', @now)", new { taskId, changeId, name = form.FormName, now = DateTime.Now });
			var reportId = (long)store.Scalar("select last_insert_rowid()");
			foreach (var field in (form.Screens ?? new List<IFormScreen>()).SelectMany(s => s.Fields ?? new List<IFormField>()))
				if (field.SubmitValue != null)
					store.Execute("insert into task_report_values values (@reportId, 'field', null, @name, @value, null)",
						new { reportId, name = field.FieldName, value = Text(field.SubmitValue) });
		}

		/// <summary>Keeps a report that the client sent: its head, signature, entries and the values of its form; answers its id.</summary>
		private static long StoreReport(Call call, int taskId, long? changeId, string command, MReport report)
		{
			var store = call.Store;
			var signature = report.Signature;
			store.Execute(@"insert into task_reports (task_id, task_alloc_id, status_change_id, command, entity_templ_report_templ_id, report_type, name, sequence,
				signer, signature_points, signature_png, created, username, received)
				values (@taskId, @TaskAllocId, @changeId, @command, @EntityTemplReportTemplId, @Type, @Name, @Sequence, @Signer, @points, @png, @created, @username, @now)", new
			{
				taskId = report.EntityID != 0 ? report.EntityID : taskId,
				report.TaskAllocId,
				changeId,
				command,
				report.EntityTemplReportTemplId,
				report.Type,
				report.Name,
				report.Sequence,
				report.Signer,
				points = signature?.X?.Length,
				png = signature?.SignatureAsPng,
				created = report.CreationTimeStamp,
				username = call.User,
				now = DateTime.Now
			});
			var reportId = (long)store.Scalar("select last_insert_rowid()");
			foreach (var entry in report.Entries ?? new List<MReportEntry>())
				store.Execute("insert into task_report_values values (@reportId, 'entry', @Category, @Fieldname, @Fieldvalue, @Sequence)",
					new { reportId, entry.Category, entry.Fieldname, entry.Fieldvalue, entry.Sequence });
			var data = report.StoreFormDataRequest ?? report.FormReport?.GetStoreFormDataRequest();
			foreach (var field in data?.Data ?? new List<MOT.Communication.Datatypes.Form.Store.MFormFieldData>())
				store.Execute("insert into task_report_values values (@reportId, 'field', null, @FieldName, @value, null)",
					new { reportId, field.FieldName, value = Text(field.Value) });
			foreach (var table in data?.TableData ?? new List<MOT.Communication.Datatypes.Form.Store.MFormTableData>())
				foreach (var row in table.RowsData ?? new List<MFormTableRowData>())
					foreach (var column in row.Data ?? new List<MFormColumnData>())
						store.Execute("insert into task_report_values values (@reportId, 'table', @table, @ColumnName, @value, @Seq)",
							new { reportId, table = table.TableName, column.ColumnName, value = Text(column.Value), row.Seq });
			return reportId;
		}

		/// <summary>A field's value as text: a typed form value by its Value, a date in ISO form, a list joined.</summary>
		private static string Text(object value)
		{
			if (value is MOT.Communication.Datatypes.Form.Value.MFormFieldValue typed)
				value = typed.GetType().GetProperty("Value")?.GetValue(typed);
			switch (value)
			{
				case null: return null;
				case string text: return text;
				case DateTime date: return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				case IEnumerable list: return string.Join(", ", list.Cast<object>().Select(Text));
				default: return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		// ---- Forms of the tasks ----

		/// <summary>
		/// The forms of the task sync: the form template of each report template (and of its
		/// signatures), as the report's form of that task, left out where the client holds it
		/// unchanged (its crc); the form of a calendar's report template (Time.CalendarReportForm);
		/// forms that the store does not hold are answered as deleted.
		/// </summary>
		[Command("synchronizeForms")]
		private static object SynchronizeForms(Call call)
		{
			var request = call.Param<MSyncRequest>(0);
			var answer = new List<MSyncObject>();
			foreach (var item in request?.SyncList ?? new List<MSyncRequestObject>())
			{
				if (item is MOT.Communication.Datatypes.Form.Sync.MFormTplSyncRequestObj template)
				{
					var form = Form(call.Store, template.Id);
					if (form != null)
					{
						form.Crc = template.Id * 1000 + form.VersionId;
						if (form.Crc == template.Hash)
							continue;
						form.FormInstance = new MFormIns { FormType = form.Type, TaskId = template.TaskId, OwnerId = template.TaskId, ConfigId = template.EntityTemplReportTemplId, ExtraParam = template.Key };
					}
					answer.Add(new MOT.Communication.Datatypes.Form.Sync.MFormTplSyncResponceObj
					{
						Id = template.Id,
						Key = template.Key,
						TaskId = template.TaskId,
						EntityTemplReportTemplId = template.EntityTemplReportTemplId,
						Value = form
					});
				}
				else if (item is MOT.Communication.Datatypes.Form.Sync.MFilledFormSyncRequestObj filled)
					answer.Add(new MOT.Communication.Datatypes.Form.Sync.MFilledFormSyncResponceObj { Id = item.Id, FormIns = filled.FormIns, Deleted = true });
				else if (item is MOT.Communication.Datatypes.Form.Sync.MFormSyncRequestObj taskForm)
				{
					// The form of a calendar's report template (time area), else none.
					var calendarForm = Time.CalendarReportForm(call.Store, taskForm.FormIns);
					answer.Add(new MOT.Communication.Datatypes.Form.Sync.MFormSyncResponceObj { Id = item.Id, FormIns = taskForm.FormIns, Value = calendarForm, Deleted = calendarForm == null });
				}
			}
			return new MSyncResult { SyncList = answer, LastSyncDate = DateTime.Now };
		}

		// ---- Guided workflow ----

		/// <summary>
		/// The guided workflows of a task, each with its transition (source and destination status,
		/// mandatory, auto start) and its instance on the task (NetworkStateId): the networks of the
		/// task's type, new. getActiveTaskInfo sends them for the active task.
		/// </summary>
		public static Dictionary<MSatusTransactionNetworkInfo, MNetwork> TransactionNetworks(Store store, int taskId)
		{
			var result = new Dictionary<MSatusTransactionNetworkInfo, MNetwork>();
			foreach (var stn in store.Rows("select n.* from task_type_networks n join tasks t on t.task_type_id = n.task_type_id where t.id = @taskId order by n.sequence, n.id", new { taskId }))
			{
				var stnId = (long)stn["id"];
				if (store.Scalar("select id from task_networks where task_id = @taskId and stn_id = @stnId", new { taskId, stnId }) == null)
					store.Execute("insert into task_networks (task_id, stn_id) values (@taskId, @stnId)", new { taskId, stnId });
				var stateId = (long)store.Scalar("select id from task_networks where task_id = @taskId and stn_id = @stnId", new { taskId, stnId });
				var networkId = (long)stn["network_id"];
				var head = store.Rows("select * from networks where id = @networkId", new { networkId }).Single();
				var network = new MNetwork
				{
					Id = (int)networkId,
					NetworkStateId = (int)stateId,
					TaskId = taskId,
					NetworkProcessName = (string)head["process_name"],
					Description = (string)head["description"],
					Progress = "Workflow",
					State = "New",
					NodeList = store.Rows("select * from network_nodes where network_id = @networkId order by id", new { networkId }).Select(n => (INode)new MNode
					{
						Id = (int)(long)n["id"],
						NodeId = (int)(long)n["id"],
						Name = (string)n["name"],
						TypeName = (string)n["type_name"],
						StateName = "Idle",
						LocalizedText = (string)n["localized_text"],
						Description = (string)n["description"],
						Milestone = n["milestone_name"] != null,
						MilestoneName = (string)n["milestone_name"],
						Form = n["form_template_id"] == null ? null : Form(store, (long)n["form_template_id"]),
						Parameters = new List<INodeParameter>()
					}).ToList(),
					NodeLink = store.Rows("select * from network_links where network_id = @networkId order by rowid", new { networkId }).Select(l => (INodeLink)new MNodeLink
					{
						StartNodeId = (int)(long)l["start_node_id"],
						EndNodeId = (int)(long)l["end_node_id"],
						Name = (string)l["name"],
						LocalizedText = (string)l["localized_text"],
						ShowSequence = (int)(long)l["show_sequence"],
						TypeName = "Normal"
					}).ToList()
				};
				var info = new MSatusTransactionNetworkInfo
				{
					StnId = (int)stateId,
					TaskId = taskId,
					SourceStatus = (int)(long)stn["source_status"],
					DestinationStatus = (int)(long)stn["destination_status"],
					Mandatory = (long)stn["mandatory"] != 0,
					AutoStart = (long)stn["auto_start"] != 0,
					Sequence = (int)(long)stn["sequence"],
					Crc = networkId * 1000 + stnId
				};
				result[info] = network;
			}
			return result;
		}

		// ---- Reports ----

		/// <summary>Reports of a task sent outside a status change (the PDF preview); answers their ids.</summary>
		[Command("sendReportWithIds")]
		private static object SendReportWithIds(Call call)
		{
			return SendReports(call, "sendReportWithIds");
		}

		[Command("sendPreventiveReportWithIds")]
		private static object SendPreventiveReportWithIds(Call call)
		{
			return SendReports(call, "sendPreventiveReportWithIds");
		}

		private static MSendReportResultList SendReports(Call call, string command)
		{
			var taskId = call.Param<int>(0);
			var reports = ((IEnumerable)call[1] ?? new object[0]).OfType<MReport>().ToList();
			return new MSendReportResultList { ReportIds = reports.Select(r => (long?)StoreReport(call, taskId, null, command, r)).ToList() };
		}

		/// <summary>True when every report of the list is kept in the store (its PDF can be made); their PDFs are made.</summary>
		[Command("getReportsReady")]
		private static object GetReportsReady(Call call)
		{
			var ids = ((IEnumerable)call[0] ?? new object[0]).Cast<object>().Select(i => i == null ? (long?)null : Convert.ToInt64(i)).ToList();
			var ready = ids.Count > 0 && ids.All(id => id != null && call.Store.Scalar("select count(*) from task_reports where id = @id", new { id }) is long n && n > 0);
			if (ready)
				foreach (var id in ids)
					call.Store.Execute("insert or ignore into report_documents values (@id, @now)", new { id, now = DateTime.Now });
			return new MWCTasksReportReady { Result = ready };
		}

		/// <summary>The PDF of a kept report of the task: its head, signer and values.</summary>
		[Command("retrievePDFforTaskReport")]
		private static object RetrievePDFforTaskReport(Call call)
		{
			var taskId = call.Param<int>(0);
			var reportId = call.Param<int>(1);
			var report = call.Store.Rows("select * from task_reports where id = @reportId and task_id = @taskId", new { reportId, taskId }).SingleOrDefault();
			if (report == null)
				throw new Failure("Report " + reportId + " of task " + taskId + " not found");
			var lines = new List<string>
			{
				"Task " + taskId + ", report " + reportId + " (type " + report["report_type"] + ")",
				"Created " + report["created"] + " by " + report["username"],
				"Signed by " + (report["signer"] ?? "nobody") + (report["signature_points"] == null ? "" : ", " + report["signature_points"] + " signature points"),
				""
			};
			lines.AddRange(call.Store.Rows("select * from task_report_values where report_id = @reportId order by rowid", new { reportId })
				.Select(v => (v["category"] == null ? "" : v["category"] + " / ") + v["name"] + ": " + v["value"]));
			// The first visit: the task was never put on hold (160) before.
			var firstVisit = (long)call.Store.Scalar("select count(*) from task_status_changes where task_id = @taskId and new_status = 160", new { taskId }) == 0;
			// The PDF made, and the report printed (customer's report_prints): the report list shows it printed from now on.
			call.Store.Execute("insert or ignore into report_documents values (@reportId, @now)", new { reportId, now = DateTime.Now });
			call.Store.Execute("insert or ignore into report_prints values (@reportId, @username, @now)", new { reportId, username = call.User, now = DateTime.Now });
			return new MWCPrintableReport { Body = Pdf((string)report["name"] ?? "Report", lines), FileExtension = ".pdf", FirstVisit = firstVisit };
		}

		/// <summary>Whether the appliance of the task is blocked (asked before material is ordered).</summary>
		[Command("machineBlockedUpdate")]
		private static object MachineBlockedUpdate(Call call)
		{
			call.Store.Execute("insert into task_machine_blocked values (@task, @blocked, @username, @now)",
				new { task = call.Param<int>(0), blocked = call.Param<bool>(1), username = call.User, now = DateTime.Now });
			return null;
		}

		/// <summary>Material pre-ordered for a task, one row a line (status 10: ordered).</summary>
		[Command("createPreorderingMaterial")]
		private static object CreatePreorderingMaterial(Call call)
		{
			var request = call.Param<MPreorderingMaterials>(0);
			foreach (var line in request?.Materials ?? new List<MPreorderingMaterialElement>())
			{
				if (line.Quantity <= 0)
					throw new Failure("Quantity " + line.Quantity + " of material " + line.MaterialId + " is not valid");
				call.Store.Execute("insert into task_preordered_materials (task_id, material_id, quantity, status, username, created) values (@TaskId, @MaterialId, @Quantity, 10, @username, @now)",
					new { request.TaskId, line.MaterialId, line.Quantity, username = call.User, now = DateTime.Now });
			}
			return null;
		}

		// ---- Trip home ----

		[Command("startTripToHome")]
		private static object StartTripToHome(Call call)
		{
			if (call.Store.Scalar("select id from trips_home where username = @username and ended is null", new { username = call.User }) != null)
				throw new Failure("The trip home has already started");
			call.Store.Execute("insert into trips_home (username, started) values (@username, @started)", new { username = call.User, started = call[0] as DateTime? ?? DateTime.Now });
			// The resource is on its trip back home (trip status 20) in the time area's resource status.
			call.Store.Execute("update time_resource_status set trip_status = 20 where username = @username", new { username = call.User });
			return null;
		}

		[Command("endTripToHome")]
		private static object EndTripToHome(Call call)
		{
			if (call.Store.Execute("update trips_home set ended = @ended where username = @username and ended is null", new { username = call.User, ended = call[0] as DateTime? ?? DateTime.Now }) == 0)
				throw new Failure("No trip home has started");
			call.Store.Execute("update time_resource_status set trip_status = 0 where username = @username", new { username = call.User });
			return null;
		}

		// ---- Appointments ----

		/// <summary>The specialised booking's slots: the ones getPlanningAppointments (tasks area) offers.</summary>
		[Command("getPlanningAppointmentsForSpecialisedSE")]
		private static object GetPlanningAppointmentsForSpecialisedSE(Call call)
		{
			return Tasks.GetPlanningAppointments(call);
		}

		// ---- P2C offer ----

		/// <summary>The billing accounts, as contacts with their account numbers.</summary>
		[Command("retriveAccountContact")]
		private static object RetriveAccountContact(Call call)
		{
			return call.Store.Rows("select * from account_contacts order by id").Select(r => new MWCTaskContact
			{
				Id = (int)(long)r["id"],
				AccountNumber = (string)r["account_number"],
				AccountVATNr = (string)r["vat_nr"],
				AccountPeppolId = (string)r["peppol_id"],
				ContactInformation = new MContactInformation
				{
					Name = (string)r["name"],
					Street = (string)r["street"],
					HouseNr = (string)r["house_nr"],
					Zipcode = (string)r["zipcode"],
					City = (string)r["city"],
					CountryCode = (string)r["country"],
					Phone = (string)r["phone"],
					Email = (string)r["email"]
				}
			}).ToList();
		}

		/// <summary>
		/// Keeps a new offer of the task (status 0: waiting for the customer) and answers its PDF;
		/// an offer for a task whose appliance has no model number is answered with a text document
		/// that says so (the client's sign of a failed check).
		/// </summary>
		[Command("createOfferP2C")]
		private static object CreateOfferP2C(Call call)
		{
			var request = call.Param<MP2COfferCreationRequest>(0);
			if (request?.Offer == null)
				throw new Failure("createOfferP2C: no offer");
			if (call.Store.Scalar("select p.external_key from tasks t join appliances p on p.id = t.appliance_id where t.id = @TaskId", new { request.Offer.TaskId }) == null)
				return new MP2COfferDocument { Name = "Offer check", Filename = "offer-check", FileExtension = "txt", Body = Encoding.UTF8.GetBytes("The appliance of task " + request.Offer.TaskId + " has no model number") };
			var offerId = StoreOffer(call, request, 0);
			return OfferDocument(call.Store, offerId);
		}

		/// <summary>The customer accepts the task's current offer (repair or an exchange proposal), with the signature.</summary>
		[Command("acceptP2COffer")]
		private static object AcceptP2COffer(Call call)
		{
			var request = call.Param<MP2COfferCreationRequest>(0);
			var taskId = request?.Offer?.TaskId ?? 0;
			var current = call.Store.Rows("select id, status from p2c_offers where task_id = @taskId order by id desc limit 1", new { taskId }).SingleOrDefault();
			if (current == null)
				throw new Failure("Task " + taskId + " has no offer to accept");
			if ((long)current["status"] != 0)
				throw new Failure("The offer of task " + taskId + " is no longer open");
			var offerId = StoreOffer(call, request, request.AcceptanceCommand == MP2COfferCreationRequest.CMD_ACCEPT_EXCHANGE ? 30 : request.AcceptanceCommand);
			return OfferDocument(call.Store, offerId);
		}

		/// <summary>The customer rejects the task's open offer (status 40).</summary>
		[Command("rejectOfferP2C")]
		private static object RejectOfferP2C(Call call)
		{
			var request = call.Param<MP2CRejectOfferRequest>(0);
			if (call.Store.Execute(@"update p2c_offers set status = 40, activity_text = @ActivityText, updated = @now
				where id = (select max(id) from p2c_offers where task_id = @TaskId) and status = 0", new { request.TaskId, request.ActivityText, now = DateTime.Now }) == 0)
				throw new Failure("Task " + request.TaskId + " has no open offer");
			return null;
		}

		/// <summary>The PDF of the task's last offer.</summary>
		[Command("retrieveOfferP2CDocument")]
		private static object RetrieveOfferP2CDocument(Call call)
		{
			var taskId = call.Param<int>(0);
			var offerId = call.Store.Scalar("select max(id) from p2c_offers where task_id = @taskId", new { taskId });
			if (offerId == null)
				throw new Failure("Task " + taskId + " has no offer");
			return OfferDocument(call.Store, (long)offerId);
		}

		private static long StoreOffer(Call call, MP2COfferCreationRequest request, int status)
		{
			var offer = request.Offer;
			call.Store.Execute(@"insert into p2c_offers (task_id, status, acceptance_command, exchange_offer_nr, offer_type, signer, signature_points, activity_text, offered, username, updated)
				values (@TaskId, @status, @AcceptanceCommand, @ExchangeOfferNr, @OfferType, @Signer, @points, @ActivityText, @Timestamp, @username, @now)", new
			{
				offer.TaskId,
				status,
				request.AcceptanceCommand,
				request.ExchangeOfferNr,
				offer.OfferType,
				offer.Signer,
				points = (request.Signature ?? offer.Signature)?.X?.Length,
				request.ActivityText,
				request.Timestamp,
				username = call.User,
				now = DateTime.Now
			});
			var offerId = (long)call.Store.Scalar("select last_insert_rowid()");
			foreach (var entry in offer.Entries ?? new List<MOfferP2CEntry>())
				call.Store.Execute("insert into p2c_offer_entries values (@offerId, @Category, @Fieldname, @Fieldvalue, @Sequence)",
					new { offerId, entry.Category, entry.Fieldname, entry.Fieldvalue, entry.Sequence });
			return offerId;
		}

		private static MP2COfferDocument OfferDocument(Store store, long offerId)
		{
			var offer = store.Rows("select * from p2c_offers where id = @offerId", new { offerId }).Single();
			var lines = new List<string>
			{
				"Task " + offer["task_id"] + ", offer " + offerId + ", status " + offer["status"],
				offer["signer"] == null ? "Not signed" : "Signed by " + offer["signer"],
				""
			};
			lines.AddRange(store.Rows("select * from p2c_offer_entries where offer_id = @offerId order by rowid", new { offerId })
				.Select(e => (e["category"] == null ? "" : e["category"] + " / ") + e["field_name"] + ": " + e["value"]));
			var body = Pdf("P2C offer", lines);
			return new MP2COfferDocument { Name = "P2C offer " + offerId, Filename = "offer-" + offer["task_id"] + "-" + offerId, FileExtension = "pdf", Body = body, Size = body.Length };
		}

		// ---- Appliance ----

		/// <summary>The appliance of the task gets another model and serial number; answers what the store knows of the model.</summary>
		[Command("changeApplianceModelAndSerial")]
		private static object ChangeApplianceModelAndSerial(Call call)
		{
			var request = call.Param<MChangeApplianceInfoRequest>(0);
			call.Store.Execute("insert into appliance_changes values (@TaskId, @ModelNr, @SerialNr, @IndustrialCode, @PurchaseDate, @username, @now)",
				new { request.TaskId, request.ModelNr, request.SerialNr, request.IndustrialCode, request.PurchaseDate, username = call.User, now = DateTime.Now });
			var model = call.Store.Rows("select * from appliance_models where model_number = @ModelNr", new { request.ModelNr }).SingleOrDefault();
			return new MChangeApplianceInfoResponse
			{
				ApplianceMasterknown = model != null,
				ModelNumber = request.ModelNr,
				Brandcode = (string)model?["brand_code"],
				Model = (string)model?["model"],
				SubArticle = (string)model?["sub_article"]
			};
		}

		// ---- Measurement ----

		/// <summary>The tester's configurations for an appliance: the generic ones, and the model's own where the matrix holds it.</summary>
		[Command("retrieveMatrixInformation")]
		private static object RetrieveMatrixInformation(Call call)
		{
			var model = call.Param<string>(0);
			var generic = call.Store.Rows("select * from measure_matrix where appliance12nc is null").Single();
			var specific = call.Store.Rows("select * from measure_matrix where appliance12nc = @model", new { model }).SingleOrDefault();
			var row = specific ?? generic;
			return new MWCMeasureMatrixInfo
			{
				InsideMatrix = specific != null,
				pSpecificValue = (string)specific?["specific_value"],
				pFixInstalledTo5 = (string)row["fix_to_5"],
				pFixInstalledTo20 = (string)row["fix_to_20"],
				pFixInstalledTo35 = (string)row["fix_to_35"],
				pFixInstalledOver35 = (string)row["fix_over_35"],
				pSKIwithHE = (string)row["ski_with_heater"],
				pSKIwithoutHE = (string)row["ski_without_heater"],
				pSKII = (string)row["skii"]
			};
		}

		/// <summary>The measurements saved on the task, oldest first.</summary>
		[Command("retriveMeasurements")]
		private static object RetriveMeasurements(Call call)
		{
			var taskId = call.Param<int>(0);
			return call.Store.Rows("select * from task_measurements where task_id = @taskId order by id", new { taskId })
				.Select(r => new MWCMeasurementInfo { TaskId = taskId, Payload = (string)r["payload"], MeasureDate = Store.Date(r["measured"] ?? r["received"]) }).ToList();
		}

		/// <summary>A measurement (or the reason for none) saved on the task; answers the task's id.</summary>
		[Command("saveMeasurementTaskAttachment")]
		private static object SaveMeasurementTaskAttachment(Call call)
		{
			var taskId = call.Param<int>(0);
			var payload = call.Param<string>(1);
			if (string.IsNullOrEmpty(payload))
				throw new Failure("The measurement of task " + taskId + " is empty");
			call.Store.Execute("insert into task_measurements (task_id, payload, measured, username, received) values (@taskId, @payload, @measured, @username, @now)",
				new { taskId, payload, measured = call[2] as DateTime?, username = call.User, now = DateTime.Now });
			// The task has its measurement, charged unless it tells why there is none.
			call.Store.Execute("update tasks set measurement_exists = 1, charge_measurement = @charge where id = @taskId", new { taskId, charge = !payload.Contains("NO_MEASURE") });
			return (long)taskId;
		}

		// ---- PDF ----

		/// <summary>A plain PDF: the title and the lines in Helvetica, 50 lines a page.</summary>
		public static byte[] Pdf(string title, IEnumerable<string> lines)
		{
			var pages = new List<List<string>>();
			var all = new List<string> { title, "" };
			all.AddRange(lines);
			for (int i = 0; i < all.Count; i += 50)
				pages.Add(all.Skip(i).Take(50).ToList());
			var objects = new List<string>
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
			};
			foreach (var page in pages)
			{
				var content = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL\n");
				foreach (var line in page)
					content.Append('(').Append(Escape(line)).Append(") '\n");
				content.Append("ET");
				objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
				objects.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
			}
			var pdf = new MemoryStream();
			var encoding = Encoding.GetEncoding(1252);
			var offsets = new List<long>();
			Action<string> write = text => { var bytes = encoding.GetBytes(text); pdf.Write(bytes, 0, bytes.Length); };
			write("%PDF-1.4\n");
			for (int i = 0; i < objects.Count; i++)
			{
				offsets.Add(pdf.Position);
				write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
			}
			var xref = pdf.Position;
			write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
			write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
			return pdf.ToArray();
		}

		private static string Escape(string line)
		{
			return (line ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", " ").Replace("\n", " ");
		}
}
}
