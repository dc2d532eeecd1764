using System.Linq;
using MOT;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	[Collection(WelveVikProgram.Collection)]
	public class TimeJobsTests
	{
		private readonly WelveVikProgram program;

		public TimeJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// M1: the technician starts the planned work day from the time clock, suspends it with a
		// comment, restarts it and ends it with a comment; each step reaches the stand-in, which stamps
		// the day and keeps its first start, last end and the minutes worked. The time clock, opened
		// after a look at the calendar, stays and shows the state that the stand-in answers (the break,
		// after the end the next day to start), and the day's details in the calendar show the comments.
		[Fact]
		public void TimeClockStartsSuspendsRestartsAndEndsTheWorkDay()
		{
			var facts = program.Run(GetType(), nameof(TimeClock));
			Assert.Equal(new[] { "planned 501 idle", "start: 501 status 10", "suspend: status 20, break start: True", "restart: status 10",
				"end: none status 0, planned 502, start: True", "details of 501: Work started, Dentist, Work restarted, Home early" }, facts);
			var store = program.Server.Store;
			Assert.Equal("10,30,40,20", string.Join(",", store.Rows("select status from time_work_activities where calendar_id = 501 order by id").Select(r => r["status"])));
			Assert.Equal("Dentist", store.Scalar("select notice from time_work_activities where calendar_id = 501 and status = 30"));
			var day = store.Rows("select started, ended, first_work_start, last_work_end from time_resource_calendars where id = 501").Single();
			Assert.Equal(1L, day["started"]);
			Assert.Equal(1L, day["ended"]);
			Assert.NotNull(day["first_work_start"]);
			Assert.NotNull(day["last_work_end"]);
			Assert.Equal(0L, store.Scalar("select status from time_resource_status where username = 'tech'"));
		}

		private static void TimeClock()
		{
			AsTechnician();
			var rm = MLApplication.MLInstance.ResourceModel;
			Fact("planned " + rm.PlannedResourceCalendar?.Id + (rm.Status == 0 ? " idle" : " status " + rm.Status));
			// Today's calendar, looked at before the time clock (while open it goes back to itself on
			// each synchronisation) and after the day's end for the day's details.
			(string, global::MOT.ViewModel.ResourceCalendar.ResourceAgendaViewModel) Today()
			{
				var day = OpenFromMenu("OpenResourceCalendarCommand", "/resource/Calendar.html");
				var agenda = (global::MOT.ViewModel.ResourceCalendar.ResourceAgendaViewModel)Stack.Last.Model;
				Call(day, "bindKoObservable", "view", "OnViewChanged(day," + System.DateTime.Today.ToString("yyyy-MM-dd") + ")");
				WaitFor(() => agenda.CurrentCalendarInterval?.StartTime == System.DateTime.Today);
				return (day, agenda);
			}
			Today();
			var page = OpenFromMenu("OpenTimeClockCommand", "/resource/ResourceStatus.html");
			var clock = (global::MOT.ViewModel.ResourceStatus.ResourceStatusViewModel)Stack.Last.Model;
			Click(page, "start", "StartWorkCalendarCommand");
			// The calendar is set before the status (ResourceModel.UpdateCurrentResourceCalendar).
			WaitFor(() => rm.CurrentResourceCalendarId != null && rm.Status != 0);
			Fact("start: " + rm.CurrentResourceCalendarId + " status " + rm.Status);

			var suspend = Opened("/resource/ResourceSuspendWork.html", () => Click(page, "suspend", "SuspendWorkCalendarCommand"));
			Enter(suspend, "comment", "Comment", "Dentist");
			Click(suspend, "confirm", "ConfirmCommand");
			WaitFor(() => rm.Status == 20 && Screen() == "EvveTraResourceStatusViewModel" && clock.CurrentResourceCalendar.BreakStart != null);
			Fact("suspend: status " + rm.Status + ", break start: " + (clock.CurrentResourceCalendar.BreakStart != null));

			var restart = Opened("/resource/ResourceRestartWork.html", () => Click(page, "restart", "RestartWorkCalendarCommand"));
			Click(restart, "confirm", "ConfirmCommand");
			WaitFor(() => rm.Status == 10 && Screen() == "EvveTraResourceStatusViewModel");
			Fact("restart: status " + rm.Status);

			var end = Opened("/resource/ResourceEndWork.html", () => Click(page, "end", "EndWorkCalendarCommand"));
			Enter(end, "comment", "Comment", "Home early");
			Click(end, "confirm", "ConfirmCommand");
			WaitFor(() => rm.Status == 0 && Screen() == "EvveTraResourceStatusViewModel" && clock.StartWorkCalendarCommand.IsVisible);
			Fact("end: " + (rm.CurrentResourceCalendarId?.ToString() ?? "none") + " status " + rm.Status + ", planned " + rm.PlannedResourceCalendar?.Id + ", start: " + clock.StartWorkCalendarCommand.IsVisible);

			var (calendar, vm) = Today();
			Opened("/resource/CalendarItemDetails.html", () => Call(calendar, "bindKoObservable", "item", "OnCalendarItemClick(" + vm.CalendarItems.Single(c => c.Id == 501).Cid + ",501)"));
			var details = (global::MOT.ViewModel.ResourceCalendar.CalendarItemDetailsViewModel)Stack.Last.Model;
			WaitFor(() => Stamps(details) == "10,30,40,20");
			Fact("details of 501: " + OnUi(() => string.Join(", ", details.WorkActivities.Select(w => w.Info))));
		}

		// M2: the resource calendar shows the week of yesterday with the seeded entries of that day
		// (the work day, the task works); the work day's details list its time clock stamps (QrWorkActivity)
		// and offer its report template to fill.
		[Fact]
		public void ResourceCalendarShowsTheWeekAndTheItemDetails()
		{
			var facts = program.Run(GetType(), nameof(ResourceCalendar));
			Assert.Equal(new[] { "yesterday: Field service (PlannedCalendar), No drain (TaskWork)", "details: 10,30,40,20", "reports: Daily work report", "fill report: True" }, facts);
		}

		private static void ResourceCalendar()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenResourceCalendarCommand", "/resource/Calendar.html");
			var vm = (global::MOT.ViewModel.ResourceCalendar.ResourceAgendaViewModel)Stack.Last.Model;
			var yesterday = System.DateTime.Today.AddDays(-1);
			// The page's calendar asks for the week it shows, and for an entry that is clicked.
			Call(page, "bindKoObservable", "view", "OnViewChanged(week," + yesterday.ToString("yyyy-MM-dd") + ")");
			WaitFor(() => vm.CurrentCalendarInterval != null);
			Fact("yesterday: " + string.Join(", ", vm.CalendarItems.Where(c => c.Begin.Value.Date == yesterday)
				.Select(c => c.Title + " (" + c.GetType().Name.Substring(2) + ")").OrderBy(t => t)));
			var item = vm.CalendarItems.Single(c => c.Id == 500);
			Opened("/resource/CalendarItemDetails.html", () => Call(page, "bindKoObservable", "item", "OnCalendarItemClick(" + item.Cid + ",500)"));
			var details = (global::MOT.ViewModel.ResourceCalendar.CalendarItemDetailsViewModel)Stack.Last.Model;
			WaitFor(() => Stamps(details) != "" && details.FillReportCommand.IsVisible);
			Fact("details: " + Stamps(details));
			var calendar = (global::MOT.Communication.Datatypes.Resourcecalendar.MResourceCalendar)typeof(global::MOT.ViewModel.ResourceCalendar.CalendarItemDetailsViewModel)
				.GetField("ResourceCalendar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(details);
			Fact("reports: " + string.Join(", ", calendar.Reports.Select(r => r.ReportTitle)));
			Fact("fill report: " + details.FillReportCommand.IsVisible);
		}

		// M3: the work time agenda lists today's entries (the work day, the additional calendar, the
		// allocated tasks); shown for yesterday, its work summary takes the day's time clock stamps
		// (QrWorkActivityIdList) and splits the worked time at the pause, beside the task worked on,
		// whose total the ended panel shows; switched back to today, the summary takes today's work
		// day and additional calendar.
		[Fact]
		public void WorkTimeAgendaAndSummary()
		{
			var facts = program.Run(GetType(), nameof(WorkTimeAgenda));
			Assert.Equal(new[] { "today: Field service, On-call duty, allocated tasks: True", "work: 235+260 min, total 08:15", "ended total: TotalWorkTime", "planned: No drain, total 00:45", "summary of today: Field service, On-call duty" }, facts);
		}

		private static void WorkTimeAgenda()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenResourceAgendaCommand", "/resource/ResourceAgenda.html");
			var vm = (global::MOT.ViewModel.ResourceCalendar.ResourceAgendaViewModel)Stack.Last.Model;
			WaitFor(() => vm.CurrentCalendarInterval != null);
			var today = vm.GroupedCalendarItems.Single(g => g.Key == System.DateTime.Today).CalendarItems;
			Fact("today: " + string.Join(", ", today.Where(c => !(c is global::MOT.Sql.calendar.ITaskCalendarItem)).Select(c => c.Title).OrderBy(t => t))
				+ ", allocated tasks: " + today.Any(c => c is global::MOT.Sql.calendar.QrTaskAlloc));
			var yesterday = System.DateTime.Today.AddDays(-1);
			Call(page, "bindKoObservable", "view", "OnViewChanged(day," + yesterday.ToString("yyyy-MM-dd") + ")");
			WaitFor(() => vm.CurrentCalendarInterval.StartTime == yesterday);
			Opened("/resource/WorkTimeSummary.html", () => Click(page, "summary", "Menus[" + vm.Menus.IndexOf(vm.OpenSummaryCommand) + "]"));
			var summary = (global::MOT.ViewModel.ResourceCalendar.WorkTimeSummaryViewModel)Stack.Last.Model;
			WaitFor(() => summary.WorkTimes.Count == 2);
			Fact("work: " + string.Join("+", summary.WorkTimes.Cast<global::MOT.Sql.calendar.QrPlannedCalendar>().Select(w => w.WorkTime)) + " min, total " + summary.TotalWorkTime.ToString(@"hh\:mm"));
			Fact("ended total: " + System.Text.RegularExpressions.Regex.Match(System.Text.Encoding.UTF8.GetString(
				global::EvviRel.AppBase.WebView.WebViewCacheManager.Instance.Get("/resource/WorkTimeSummary.html", false)), @"koToReadableHourMinutes\((\w+)").Groups[1].Value);
			Fact("planned: " + string.Join(", ", summary.PlannedTimes.Select(c => c.Title)) + ", total " + summary.TotalPlannedTime.ToString(@"hh\:mm"));

			// Back at the agenda, today is chosen; the summary asked for again shows the same view model.
			global::EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
			WaitFor(() => Stack.Last.Model == vm);
			Call(page, "bindKoObservable", "today", "OnViewChanged(day," + System.DateTime.Today.ToString("yyyy-MM-dd") + ")");
			// Worked or planned, as the time clock test may have ended today's day before.
			System.Func<string> day = () => string.Join(", ", summary.WorkTimes.Concat(summary.PlannedTimes).Where(c => !(c is global::MOT.Sql.calendar.ITaskCalendarItem)).Select(c => c.Title).Distinct().OrderBy(t => t));
			WaitFor(() => day() == "Field service, On-call duty");
			Fact("summary of today: " + day());
		}

		// M5: resource planning lists the divisions; with the North division chosen the search lists
		// its current resources (a former member is left out).
		[Fact]
		public void GanttListsTheResourcesOfTheChosenDivision()
		{
			var facts = program.Run(GetType(), nameof(Gantt));
			Assert.Equal(new[] { "divisions: North service, South service", "chosen: 1", "resources: Tech Tom (Oslo city), Alder Anna (Oslo west)" }, facts);
		}

		private static void Gantt()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenGanttCommand", "/resource/Gantt.html");
			var vm = (global::MOT.ViewModel.Gantt.GanttViewModel)Stack.Last.Model;
			WaitFor(() => vm.Divisions.Any());
			Fact("divisions: " + string.Join(", ", vm.Divisions.Select(d => d.DivisionName)));
			var search = Opened("/resource/GanttSearchList.html", () => Click(page, "divisions", "SetDivisionCommand"));
			Call(search, "bindKoObservable", "north", "SetDivision(" + vm.Divisions.First(d => d.DivisionName == "North service").DivisionId + ")");
			Fact("chosen: " + string.Join(", ", vm.SelectedDivisionIds));
			Click(page, "search", "ConfirmFilterCommand");
			WaitFor(() => vm.Resources.Any());
			Fact("resources: " + string.Join(", ", vm.Resources.Select(r => r.SORTFIELD + " (" + r.REGIONNAME + ")")));
		}

		// M29: the absence requests list the open, the rejected and the accepted one (the last from
		// its calendar); the open one is deleted after the confirmation, leaves the list and the
		// stand-in marks it removed.
		[Fact]
		public void AbsenceRequestsListAndDelete()
		{
			var facts = program.Run(GetType(), nameof(AbsenceRequests));
			Assert.Equal(new[] { "7001 Vacation Accepted, 7002 Vacation Pending, 7003 Vacation Rejected", "after delete: 7001, 7003" }, facts);
			WaitFor(() => program.Server.Store.Scalar("select removed from time_absence_requests where mot_id = 7002") != null);
			Assert.Null(program.Server.Store.Scalar("select removed from time_absence_requests where mot_id = 7003"));
		}

		private static string Absences(global::MOT.ViewModel.AbsenceRequest.AbsenceRequestViewModel vm, bool withStatus)
		{
			// The seeded requests only (a new request of another test may be listed too).
			return string.Join(", ", Items(vm).Cast<global::MOT.Sql.BaseClass>()
				.Where(c => new[] { "7001", "7002", "7003" }.Contains(c.GetField("MotIdStr") as string))
				.Select(c => c.GetField("MotIdStr") + (withStatus ? " " + ((global::MOT.Sql.calendar.ICalendarItem)c).Title + " " + c.GetField("StatusLabel") : ""))
				.OrderBy(t => t));
		}

		private static void AbsenceRequests()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenAbsenceRequestCommand", "/resource/AbsenceRequest.html");
			var vm = (global::MOT.ViewModel.AbsenceRequest.AbsenceRequestViewModel)Stack.Last.Model;
			WaitFor(() => Items(vm).Any());
			Fact(Absences(vm, true));
			var dialogs = Script("showDialog(").Length;
			Call(page, "bindKoObservable", "delete", "OnRemoveAbsenceRequest(7002)");
			Click(NewDialog(dialogs), "yes", "YesCommand");
			WaitFor(() => !Absences(vm, false).Contains("7002"));
			Fact("after delete: " + Absences(vm, false));
		}

		// An accepted absence stays: deleting it from the list asks for the confirmation but sends
		// nothing, and it stays in the list and in the store.
		[Fact]
		public void AcceptedAbsenceIsNotDeleted()
		{
			var facts = program.Run(GetType(), nameof(DeleteAcceptedAbsence));
			Assert.Equal(new[] { "after delete: 7001 Vacation Accepted" }, facts);
			Assert.Equal(0L, program.Server.Store.Scalar("select count(*) from time_absence_requests where mot_id = 7001 and removed is not null"));
			Assert.Equal(1L, program.Server.Store.Scalar("select count(*) from time_resource_calendars where mot_id = 7001"));
		}

		private static void DeleteAcceptedAbsence()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenAbsenceRequestCommand", "/resource/AbsenceRequest.html");
			var vm = (global::MOT.ViewModel.AbsenceRequest.AbsenceRequestViewModel)Stack.Last.Model;
			WaitFor(() => Items(vm).Any());
			var dialogs = Script("showDialog(").Length;
			Call(page, "bindKoObservable", "delete", "OnRemoveAbsenceRequest(7001)");
			var groups = OnUi(() => vm.GroupedItems.ToList());
			Click(NewDialog(dialogs), "yes", "YesCommand");
			WaitFor(() => !OnUi(() => vm.GroupedItems.SequenceEqual(groups)));
			Fact("after delete: " + string.Join(", ", Absences(vm, true).Split(new[] { ", " }, System.StringSplitOptions.None).Where(a => a.StartsWith("7001"))));
		}

		// M4: the work history shows the task worked on yesterday; the item opens the task read-only.
		[Fact]
		public void WorkHistoryShowsTheTaskWorks()
		{
			var facts = program.Run(GetType(), nameof(WorkHistory));
			Assert.Equal(new[] { "yesterday: 1101 No drain 14:00-14:45", "opened: H1101 Washing machine does not drain, read-only: True" }, facts);
		}

		private static void WorkHistory()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenResourceWorkHistoryOverviewCommand", "/resource/Calendar.html");
			var vm = (global::MOT.ViewModel.ResourceCalendar.TaskHistoryCalendarViewModel)Stack.Last.Model;
			var yesterday = System.DateTime.Today.AddDays(-1);
			Call(page, "bindKoObservable", "view", "OnViewChanged(week," + yesterday.ToString("yyyy-MM-dd") + ")");
			WaitFor(() => vm.CurrentCalendarInterval != null);
			var works = vm.CalendarItems.Where(c => c.Begin.Value.Date == yesterday).Cast<global::MOT.Sql.calendar.QrTaskWork>().OrderBy(c => c.Begin).ToList();
			Fact("yesterday: " + string.Join(", ", works.Select(c => c.TaskId + " " + c.Title + " " + c.Begin.Value.ToString("HH:mm") + "-" + c.End.Value.ToString("HH:mm"))));
			Opened("/task/TaskOverview.html", () => Call(page, "bindKoObservable", "item", "OnCalendarItemClick(" + works[0].Id + ")"));
			var task = (global::MOT.ViewModel.Task.MLTaskDetailsViewModel)Stack.Last.Model;
			Fact("opened: " + task.MTask.Hid + " " + task.MTask.Description + ", read-only: " + (task.TaskOverviewType == global::MOT.ViewModel.Task.TaskOverviewType.Readonly));
		}

		// M6: the synchronised agenda shows the planned calendar that the login's calendar sync
		// stored (CAL: the work days and the additional calendar of yesterday to a week ahead), a day
		// with its one filled report counted once; the details of a day come from that local copy,
		// with its report template, on a page whose Info IDC binding keeps its line breaks as script
		// escapes. A week four weeks ahead, with no planned day, lists none of them. Once left, the
		// agenda takes no more calendar updates.
		[Fact]
		public void SynchronizedAgendaShowsTheStoredCalendar()
		{
			var facts = program.Run(GetType(), nameof(SynchronizedAgenda));
			Assert.Equal(new[] { "agenda: 500 Field service, 501 Field service, 502 Field service, 503 Training, 504 On-call duty", "filled reports of 500: 1", "details of 500: 10,30,40,20, fill report: True",
				"details page: Info IDC line breaks as escapes: True", "four weeks ahead: ", "left: still updated False" }, facts);
		}

		private static void SynchronizedAgenda()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenSynchronizedResourceAgendaCommand", "/resource/SynchronizedResourceAgenda.html");
			var vm = (global::MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel)Stack.Last.Model;
			WaitFor(() => vm.CurrentCalendarInterval != null);
			Fact("agenda: " + string.Join(", ", vm.CalendarItems.Where(c => c.Id < 510).OrderBy(c => c.Id).Select(c => c.Id + " " + c.Title)));
			Fact("filled reports of 500: " + ((global::MOT.Sql.calendar.IReportableCalendarItem)vm.CalendarItems.Single(c => c.Id == 500)).FilledReportsCounter);
			var detailsPage = Opened("/resource/CalendarItemDetails.html", () => Call(page, "bindKoObservable", "item", "OnCalendarItemClick(500)"));
			var details = (global::MOT.ViewModel.ResourceCalendar.CalendarItemDetailsViewModel)Stack.Last.Model;
			WaitFor(() => Stamps(details) != "");
			Fact("details of 500: " + Stamps(details) + ", fill report: " + details.FillReportCommand.IsVisible);
			Fact("details page: Info IDC line breaks as escapes: " + Frame(detailsPage).Contains(@"replace(/\r\n|\r/g"));
			var later = System.DateTime.Today.AddDays(28);
			Call(page, "bindKoObservable", "view", "OnViewChanged(week," + later.ToString("yyyy-MM-dd") + ")");
			WaitFor(() => vm.CurrentCalendarInterval.EndTime > later);
			Fact("four weeks ahead: " + string.Join(", ", vm.CalendarItems.Select(c => c.Id)));
			AtLoginScreen();
			Fact("left: still updated " + (Listens(MLApplication.MLInstance.CalendarManager, "PlannedCalendarListUpdateEvt", vm)
				|| Listens(global::MOT.Storage.PlannedCalendarStorage.Instance, "PlannedCalendarCounterUpdateEvt", vm)));
		}

		/// <summary>Whether the view model is among the live handlers of the object's weak event.</summary>
		private static bool Listens(object source, string eventField, object model)
		{
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			var weakEvent = source.GetType().GetField(eventField, flags).GetValue(source);
			var entries = (System.Collections.IEnumerable)weakEvent.GetType().GetField("_delegates", flags).GetValue(weakEvent);
			return entries.Cast<object>().Any(e => ((System.WeakReference)e.GetType().GetField("InstanceReference").GetValue(e))?.Target == model);
		}

		// M30: a new absence request whose end comes before its begin gets the program's own answer
		// and is not sent; with the dates in order it reaches the stand-in as a request waiting for
		// approval and shows in the list.
		[Fact]
		public void NewAbsenceRequest()
		{
			var facts = program.Run(GetType(), nameof(NewAbsence));
			Assert.Equal(new[] { "types: Vacation, Sick leave", "end before begin: Check the type and the dates of the absence.", "listed: Sick leave Pending" }, facts);
			var stored = program.Server.Store.Rows("select * from time_absence_requests where description = 'Flu'").Single();
			Assert.Equal(1L, stored["status"]);
			Assert.Equal(11L, stored["activity_id"]);
			Assert.Equal(System.DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + " 00:00:00", stored["begin_time"]);
			Assert.Equal(System.DateTime.Today.AddDays(31).ToString("yyyy-MM-dd") + " 23:59:00", stored["end_time"]);
		}

		private static void NewAbsence()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenAbsenceRequestCommand", "/resource/AbsenceRequest.html");
			var vm = (global::MOT.ViewModel.AbsenceRequest.AbsenceRequestViewModel)Stack.Last.Model;
			WaitFor(() => Items(vm).Any());
			var form = Opened("/resource/NewAbsenceRequest.html", () => Click(page, "new", "NewRequestCommand"));
			var request = (global::MOT.ViewModel.AbsenceRequest.NewAbsenceRequestViewModel)Stack.Last.Model;
			Fact("types: " + string.Join(", ", request.TypeList.Select(t => t.Text)));
			Enter(form, "type", "SelectedTypeCode", "11");
			Enter(form, "comment", "Comment", "Flu");
			Enter(form, "begin", "BeginDate", System.DateTime.Today.AddDays(30).ToString("yyyy/MM/dd"));
			Enter(form, "end", "EndDate", System.DateTime.Today.AddDays(29).ToString("yyyy/MM/dd"));
			Click(form, "save", "SaveCommand");
			Fact("end before begin: " + Dialog());
			Enter(form, "end", "EndDate", System.DateTime.Today.AddDays(31).ToString("yyyy/MM/dd"));
			// A command takes no second press within 200 ms of the first (MCommand.Execute).
			WaitFor(() => request.SaveCommand.IsEnabled);
			System.Threading.Thread.Sleep(300);
			Click(form, "save", "SaveCommand");
			WaitFor(() => Screen() == "AbsenceRequestViewModel");
			WaitFor(() => Items(vm).Any(c => c.Title == "Sick leave"));
			Fact("listed: " + string.Join(", ", Items(vm).Where(c => c.Title == "Sick leave")
				.Select(c => c.Title + " " + ((global::MOT.Sql.BaseClass)c).GetField("StatusLabel"))));
		}

		// M6: from the synchronised agenda a day's report is filled in its form (the form template
		// that synchronizeForms handed out with the calendar) and sent; the stand-in keeps it for
		// the calendar (sendCalendarReport), and the agenda counts it.
		[Fact]
		public void CalendarReportIsFilledAndSent()
		{
			var facts = program.Run(GetType(), nameof(CalendarReport));
			Assert.Equal(new[] { "report: Daily work report, form WORK_REPORT: WorkDone FaultFound Repaired WorkHours", "confirmed: 1", "back at: SynchronizedResourceAgendaViewModel, filled reports: 1" }, facts);
			WaitFor(() => program.Server.Store.Scalar("select count(*) from time_calendar_reports where calendar_id = 502") as long? == 1);
			var stored = program.Server.Store.Rows("select report_template_id, status, content from time_calendar_reports where calendar_id = 502").Single();
			Assert.Equal(320L, stored["report_template_id"]);
			Assert.Equal(1L, stored["status"]);
			Assert.Equal("WorkDone=Heat pump course prepared", stored["content"]);
		}

		private static void CalendarReport()
		{
			AsTechnician();
			var page = OpenFromMenu("OpenSynchronizedResourceAgendaCommand", "/resource/SynchronizedResourceAgenda.html");
			var agenda = (global::MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel)Stack.Last.Model;
			WaitFor(() => agenda.CurrentCalendarInterval != null);
			var detailsPage = Opened("/resource/CalendarItemDetails.html", () => Call(page, "bindKoObservable", "item", "OnCalendarItemClick(502)"));
			var details = (global::MOT.ViewModel.ResourceCalendar.CalendarItemDetailsViewModel)Stack.Last.Model;
			WaitFor(() => details.FillReportCommand.IsVisible);
			var list = Opened("/resource/ChangeResourceStatusReportList.html", () => Click(detailsPage, "fill", "Menus[" + details.Menus.IndexOf(details.FillReportCommand) + "]"));
			var reports = (global::MOT.ViewModel.Report.CalendarReportListViewModel)Stack.Last.Model;
			var form = Opened("/task/report/FormReport.html", () => Call(list, "bindKoObservable", "row", "OnReportRowSelectedByIndex(0)"));
			var report = (global::MOT.ViewModel.Report.FormReport.FormReportViewModel)Stack.Last.Model;
			Fact("report: " + report.Context.ReportTemplate.ReportTitle + ", form " + report.Form.FormName + ": " + string.Join(" ", report.Form.Fields.Select(f => f.Name)));
			Enter(form, "workdone", "Form.Screens[0].Fields[0].Value", "Heat pump course prepared");
			Click(form, "confirm", "Menus[" + report.Menus.IndexOf(report.confirmMI) + "]");
			WaitFor(() => Screen() == "CalendarReportListViewModel" && reports.SendReportsCommand.IsVisible);
			Fact("confirmed: " + report.Context.Report.Status);
			var dialogs = Script("showDialog(").Length;
			Click(list, "send", "SendReportsCommand");
			Click(NewDialog(dialogs), "yes", "YesCommand");
			WaitFor(() => Screen() == "SynchronizedResourceAgendaViewModel");
			WaitFor(() => ((global::MOT.Sql.calendar.IReportableCalendarItem)agenda.CalendarItems.Single(c => c.Id == 502)).FilledReportsCounter == 1);
			Fact("back at: " + Screen() + ", filled reports: " + ((global::MOT.Sql.calendar.IReportableCalendarItem)agenda.CalendarItems.Single(c => c.Id == 502)).FilledReportsCounter);
		}

		/// <summary>
		/// Reads on the program's UI thread, where the view models fill their lists (ReplaceRange
		/// clears and adds one by one): a read from another thread may meet a half-filled list.
		/// </summary>
		private static T OnUi<T>(System.Func<T> read)
		{
			return (T)System.Windows.Forms.Application.OpenForms.OfType<Platform_Win.Controls.DesktopForm>().First().Invoke(read);
		}

		/// <summary>The absence requests that the list shows (its month groups' items).</summary>
		private static System.Collections.Generic.List<global::MOT.Sql.calendar.ICalendarItem> Items(global::MOT.ViewModel.AbsenceRequest.AbsenceRequestViewModel vm)
		{
			return OnUi(() => vm.GroupedItems.SelectMany(g => g.Items).ToList());
		}

		/// <summary>The statuses of the time clock's stamps that the calendar item's details list.</summary>
		private static string Stamps(global::MOT.ViewModel.ResourceCalendar.CalendarItemDetailsViewModel details)
		{
			return OnUi(() => string.Join(",", details.WorkActivities.Select(w => w.Status)));
		}

		/// <summary>Logged in as the technician (logs out another user first).</summary>
		private static void AsTechnician()
		{
			if (Screen() != "LoginViewModel" && MLApplication.MLInstance.ResourceModel.UserInfo?.Username != "tech")
				AtLoginScreen();
			LoggedIn();
		}

		/// <summary>Clicks the menu item and answers the page id of the screen of that page that it adds.</summary>
		private static string OpenFromMenu(string command, string page)
		{
			return Opened(page, () => Menu(command));
		}

		/// <summary>Does what opens the page and answers the page id of the screen of that page that it adds.</summary>
		private static string Opened(string page, System.Action open)
		{
			var count = Script("addScreen(").Count(a => a.Contains(page));
			open();
			return AddedScreen(page, count + 1).Item1;
		}

		/// <summary>Page id of the dialog that the desktop page shows after the given number of dialogs (showDialog).</summary>
		private static string NewDialog(int before)
		{
			WaitFor(() => Script("showDialog(").Length > before);
			return System.Text.RegularExpressions.Regex.Match(Script("showDialog(")[before], @"showDialog\('([^']+)'").Groups[1].Value;
		}

	}
}
