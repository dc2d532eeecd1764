// Stand-in for the company's server (not part of the sources): the time area's synchronize key
// and commands over the tables of time.sql: the resource status (RESOURCESTATUS), the time clock's
// actions on the work day (resourceCalendarAction), absence requests and new calendars
// (createResourceCalendars, removeAbsenceRequest) and the reports filled for calendars
// (sendCalendarReport).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Calendar;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;

namespace Server
{
	/// <summary>
	/// Serves the time clock over the time_* tables. The RESOURCESTATUS sync reads the status row
	/// and, through Calendar, the current and planned work days with their stamps, then hashes the
	/// result's text with Store.Crc, so a request that already holds that hash gets back only the
	/// hash. resourceCalendarAction checks the day's flags and the stored status against the
	/// action, records the stamp and the new status, totals the worked and paused minutes on END,
	/// and reruns that sync for the new hash. New calendars and absence requests take ids one above
	/// the table's maximum, and sent reports are stored with their non-null fields as name=value
	/// text.
	/// </summary>
	public static class Time
	{
		// Resource status codes (ResourceStatusEnum) and the time clock's stamps (work activities).
		private const int Idle = 0, Working = 10, Suspended = 20;
		private const int WorkStarted = 10, WorkEnded = 20, PauseStarted = 30, PauseEnded = 40;

		// Absence request status codes (MAbsenceRequestStatus).
		private const int WaitingApproval = 1, Accepted = 3;

		/// <summary>The conditions of the technician's current and planned work day (Calendar).</summary>
		internal const string CurrentDay = "c.started = 1 and c.ended = 0", PlannedDay = "c.started = 0 and c.ended = 0 and c.end_time >= @today";

		/// <summary>
		/// The resource's status with its current (started, not ended) and planned (the first not
		/// started of today or later) work day. The hash covers what the answer holds, so a client
		/// that holds it gets the status again only after a change.
		/// </summary>
		[Sync("RESOURCESTATUS")]
		private static MSyncResult ResourceStatus(Call call, MSyncRequest request)
		{
			var status = call.Store.Rows("select * from time_resource_status where username = @username", new { username = call.User }).FirstOrDefault();
			if (status == null)
				return new MSyncResult { ErrorMessage = "No resource status for " + call.User };
			var current = Calendar(call.Store, CurrentDay, call.User);
			var planned = Calendar(call.Store, PlannedDay, call.User);
			var result = new MResourceStatusSyncResult
			{
				Status = Convert.ToInt32(status["status"]),
				Substatus = Convert.ToInt32(status["substatus"]),
				TripStatus = Convert.ToInt32(status["trip_status"]),
				Credits = status["credits"] == null ? (int?)null : Convert.ToInt32(status["credits"]),
				CurrResCal = current,
				PlanResCal = planned
			};
			result.Hash = Hash(result);
			var known = (request as MResourceStatusSyncRequest)?.Hash;
			return known == result.Hash ? new MResourceStatusSyncResult { Hash = result.Hash } : result;
		}

