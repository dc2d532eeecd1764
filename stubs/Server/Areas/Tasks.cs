// Stand-in for the company's server (not part of the sources): the tasks area's commands and
// synchronize keys, over the tables of tasks.sql (the technicians' tasks, their lists, visits,
// attachments, materials, project allocations, appointment slots and engineers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Project;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Task;

namespace Server
{
	public static class Tasks
	{
		/// <summary>The list a task is in for its technician (task_lists.ttype), null where it is in none.</summary>
		public static int? ListOf(Store store, int taskId)
		{
			var type = store.Scalar("select ttype from task_lists where task_id = @taskId", new { taskId });
			return type == null ? (int?)null : Convert.ToInt32(type);
		}

		/// <summary>The task's row; refuses a task that the store does not hold.</summary>
		public static Dictionary<string, object> Task(Store store, long taskId)
		{
			return store.Rows("select * from tasks where id = @taskId", new { taskId }).FirstOrDefault()
			       ?? throw new Failure("Task " + taskId + " not found");
		}

		/// <summary>Notes a command that changed a task, and stamps the task as changed.</summary>
		public static void Event(Call call, long? taskId, string action, string detail = null)
		{
			call.Store.Execute("insert into task_events (task_id, username, action, at, detail) values (@taskId, @user, @action, @now, @detail)",
				new { taskId, user = call.User, action, now = DateTime.Now, detail });
			if (taskId != null)
				call.Store.Execute("update tasks set changed = @now where id = @taskId", new { taskId, now = DateTime.Now });
		}

		/// <summary>A hash of a row's values, as the sync keys compare them with the client's.</summary>
		public static long Hash(IEnumerable<object> values)
		{
			return Store.Crc(string.Join("|", values));
		}

		/// <summary>
		/// The active task's information before the active task sync: its id (-1 where the
		/// technician has no active task) and its guided workflows (the workflow area's); no
		/// decision node or custom value lists.
		/// </summary>
		[Command("getActiveTaskInfo")]
		private static object GetActiveTaskInfo(Call call)
		{
			var active = call.Store.Scalar("select task_id from task_lists where username = @user and ttype = 10", new { user = call.User });
			return new MActiveTaskInfo
			{
				TaskId = active == null ? -1 : Convert.ToInt32(active),
				TransactionNetworks = active == null ? null : Workflow.TransactionNetworks(call.Store, Convert.ToInt32(active))
			};
		}

		/// <summary>A workbasket task was opened: it is read.</summary>
		[Command("markTaskRead")]
		private static object MarkTaskRead(Call call)
		{
			var taskId = call.Param<int>(0);
			Task(call.Store, taskId);
			call.Store.Execute("update tasks set workbasket_read = 1 where id = @taskId", new { taskId });
			Event(call, taskId, "markTaskRead");
			return null;
		}

		/// <summary>
		/// The tasks offered to plan (no technician, plannable), as partial tasks (id and hid) in the
		/// order that the sorting code of the planning list (TASKLIST SORT_PLANNING) names: DATE the
		/// plan date, DISTANCE the distance from the technician's van (as the availability check
		/// reckons it).
		/// </summary>
		[Command("plannedTasks")]
		private static object PlannedTasks(Call call)
		{
			var sorting = call.Param<string>(0);
			var order = sorting == "DATE" ? "t.plan_dt, t.id"
				: sorting == "DISTANCE" ? "abs(t.latitude - v.latitude) * 111 + abs(t.longitude - v.longitude) * 70, t.id"
				: throw new Failure("plannedTasks: unknown sorting " + sorting);
			return call.Store.Rows("select t.id, t.hid from tasks t left join current_vans c on c.username = @user left join storage_locations v on v.id = c.van_id "
					+ "where t.username is null and t.plannable = 1 order by " + order, new { user = call.User })
				.Select(r => new MTask { Id = Convert.ToInt32(r["id"]), Hid = (string)r["hid"], PartialTask = true }).ToList();
		}

