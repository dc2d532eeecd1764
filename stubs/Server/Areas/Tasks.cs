// Stand-in for the company's server (not part of the sources): the tasks area's commands and
// synchronize keys, over the tables of tasks.sql (the technicians' tasks, their lists, visits,
// attachments, materials, project allocations, appointment slots and engineers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Project;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;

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