		/// <summary>
		/// The time clock: starts, suspends, resumes or ends the work day of the calendar named
		/// (ResourceCalendarId1); each stamp is kept as a work activity and the day's times are
		/// written to the calendar. Answers the resource's new status and status hash.
		/// </summary>
		[Command("resourceCalendarAction")]
		private static object ResourceCalendarAction(Call call)
		{
			var action = call.Param<MResourceCalendarAction>(0);
			var time = action.TimeStamp ?? DateTime.Now;
			var calendar = call.Store.Rows("select * from time_resource_calendars where id = @id and username = @username and additional = 0",
				new { id = action.ResourceCalendarId1, username = call.User }).FirstOrDefault();
			if (calendar == null)
				throw new Failure("The calendar " + action.ResourceCalendarId1 + " is not a work day of " + call.User);
			var status = Convert.ToInt32(call.Store.Scalar("select status from time_resource_status where username = @username", new { username = call.User }));
			bool started = Convert.ToInt32(calendar["started"]) == 1, ended = Convert.ToInt32(calendar["ended"]) == 1;
			int newStatus, stamp;
			switch (action.Action)
			{
				case MResourceCalendarAction.START:
					if (started || ended)
						throw new Failure("The work day " + action.ResourceCalendarId1 + " has already been started");
					newStatus = Working;
					stamp = WorkStarted;
					call.Store.Execute("update time_resource_calendars set started = 1, first_work_start = @time where id = @id", new { time, id = action.ResourceCalendarId1 });
					break;
				case MResourceCalendarAction.SUSPEND:
					if (!started || ended || status != Working)
						throw new Failure("The work day " + action.ResourceCalendarId1 + " is not running");
					newStatus = Suspended;
					stamp = PauseStarted;
					break;
				case MResourceCalendarAction.RESUME:
					if (!started || ended || status != Suspended)
						throw new Failure("The work day " + action.ResourceCalendarId1 + " is not suspended");
					newStatus = Working;
					stamp = PauseEnded;
					break;
				case MResourceCalendarAction.END:
					if (!started || ended)
						throw new Failure("The work day " + action.ResourceCalendarId1 + " is not running");
					newStatus = Idle;
					stamp = WorkEnded;
					break;
				default:
					throw new Failure("Unknown calendar action " + action.Action);
			}
			call.Store.Execute("insert into time_work_activities (calendar_id, status, time, info, notice) values (@id, @stamp, @time, @info, @notice)",
				new { id = action.ResourceCalendarId1, stamp, time, info = ActionName(action.Action), notice = action.Notice });
			call.Store.Execute("insert into time_calendar_actions (username, calendar_id, action, time, notice, received) values (@username, @id, @action, @time, @notice, @now)",
				new { username = call.User, id = action.ResourceCalendarId1, action = action.Action, time, notice = action.Notice, now = DateTime.Now });
			call.Store.Execute("update time_resource_status set status = @newStatus where username = @username", new { newStatus, username = call.User });
			if (action.Action == MResourceCalendarAction.END)
			{
				var times = WorkAndPauseMinutes(call.Store, action.ResourceCalendarId1);
				call.Store.Execute("update time_resource_calendars set ended = 1, last_work_end = @time, work_time = @work, pause_time = @pause where id = @id",
					new { time, work = times.Item1, pause = times.Item2, id = action.ResourceCalendarId1 });
			}
			var hash = ResourceStatus(call, new MResourceStatusSyncRequest { Key = "RESOURCESTATUS", Hash = -1 }) as MResourceStatusSyncResult;
			return new MResourceCalendarActionResult { NewResourceStatus = newStatus, NewHash = hash?.Hash ?? 0 };
		}

		private static string ActionName(int action)
		{
			switch (action)
			{
				case MResourceCalendarAction.START: return "Work started";
				case MResourceCalendarAction.SUSPEND: return "Work suspended";
				case MResourceCalendarAction.RESUME: return "Work restarted";
				default: return "Work ended";
			}
		}

		/// <summary>Minutes worked (from a start or a pause's end to a pause or the end) and paused, from the calendar's stamps.</summary>
		private static Tuple<int, int> WorkAndPauseMinutes(Store store, int calendarId)
		{
			double work = 0, pause = 0;
			DateTime? workFrom = null, pauseFrom = null;
			foreach (var row in store.Rows("select status, time from time_work_activities where calendar_id = @calendarId order by time, id", new { calendarId }))
			{
				var time = Store.Date(row["time"]).Value;
				switch (Convert.ToInt32(row["status"]))
				{
					case WorkStarted:
					case PauseEnded:
						if (pauseFrom != null)
							pause += (time - pauseFrom.Value).TotalMinutes;
						pauseFrom = null;
						workFrom = time;
						break;
					case PauseStarted:
					case WorkEnded:
						if (workFrom != null)
							work += (time - workFrom.Value).TotalMinutes;
						workFrom = null;
						if (Convert.ToInt32(row["status"]) == PauseStarted)
							pauseFrom = time;
						break;
				}
			}
			return Tuple.Create((int)Math.Round(work), (int)Math.Round(pause));
		}

		/// <summary>The user's first work day (not additional, not an absence) that meets the condition, with its activity and stamps.</summary>
		internal static MResourceCalendar Calendar(Store store, string condition, string username)
		{
			var row = store.Rows("select c.*, a.code, a.activity, a.absence, a.office_hour, a.scheduling, a.paid from time_resource_calendars c " +
				"join time_calendar_activities a on a.id = c.activity_id where c.username = @username and c.additional = 0 and a.absence = 0 and " +
				condition + " order by c.begin_time limit 1", new { username, today = DateTime.Today }).FirstOrDefault();
			if (row == null)
				return null;
			var id = Convert.ToInt32(row["id"]);
			return new MResourceCalendar
			{
				Id = id,
				Period = new MTimeInterval { StartTime = Store.Date(row["begin_time"]), EndTime = Store.Date(row["end_time"]) },
				CalendarActivity = new MCalendarActivity
				{
					Id = Convert.ToInt32(row["activity_id"]),
					Activity = (string)row["activity"],
					ExternalId = (string)row["code"],
					Absence = Convert.ToInt32(row["absence"]) == 1,
					OfficeHour = Convert.ToInt32(row["office_hour"]) == 1,
					Schedulable = Convert.ToInt32(row["scheduling"]) == 1,
					Paid = Convert.ToInt32(row["paid"]) == 1
				},
				PartitionId = row["partition_id"] == null ? (int?)null : Convert.ToInt32(row["partition_id"]),
				PartitionName = (string)row["partition_name"],
				RegionId = row["region_id"] == null ? (int?)null : Convert.ToInt32(row["region_id"]),
				Region = (string)row["region"],
				Comments = (string)row["comments"],
				Started = Convert.ToInt32(row["started"]) == 1,
				Ended = Convert.ToInt32(row["ended"]) == 1,
				FirstWorkStart = Store.Date(row["first_work_start"]),
				LastWorkEnd = Store.Date(row["last_work_end"]),
				WorkTime = Convert.ToInt32(row["work_time"]),
				PauseTime = Convert.ToInt32(row["pause_time"]),
				ActivableAfter = Store.Date(row["begin_time"]).Value.AddHours(-2),
				WorkActivities = store.Rows("select status, time, info, notice from time_work_activities where calendar_id = @id order by time, id", new { id })
					.Select(w => new MCalendarWorkActivity { Status = Convert.ToInt32(w["status"]), Time = Store.Date(w["time"]), Info = (string)w["info"], Note = (string)w["notice"] })
					.ToList()
			};
		}