		/// <summary>
		/// The technician's task list as a PDF: the tasks planned from the request's start date on,
		/// for NumDays days (-1: no end).
		/// </summary>
		[Command("retrieveSETaskList")]
		private static object RetrieveSETaskList(Call call)
		{
			var request = call.Param<MTaskListDocRequest>(0);
			return TaskListDocument(call, request, "t.username = @user", "Task list " + call.User, "tasklist-" + call.User);
		}

		/// <summary>
		/// The task list of the technician's region (the regions of the engineers' table for the
		/// technician) as a PDF, or only the technician's where the request says so.
		/// </summary>
		[Command("retrieveSERegionTaskList")]
		private static object RetrieveSERegionTaskList(Call call)
		{
			var request = call.Param<MTaskListDocRequest>(0);
			return request.OnlyForResource
				? TaskListDocument(call, request, "t.username = @user", "Task list " + call.User, "tasklist-" + call.User)
				: TaskListDocument(call, request, "t.region in (select working_region from engineers where username = @user)", "Task list of the region",
					"tasklist-region-" + call.Store.Scalar("select group_concat(working_region, '-') from engineers where username = @user", new { user = call.User }));
		}

		/// <summary>The list's PDF, named after what it lists (the name given) and its start date.</summary>
		private static MTaskListDocResponse TaskListDocument(Call call, MTaskListDocRequest request, string who, string title, string listName)
		{
			var start = (request.StartDate ?? DateTime.Today);
			DateTime? end = request.NumDays < 0 ? (DateTime?)null : start.AddDays(request.NumDays);
			var rows = call.Store.Rows("select t.id, t.plan_dt, t.description, t.loc_name, t.loc_city, t.username from tasks t where " + who
				+ " and t.status < 180 and t.plan_dt >= @start and (@end is null or t.plan_dt < @end) order by t.plan_dt, t.id",
				new { user = call.User, start, end });
			Event(call, null, "taskListDocument", title + ": " + string.Join(",", rows.Select(r => r["id"])));
			var name = listName + "-" + start.ToString("yyyyMMdd");
			if (rows.Count == 0)
				return new MTaskListDocResponse { Name = name, Filename = name, FileExtension = "pdf", Size = 0 };
			var body = Workflow.Pdf(title + ", from " + start.ToString("yyyy-MM-dd"), rows.Select(r => Store.Date(r["plan_dt"])?.ToString("yyyy-MM-dd HH:mm") + "  " + r["id"] + "  " + r["description"] + "  " + r["loc_name"] + ", " + r["loc_city"]));
			return new MTaskListDocResponse { Name = name, Filename = name, FileExtension = "pdf", Body = body, Size = body.Length };
		}

		/// <summary>The class id of the attachments' table, under which the query stream hands out their bodies.</summary>
		public const int AttachmentCid = 10055;

