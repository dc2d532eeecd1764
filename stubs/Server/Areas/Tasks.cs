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
			var hasher = new Crc32Hasher();
			hasher.Update(Encoding.UTF8.GetBytes(string.Join("|", values)));
			return (long)hasher.Value;
		}

		/// <summary>
		/// The active task's information before the active task sync: its id (-1 where the
		/// technician has no active task); no decision node, networks or custom value lists.
		/// </summary>
		[Command("getActiveTaskInfo")]
		private static object GetActiveTaskInfo(Call call)
		{
			var active = call.Store.Scalar("select task_id from task_lists where username = @user and ttype = 10", new { user = call.User });
			return new MActiveTaskInfo { TaskId = active == null ? -1 : Convert.ToInt32(active) };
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
		/// order that the sorting code names (PRIORITY, DEADLINE, else the plan date).
		/// </summary>
		[Command("plannedTasks")]
		private static object PlannedTasks(Call call)
		{
			var sorting = call.Param<string>(0) ?? "";
			var order = sorting.IndexOf("PRIO", StringComparison.OrdinalIgnoreCase) >= 0 ? "priority, plan_dt"
				: sorting.IndexOf("DEADLINE", StringComparison.OrdinalIgnoreCase) >= 0 ? "deadline_dt, id" : "plan_dt, id";
			return call.Store.Rows("select id, hid from tasks where username is null and plannable = 1 order by " + order)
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
			return TaskListDocument(call, request, "t.username = @user", "Task list " + call.User);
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
				? TaskListDocument(call, request, "t.username = @user", "Task list " + call.User)
				: TaskListDocument(call, request, "t.region in (select working_region from engineers where username = @user)", "Task list of the region");
		}

		private static MTaskListDocResponse TaskListDocument(Call call, MTaskListDocRequest request, string who, string title)
		{
			var start = (request.StartDate ?? DateTime.Today);
			DateTime? end = request.NumDays < 0 ? (DateTime?)null : start.AddDays(request.NumDays);
			var rows = call.Store.Rows("select t.id, t.plan_dt, t.description, t.loc_name, t.loc_city, t.username from tasks t where " + who
				+ " and t.status < 180 and t.plan_dt >= @start and (@end is null or t.plan_dt < @end) order by t.plan_dt, t.id",
				new { user = call.User, start, end });
			Event(call, null, "taskListDocument", title + ": " + string.Join(",", rows.Select(r => r["id"])));
			var name = "tasklist-" + start.ToString("yyyyMMdd");
			if (rows.Count == 0)
				return new MTaskListDocResponse { Name = name, Filename = name, FileExtension = "pdf", Size = 0 };
			var lines = new List<string> { title + ", from " + start.ToString("yyyy-MM-dd") };
			lines.AddRange(rows.Select(r => Store.Date(r["plan_dt"])?.ToString("yyyy-MM-dd HH:mm") + "  " + r["id"] + "  " + r["description"] + "  " + r["loc_name"] + ", " + r["loc_city"]));
			var body = Pdf(lines);
			return new MTaskListDocResponse { Name = name, Filename = name, FileExtension = "pdf", Body = body, Size = body.Length };
		}

		/// <summary>A one-page PDF document with the lines as text.</summary>
		public static byte[] Pdf(IEnumerable<string> lines)
		{
			var text = new StringBuilder("BT /F1 10 Tf 40 800 Td 14 TL");
			foreach (var line in lines)
				text.Append(" (").Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
			text.Append(" ET");
			var objects = new[]
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
				"<< /Length " + Encoding.ASCII.GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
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
				pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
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