		private static long Hash(MResourceStatusSyncResult result)
		{
			var text = new StringBuilder();
			text.Append(result.Status).Append('|').Append(result.Substatus).Append('|').Append(result.TripStatus).Append('|').Append(result.Credits);
			foreach (var calendar in new[] { result.CurrResCal, result.PlanResCal })
			{
				text.Append('\n');
				if (calendar == null)
					continue;
				text.Append(string.Join("|", calendar.Id, calendar.Period.StartTime, calendar.Period.EndTime, calendar.CalendarActivity.Id, calendar.PartitionName,
					calendar.Region, calendar.Comments, calendar.Started, calendar.Ended, calendar.FirstWorkStart, calendar.LastWorkEnd, calendar.WorkTime, calendar.PauseTime));
				foreach (var activity in calendar.WorkActivities)
					text.Append('|').Append(activity.Status).Append('@').Append(activity.Time);
			}
			return Store.Crc(text.ToString());
		}

		/// <summary>
		/// New calendars of the user: an absence activity makes an absence request waiting for
		/// approval (one for the whole span); another activity makes a calendar for each day of the
		/// pattern. A span that ends before it starts is refused.
		/// </summary>
		[Command("createResourceCalendars")]
		private static object CreateResourceCalendars(Call call)
		{
			var request = call.Param<MResourceCalendarCreationRequest>(0);
			var activity = call.Store.Rows("select * from time_calendar_activities where id = @id", new { id = request.CalendarActivityId }).FirstOrDefault();
			if (activity == null)
				throw new Failure("Unknown calendar activity " + request.CalendarActivityId);
			if (request.StartDate == null || request.EndDate == null)
				throw new Failure("The calendar needs a start and an end date");
			var firstDay = request.StartDate.Value.Date;
			var lastDay = request.EndDate.Value.Date;
			var begin = firstDay.AddHours(request.StartHour).AddMinutes(request.StartMinute);
			var end = lastDay.AddHours(request.EndHour).AddMinutes(request.EndMinute);
			if (end <= begin || request.EndHour * 60 + request.EndMinute <= request.StartHour * 60 + request.StartMinute && firstDay == lastDay)
				throw new Failure("The calendar ends before it begins");
			var cid = Convert.ToInt32(call.Store.Scalar("select cid from time_calendar_classes where name = @name",
				new { name = Convert.ToInt32(activity["absence"]) == 1 ? "AbsenceRequest" : "ResourceCalendar" }));
			if (Convert.ToInt32(activity["absence"]) == 1)
			{
				var id = Convert.ToInt32(call.Store.Scalar("select coalesce(max(id), 699) + 1 from time_absence_requests"));
				var motId = Convert.ToInt64(call.Store.Scalar("select coalesce(max(mot_id), 7000) + 1 from time_absence_requests"));
				call.Store.Execute("insert into time_absence_requests (id, mot_id, username, activity_id, begin_time, end_time, continuous, status, description, time_zone, created) " +
					"values (@id, @motId, @username, @activityId, @begin, @end, @continuous, @status, @comments, @timeZone, @now)",
					new
					{
						id, motId, username = call.User, activityId = request.CalendarActivityId, begin, end,
						continuous = request.StartHour == 0 && request.StartMinute == 0 && request.EndHour == 23 && request.EndMinute == 59,
						status = WaitingApproval, comments = request.Comments, timeZone = request.TimeZone, now = DateTime.Now
					});
				return new List<MCalendarItem>
				{
					new MAbsenceRequestCalendarItem
					{
						Id = id, Cid = cid, MotId = motId.ToString(CultureInfo.InvariantCulture), Begin = begin, End = end,
						AbsenceType = request.CalendarActivityId, Comment = request.Comments, Status = WaitingApproval
					}
				};
			}
			var created = new List<MCalendarItem>();
			for (var day = firstDay; day <= lastDay; day = day.AddDays(Math.Max(1, request.Days)))
			{
				if (request.OnlyWorkingDays && (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday))
					continue;
				var id = Convert.ToInt32(call.Store.Scalar("select coalesce(max(id), 499) + 1 from time_resource_calendars"));
				var from = day.AddHours(request.StartHour).AddMinutes(request.StartMinute);
				var to = day.AddHours(request.EndHour).AddMinutes(request.EndMinute);
				call.Store.Execute("insert into time_resource_calendars (id, username, activity_id, begin_time, end_time, partition_id, region_id, comments) " +
					"values (@id, @username, @activityId, @from, @to, @partitionId, @regionId, @comments)",
					new { id, username = call.User, activityId = request.CalendarActivityId, from, to, partitionId = request.SchedulerPartitionId, regionId = request.RegionId, comments = request.Comments });
				created.Add(new MCalendarItem { Id = id, Cid = cid, Begin = from, End = to });
			}
			return created;
		}