		/// <summary>
		/// Attaches a body that the client uploaded before (pub/queryStream/tmpAttachment, under the
		/// attachment's client id) to its owner (task, customer, appliance): (taskId, attachment
		/// [, syncWithEis]). Answers the stored attachment with its server id and stream hid.
		/// </summary>
		[Command("storeAttachment")]
		private static object StoreAttachment(Call call)
		{
			var taskId = call.Param<int>(0);
			var attachment = call.Param<MAttachment>(1) ?? throw new Failure("storeAttachment: no attachment");
			Task(call.Store, taskId);
			var clientId = (attachment.TempAttachClientId ?? attachment.Id).ToString();
			var upload = call.Store.Rows("select name, body as content from query_streams where hid = 'tmp:' || @clientId", new { clientId }).FirstOrDefault()
			             ?? throw new Failure("storeAttachment: no uploaded body under client id " + clientId);
			var ownerId = attachment.OwnerId != 0 ? attachment.OwnerId : taskId;
			var ownerCid = attachment.OwnerCid != 0 ? attachment.OwnerCid : 10007;
			var ext = (attachment.FileExtension ?? "").TrimStart('.');
			var name = attachment.Name ?? (string)upload["name"];
			var file = ext.Length == 0 || name.EndsWith("." + ext, StringComparison.OrdinalIgnoreCase) ? name : name + "." + ext;
			var content = (byte[])upload["content"];
			call.Store.Execute("insert into attachments (owner_id, owner_cid, task_id, type, type_name, name, path_url, comments, size, created_by, create_date, printable, reference, content) "
				+ "values (@ownerId, @ownerCid, @taskId, 10, @typeName, @name, @file, @comments, @size, @user, @now, @printable, @reference, @content)",
				new { ownerId, ownerCid, taskId, typeName = attachment.AttachmentTypeName ?? "File", name, file, comments = attachment.Comments, size = content.Length,
					user = call.User, now = DateTime.Now, printable = attachment.Printable, reference = attachment.Reference, content });
			var id = Convert.ToInt32(call.Store.Scalar("select last_insert_rowid()"));
			call.Store.Execute("delete from query_streams where hid = 'tmp:' || @clientId", new { clientId });
			Event(call, taskId, "storeAttachment", id + " " + file);
			attachment.Id = id;
			attachment.OwnerId = ownerId;
			attachment.OwnerCid = ownerCid;
			attachment.Filename = file;
			attachment.PathURL = file;
			attachment.Size = content.Length;
			attachment.CreateUser = call.User;
			attachment.CreateDate = DateTime.Now;
			attachment.ClientQueryStreamCid = AttachmentCid;
			attachment.CLIENTQUERYSTREAMHID = "A" + id;
			return attachment;
		}

		/// <summary>Removes an attachment (the attachment as the client holds it).</summary>
		[Command("deleteAttachment")]
		private static object DeleteAttachment(Call call)
		{
			var attachment = call.Param<MAttachment>(0) ?? throw new Failure("deleteAttachment: no attachment");
			var row = call.Store.Rows("select id, task_id from attachments where id = @id and owner_id = @ownerId and owner_cid = @ownerCid and deleted = 0",
				new { id = attachment.Id, ownerId = attachment.OwnerId, ownerCid = attachment.OwnerCid }).FirstOrDefault()
				?? throw new Failure("Attachment " + attachment.Id + " not found");
			call.Store.Execute("update attachments set deleted = 1 where id = @id", new { id = attachment.Id });
			Event(call, row["task_id"] == null ? (long?)null : Convert.ToInt64(row["task_id"]), "deleteAttachment", attachment.Id + " " + attachment.Name);
			return null;
		}

		/// <summary>The body of a task attachment that pub/queryStream hands out (GET ?id=&amp;cid=&amp;hid=), null for another class id.</summary>
		public static byte[] AttachmentBody(Store store, System.Collections.Specialized.NameValueCollection query)
		{
			if (query["cid"] != AttachmentCid.ToString())
				return null;
			return store.Scalar("select content from attachments where id = @id and 'A' || id = @hid and deleted = 0", new { id = query["id"], hid = query["hid"] }) as byte[];
		}

		/// <summary>
		/// Puts the seed's tasks, visits and project allocations back and removes the tasks split off them,
		/// for a test that needs the seeded state (what other areas added stays).
		/// </summary>
		public static void Restore(Store store)
		{
			store.Execute("delete from tasks where split_from is not null and id not in (select id from seed_tasks)");
			store.Execute("delete from task_works where task_id in (select id from seed_tasks) and id not in (select id from seed_task_works)");
			// The seed's columns only: areas loading later add columns to tasks (workflow.sql).
			foreach (var table in new[] { "tasks", "task_works", "project_task_allocs" })
			{
				var columns = string.Join(", ", store.Rows("pragma table_info(seed_" + table + ")").Select(r => (string)r["name"]));
				store.Execute("insert or replace into " + table + " (" + columns + ") select " + columns + " from seed_" + table);
			}
			store.Execute("update appointment_slots set booked = 0");
		}

		/// <summary>The task's row, refused where it is not the technician's.</summary>
		private static Dictionary<string, object> OwnTask(Call call, long taskId)
		{
			var task = Task(call.Store, taskId);
			if ((string)task["username"] != call.User)
				throw new Failure("Task " + taskId + " is not assigned to " + call.User);
			return task;
		}

		/// <summary>
		/// Makes the task the technician's active one (Acknowledged). A task already active and only
		/// acknowledged or activated (no trip, no work yet) goes back to the planned list, its visit
		/// (the field entry of an activated one) dropped; one in progress refuses.
		/// </summary>
		private static AcknowledgeTaskResult Acknowledge(Call call, long taskId, string action, int? plannedDuration = null)
		{
			var active = call.Store.Rows("select t.id as id, t.status as status from tasks t join task_lists l on l.task_id = t.id where l.username = @user and l.ttype = 10 and t.id <> @taskId",
				new { user = call.User, taskId }).FirstOrDefault();
			if (active != null)
			{
				var activeStatus = Convert.ToInt32(active["status"]);
				if (activeStatus != 110 && activeStatus != 130)
					throw new Failure("Task " + active["id"] + " is already in progress");
				call.Store.Execute("update tasks set status = 80, previous_status = @activeStatus where id = @id", new { id = active["id"], activeStatus });
				call.Store.Execute("delete from task_works where task_id = @id and leave_field is null", new { id = active["id"] });
			}
			var now = DateTime.Now;
			var task = Task(call.Store, taskId);
			var duration = plannedDuration ?? Convert.ToInt32(task["duration"] ?? 60);
			call.Store.Execute("update tasks set username = @user, previous_status = status, status = 110, in_workbasket = 0, pullable = 0, "
				+ "sched_start = coalesce(sched_start, @now), sched_end = coalesce(sched_end, @end), duration = @duration, "
				+ "task_alloc_id = coalesce(task_alloc_id, 7000 + id) where id = @taskId",
				new { user = call.User, now, end = now.AddMinutes(duration), duration, taskId });
			Event(call, taskId, action);
			return new AcknowledgeTaskResult { NewTaskId = taskId, NewHashLocal = -1 };
		}

		/// <summary>Starts one of the technician's planned tasks (taskId, motTime): it becomes the active task.</summary>
		[Command("acknowledgeTask")]
		private static object AcknowledgeTask(Call call)
		{
			var taskId = call.Param<int>(0);
			var task = OwnTask(call, taskId);
			if (Convert.ToInt32(task["status"]) != 80 || Convert.ToInt32(task["in_workbasket"]) == 1)
				throw new Failure("Task " + taskId + " is not planned");
			return Acknowledge(call, taskId, "acknowledgeTask");
		}

		/// <summary>
		/// Makes a planned task of the technician the current one at the status the client's
		/// workflow names (taskId, status[, createAndStartCalendar, calendarActivityExternalId], motTime).
		/// </summary>
		[Command("promoteToCurrentTask")]
		private static object PromoteToCurrentTask(Call call)
		{
			var taskId = call.Param<int>(0);
			var status = call.Param<int>(1);
			var task = OwnTask(call, taskId);
			if (Convert.ToInt32(task["status"]) != 80 || Convert.ToInt32(task["in_workbasket"]) == 1)
				throw new Failure("Task " + taskId + " is not planned");
			if (status != 110 && status != 130)
				throw new Failure("Task " + taskId + " cannot be made current at status " + status);
			Acknowledge(call, taskId, "promoteToCurrentTask");
			call.Store.Execute("update tasks set status = @status where id = @taskId", new { status, taskId });
			return new PromoteToCurrentTaskResult { NewTaskId = taskId };
		}

		/// <summary>Starts a task of the technician's workbasket (taskId, plannedDuration, computeTripTime, motTime): it becomes the active task.</summary>
		[Command("acknowledgeTaskInWorkbasket")]
		private static object AcknowledgeTaskInWorkbasket(Call call)
		{
			var taskId = call.Param<int>(0);
			var task = OwnTask(call, taskId);
			if (Convert.ToInt32(task["in_workbasket"]) != 1)
				throw new Failure("Task " + taskId + " is not in the workbasket");
			return Acknowledge(call, taskId, "acknowledgeTaskInWorkbasket", call.Param<int>(1));
		}