		/// <summary>Removes the user's absence request (absenceRequestId, motId) that is not accepted yet.</summary>
		[Command("removeAbsenceRequest")]
		private static object RemoveAbsenceRequest(Call call)
		{
			var id = call.Param<int>(0);
			var motId = call.Param<long>(1);
			var request = call.Store.Rows("select status from time_absence_requests where id = @id and mot_id = @motId and username = @username and removed is null",
				new { id, motId, username = call.User }).FirstOrDefault();
			if (request == null)
				throw new Failure("No absence request " + id + " of " + call.User);
			if (Convert.ToInt32(request["status"]) == Accepted)
				throw new Failure("The absence request " + id + " has been accepted");
			call.Store.Execute("update time_absence_requests set removed = @now where id = @id", new { now = DateTime.Now, id });
			return new MRemoveCalendarResponse();
		}

		/// <summary>
		/// The form of a calendar's report template that synchronizeForms hands out for a form
		/// instance (its owner the calendar, its configuration the template): the template's form
		/// (Workflow.Form) as that instance; null for an instance of no calendar template.
		/// </summary>
		public static MForm CalendarReportForm(Store store, MFormIns instance)
		{
			var templateId = store.Scalar("select form_template_id from time_report_templates where form_config = @config and form_owner = @owner and form_type = @type",
				new { config = instance?.ConfigId, owner = instance?.OwnerId, type = instance?.FormType });
			var form = templateId == null ? null : Workflow.Form(store, Convert.ToInt64(templateId));
			if (form != null)
				form.FormInstance = instance;
			return form;
		}

		/// <summary>The reports filled for one of the user's calendars (calendarId, reports, motTime).</summary>
		[Command("sendCalendarReport")]
		private static object SendCalendarReport(Call call)
		{
			var calendarId = call.Param<int>(0);
			var reports = ((System.Collections.IEnumerable)call[1] ?? new object[0]).OfType<MReport>().ToList();
			if (call.Store.Scalar("select 1 from time_resource_calendars where id = @calendarId and username = @username", new { calendarId, username = call.User }) == null)
				throw new Failure("The calendar " + calendarId + " is not one of " + call.User);
			foreach (var report in reports)
			{
				var templateId = call.Store.Scalar("select report_template_id from time_report_templates where id = @id", new { id = report.EntityTemplReportTemplId });
				call.Store.Execute("insert into time_calendar_reports (calendar_id, report_template_id, hid, status, report_status, form_id, created, received, content) " +
					"values (@calendarId, @templateId, @hid, @status, @reportStatus, @formId, @created, @now, @content)",
					new
					{
						calendarId, templateId = templateId ?? report.EntityTemplReportTemplId, hid = report.Hid, status = report.Status, reportStatus = report.Report_Status,
						formId = report.FormIns?.FormId, created = report.CreationTimeStamp ?? report.CreateDt ?? DateTime.Now, now = DateTime.Now,
						content = string.Join("; ", (report.Entries ?? new List<MReportEntry>()).Where(e => e.Fieldvalue != null).Select(e => e.Fieldname + "=" + e.Fieldvalue)
							.Concat((report.FormReport?.Fields() ?? Enumerable.Empty<IFormField>()).Where(f => (f.SubmitValue ?? f.DataValue) != null).Select(f => f.FieldName + "=" + (f.SubmitValue ?? f.DataValue))))
					});
			}
			return null;
		}
	}
}