		/// <summary>Pulls a task that is offered to pull (taskId): it is assigned to the technician and becomes the active task.</summary>
		[Command("taskRequestAcknowledgePull")]
		private static object TaskRequestAcknowledgePull(Call call)
		{
			var taskId = call.Param<int>(0);
			var task = Task(call.Store, taskId);
			if (task["username"] != null || Convert.ToInt32(task["pullable"]) != 1)
				throw new Failure("Task " + taskId + " is not offered to pull");
			return Acknowledge(call, taskId, "taskRequestAcknowledgePull");
		}

		/// <summary>Brings a planned task of a later day to the technician's current work day (taskId), planned not before the day's start.</summary>
		[Command("earlyActivateTask")]
		private static object EarlyActivateTask(Call call)
		{
			var taskId = call.Param<int>(0);
			var task = OwnTask(call, taskId);
			if (Convert.ToInt32(task["status"]) != 80)
				throw new Failure("Task " + taskId + " is not planned");
			// The current work day: the started one, else the next to start (as RESOURCESTATUS answers them).
			var day = Time.Calendar(call.Store, Time.CurrentDay, call.User) ?? Time.Calendar(call.Store, Time.PlannedDay, call.User)
				?? throw new Failure("No work day of " + call.User + " to activate task " + taskId + " on");
			// Planned now, or at the day's start where the day starts later.
			var now = DateTime.Now;
			var start = day.Period.StartTime > now ? day.Period.StartTime.Value : now;
			var duration = Convert.ToInt32(task["duration"] ?? 60);
			call.Store.Execute("update tasks set plan_dt = @start, sched_start = @start, sched_end = @end, calendar_id = @calendarId where id = @taskId",
				new { start, end = start.AddMinutes(duration), calendarId = day.Id, taskId });
			Event(call, taskId, "earlyActivateTask");
			return null;
		}

		/// <summary>Resets a task on hold or cancelled (MWCResetTaskRequest) back to planned.</summary>
		[Command("resetTask")]
		private static object ResetTask(Call call)
		{
			var request = call.Param<MWCResetTaskRequest>(0) ?? throw new Failure("resetTask: no request");
			var task = OwnTask(call, request.TaskId);
			var status = Convert.ToInt32(task["status"]);
			if (status != 160 && status != 190)
				throw new Failure("Task " + request.TaskId + " is neither on hold nor cancelled");
			call.Store.Execute("update tasks set previous_status = status, status = 80, sub_state_name = null where id = @id", new { id = request.TaskId });
			Event(call, request.TaskId, "resetTask", request.WhenOccur?.ToString("s"));
			return null;
		}

		/// <summary>
		/// The free appointment slots of a task (taskId, from, to, slotType, resourceConstrained,
		/// constraints) from the slots offered for it.
		/// </summary>
		[Command("getPlanningAppointments")]
		internal static object GetPlanningAppointments(Call call)
		{
			var taskId = call.Param<int>(0);
			Task(call.Store, taskId);
			var from = call[1] as DateTime? ?? DateTime.Now;
			var to = call[2] as DateTime? ?? DateTime.Now.AddMonths(1);
			var slotType = call.Param<int>(3);
			return call.Store.Rows("select * from appointment_slots where task_id = @taskId and booked = 0 and slot_type = @slotType and start_dt >= @from and end_dt <= @to order by start_dt",
					new { taskId, slotType, from, to })
				.Select(r => new MAppointmentSlot
				{
					StartDt = Store.Date(r["start_dt"]),
					EndDt = Store.Date(r["end_dt"]),
					SlotType = Convert.ToInt32(r["slot_type"]),
					CalendarId = Convert.ToInt32(r["id"])
				}).ToList();
		}

		/// <summary>
		/// Books an appointment for the task (slot, taskId, isPureKey): the task is planned from
		/// the slot's start to its end; an offered slot of that time is taken. Answers the task's
		/// new hash.
		/// </summary>
		[Command("setAppointment")]
		private static object SetAppointment(Call call)
		{
			var slot = call.Param<MAppointmentSlot>(0) ?? throw new Failure("setAppointment: no slot");
			var taskId = call.Param<int>(1);
			var task = OwnTask(call, taskId);
			if (slot.StartDt == null || slot.EndDt == null || slot.EndDt <= slot.StartDt)
				throw new Failure("setAppointment: the slot has no valid time");
			call.Store.Execute("update tasks set plan_dt = @start, deadline_dt = @end, appointment_booked = 1, appointment_done = 1 where id = @taskId",
				new { start = slot.StartDt, end = slot.EndDt, taskId });
			call.Store.Execute("update appointment_slots set booked = 1 where task_id = @taskId and start_dt = @start and end_dt = @end",
				new { taskId, start = slot.StartDt, end = slot.EndDt });
			Event(call, taskId, "setAppointment", Store.ToStore(slot.StartDt) + " - " + Store.ToStore(slot.EndDt));
			return Hash(Task(call.Store, taskId).Values);
		}

		/// <summary>Hands a workbasket task over to another engineer's workbasket (taskId, username, hid).</summary>
		[Command("forwardToWb")]
		private static object ForwardToWb(Call call)
		{
			var taskId = call.Param<int>(0);
			var engineer = Engineer(call, call.Param<string>(1));
			var task = HidTask(call, taskId, call.Param<string>(2));
			if (Convert.ToInt32(task["in_workbasket"]) != 1)
				throw new Failure("Task " + taskId + " is not in the workbasket");
			call.Store.Execute("update tasks set username = @engineer, workbasket_read = 0 where id = @taskId", new { engineer, taskId });
			Event(call, taskId, "forwardToWb", engineer);
			return null;
		}

		/// <summary>
		/// Splits the task that is in work (taskId, username, hid): a copy of it, with its contacts
		/// and required materials, goes to another engineer's workbasket; the task stays.
		/// </summary>
		[Command("splitToWb")]
		private static object SplitToWb(Call call)
		{
			var taskId = call.Param<int>(0);
			var engineer = Engineer(call, call.Param<string>(1));
			HidTask(call, taskId, call.Param<string>(2));
			var id = Convert.ToInt32(call.Store.Scalar("select max(max(id) + 1, 900001) from tasks"));
			call.Store.Execute("create temp table if not exists split_row as select * from tasks where 0");
			call.Store.Execute("delete from split_row");
			call.Store.Execute("insert into split_row select * from tasks where id = @taskId", new { taskId });
			call.Store.Execute("update split_row set id = @id, hid = 'H' || @id, username = @engineer, status = 160, previous_status = null, in_workbasket = 1, "
				+ "workbasket_read = 0, sched_start = null, sched_end = null, task_alloc_id = null, calendar_id = null, split_from = @taskId, changed = @now",
				new { id, engineer, taskId, now = DateTime.Now });
			call.Store.Execute("insert into tasks select * from split_row");
			call.Store.Execute("insert into task_contacts (task_id, type, reference, job_title, title, first_name, last_name, name, phone, phone2, email, street, house_nr, zip_code, city, country_code, language) "
				+ "select @id, type, reference, job_title, title, first_name, last_name, name, phone, phone2, email, street, house_nr, zip_code, city, country_code, language from task_contacts where task_id = @taskId",
				new { id, taskId });
			call.Store.Execute("insert into required_materials (task_id, material_id, quantity, description, delivery_mode, serial_number, comments) "
				+ "select @id, material_id, quantity, description, delivery_mode, serial_number, comments from required_materials where task_id = @taskId", new { id, taskId });
			Event(call, taskId, "splitToWb", id + " " + engineer);
			return null;
		}

		/// <summary>
		/// Puts the active task back into the technician's workbasket on hold (taskId, hid).
		/// Answers the id of the task report that records it.
		/// </summary>
		[Command("putTaskInWorkBasket")]
		private static object PutTaskInWorkBasket(Call call)
		{
			var taskId = call.Param<int>(0);
			var task = HidTask(call, taskId, call.Param<string>(1));
			if ((string)task["username"] != call.User || ListOf(call.Store, taskId) != 10)
				throw new Failure("Task " + taskId + " is not the active task of " + call.User);
			call.Store.Execute("update tasks set previous_status = status, status = 160, in_workbasket = 1, workbasket_read = 1, sched_start = null, sched_end = null, calendar_id = null where id = @taskId",
				new { taskId });
			Event(call, taskId, "putTaskInWorkBasket");
			return Convert.ToInt64(call.Store.Scalar("select max(id) from task_events"));
		}

		/// <summary>Gives a workbasket task back to the dispatch (taskId, hid): it has no technician any more.</summary>
		[Command("removeFromWb")]
		private static object RemoveFromWb(Call call)
		{
			var taskId = call.Param<int>(0);
			var task = HidTask(call, taskId, call.Param<string>(1));
			if ((string)task["username"] != call.User || Convert.ToInt32(task["in_workbasket"]) != 1)
				throw new Failure("Task " + taskId + " is not in the workbasket of " + call.User);
			call.Store.Execute("update tasks set username = null, in_workbasket = 0, workbasket_read = 0, previous_status = status, status = 60 where id = @taskId", new { taskId });
			Event(call, taskId, "removeFromWb");
			return null;
		}

		/// <summary>The technician's task whose hid the client names.</summary>
		private static Dictionary<string, object> HidTask(Call call, long taskId, string hid)
		{
			var task = OwnTask(call, taskId);
			if (hid != null && (string)task["hid"] != hid)
				throw new Failure("Task " + taskId + ": wrong hid");
			return task;
		}

		/// <summary>An active engineer's user name, refused where it names none.</summary>
		private static string Engineer(Call call, string username)
		{
			if (call.Store.Scalar("select count(*) from engineers where username = @username and active = 1", new { username }) as long? != 1)
				throw new Failure("No active engineer " + username);
			return username;
		}

		/// <summary>The ServiceDocs link of the task's appliance (taskId, countryCode, language).</summary>
		[Command("serviceDocsUrlInquire")]
		private static object ServiceDocsUrlInquire(Call call)
		{
			var taskId = call.Param<int>(0);
			var model = call.Store.Scalar("select p.external_key from tasks t join appliances p on p.id = t.appliance_id where t.id = @taskId", new { taskId }) as string;
			if (model == null)
				return new MWCServiceDocsInfoResponse { Status = 1, ErrorMsg = "Task " + taskId + " has no appliance" };
			Event(call, taskId, "serviceDocsUrlInquire");
			return new MWCServiceDocsInfoResponse
			{
				Status = 0,
				LinkUrl = "servicedocs.example.org/docs/" + Uri.EscapeDataString(model) + "?country=" + Uri.EscapeDataString(call.Param<string>(1) ?? "")
				          + "&lang=" + Uri.EscapeDataString(call.Param<string>(2) ?? "")
			};
		}

		/// <summary>Accepts a ready project task allocation of the technician (projectTaskAllocId): it is pending start.</summary>
		[Command("acceptProjectTask")]
		private static object AcceptProjectTask(Call call)
		{
			var id = call.Param<int>(0);
			var alloc = ProjectAlloc(call, id);
			if (Convert.ToInt32(alloc["status"]) != 910)
				throw new Failure("Project task " + id + " is not ready to accept");
			call.Store.Execute("update project_task_allocs set status = 920 where id = @id", new { id });
			Event(call, Convert.ToInt64(alloc["task_id"]), "acceptProjectTask", id.ToString());
			return ProjectAllocResponse(call, id);
		}

		/// <summary>
		/// Starts an accepted project task allocation (projectTaskAllocId, durationMin): it is in
		/// progress and its task becomes the technician's active task (Acknowledged, as the client
		/// holds it before its workflow accepts it), planned for the minutes.
		/// </summary>
		[Command("startProjectTask")]
		private static object StartProjectTask(Call call)
		{
			var id = call.Param<int>(0);
			var minutes = call.Param<int>(1);
			var alloc = ProjectAlloc(call, id);
			if (Convert.ToInt32(alloc["status"]) != 920)
				throw new Failure("Project task " + id + " is not accepted");
			var taskId = Convert.ToInt64(alloc["task_id"]);
			call.Store.Execute("update project_task_allocs set status = 930, planned_duration_min = @minutes where id = @id", new { id, minutes });
			var now = DateTime.Now;
			call.Store.Execute("update tasks set previous_status = status, status = 110, sched_start = @now, sched_end = @end, task_alloc_id = coalesce(task_alloc_id, 7000 + id) where id = @taskId",
				new { now, end = now.AddMinutes(minutes), taskId });
			Event(call, taskId, "startProjectTask", id + " " + minutes);
			return ProjectAllocResponse(call, id);
		}

		private static Dictionary<string, object> ProjectAlloc(Call call, int id)
		{
			var alloc = call.Store.Rows("select * from project_task_allocs where id = @id", new { id }).FirstOrDefault()
			            ?? throw new Failure("Project task allocation " + id + " not found");
			if ((string)alloc["username"] != call.User)
				throw new Failure("Project task allocation " + id + " is not of " + call.User);
			return alloc;
		}

		private static ProjectTaskAllocChangeStatusResponse ProjectAllocResponse(Call call, int id)
		{
			var alloc = call.Store.Rows("select * from project_task_allocs where id = @id", new { id }).Single();
			var task = Task(call.Store, Convert.ToInt64(alloc["task_id"]));
			return new ProjectTaskAllocChangeStatusResponse
			{
				ProjectTaskAllocId = id,
				Status = Convert.ToInt32(alloc["status"]),
				PlannedDurationMin = Convert.ToInt32(alloc["planned_duration_min"] ?? 0),
				ConsumedDurationMin = Convert.ToInt32(alloc["consumed_duration_min"]),
				NewHash = Hash(alloc.Values),
				TaskAllocId = Convert.ToInt64(task["task_alloc_id"] ?? 0),
				TaskNewHash = Hash(task.Values)
			};
		}

		/// <summary>The technician's project task allocations: the changed ones, and the ones the client holds that are gone.</summary>
		[Sync("PROJECTTASKLIST")]
		private static MSyncResult ProjectTaskList(Call call, MSyncRequest request)
		{
			var known = (request.SyncList ?? new List<MSyncRequestObject>()).GroupBy(o => o.Id).ToDictionary(g => g.Key, g => g.First().Hash);
			var rows = call.Store.Rows("select a.* from project_task_allocs a join tasks t on t.id = a.task_id where a.username = @user and t.status not in (180, 200) order by a.id",
				new { user = call.User });
			var list = new List<MSyncObject>();
			foreach (var row in rows)
			{
				var id = Convert.ToInt32(row["id"]);
				var hash = Hash(row.Values);
				if (known.TryGetValue(id, out var held) && held == hash)
					continue;
				var status = Convert.ToInt32(row["status"]);
				list.Add(new MSyncObject
				{
					Id = id,
					Hash = hash,
					Value = new MProjectTaskAlloc
					{
						Id = id,
						TaskId = Convert.ToInt32(row["task_id"]),
						Status = status,
						PlannedStart = Store.Date(row["planned_start"]),
						PlannedEnd = Store.Date(row["planned_end"]),
						PlannedDurationMin = Convert.ToInt32(row["planned_duration_min"] ?? 0),
						ConsumedDurationMin = Convert.ToInt32(row["consumed_duration_min"]),
						Acceptable = status == 910,
						Startable = status == 920
					}
				});
			}
			var current = new HashSet<int>(rows.Select(r => Convert.ToInt32(r["id"])));
			list.AddRange(known.Keys.Where(id => !current.Contains(id)).Select(id => new MSyncObject { Id = id, Deleted = true }));
			return new MSyncResult { SyncList = list };
		}
	}
}
