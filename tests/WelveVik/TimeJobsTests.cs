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
		// comment, restarts it and ends it; each step reaches the stand-in, which stamps the day and
		// keeps its first start, last end and the minutes worked.
		[Fact]
		public void TimeClockStartsSuspendsRestartsAndEndsTheWorkDay()
		{
			var facts = program.Run(GetType(), nameof(TimeClock));
			Assert.Equal(new[] { "planned 501 idle", "start: 501 status 10", "suspend: status 20", "restart: status 10", "end: none status 0" }, facts);
			var store = program.Server.Store;
			Assert.Equal("10,30,40,20", string.Join(",", store.Rows("select status from work_activities where calendar_id = 501 order by id").Select(r => r["status"])));
			Assert.Equal("Dentist", store.Scalar("select notice from work_activities where calendar_id = 501 and status = 30"));
			var day = store.Rows("select started, ended, first_work_start, last_work_end from resource_calendars where id = 501").Single();
			Assert.Equal(1L, day["ended"]);
			Assert.NotNull(day["first_work_start"]);
			Assert.NotNull(day["last_work_end"]);
			Assert.Equal(0L, store.Scalar("select status from resource_status where username = 'tech'"));
		}

		private static void TimeClock()
		{
			AtMainMenu();
			var rm = MLApplication.MLInstance.ResourceModel;
			Fact("planned " + rm.PlannedResourceCalendar?.Id + (rm.Status == 0 ? " idle" : " status " + rm.Status));
			Menu("OpenTimeClockCommand");
			var page = LastScreen("/resource/ResourceStatus.html");
			Click(page, "start", "StartWorkCalendarCommand");
			WaitFor(() => rm.CurrentResourceCalendarId != null);
			Fact("start: " + rm.CurrentResourceCalendarId + " status " + rm.Status);

			Click(page, "suspend", "SuspendWorkCalendarCommand");
			var suspend = LastScreen("/resource/ResourceSuspendWork.html");
			Enter(suspend, "comment", "Comment", "Dentist");
			Click(suspend, "confirm", "ConfirmCommand");
			WaitFor(() => rm.Status == 20 && Screen() == "EvveTraResourceStatusViewModel");
			Fact("suspend: status " + rm.Status);

			Click(page, "restart", "RestartWorkCalendarCommand");
			var restart = LastScreen("/resource/ResourceRestartWork.html");
			Click(restart, "confirm", "ConfirmCommand");
			WaitFor(() => rm.Status == 10 && Screen() == "EvveTraResourceStatusViewModel");
			Fact("restart: status " + rm.Status);

			Click(page, "end", "EndWorkCalendarCommand");
			var end = LastScreen("/resource/ResourceEndWork.html");
			Click(end, "confirm", "ConfirmCommand");
			WaitFor(() => rm.Status == 0 && Screen() == "EvveTraResourceStatusViewModel");
			Fact("end: " + (rm.CurrentResourceCalendarId?.ToString() ?? "none") + " status " + rm.Status);
		}

		private static void AtMainMenu()
		{
			LoggedIn();
			try
			{
				WaitFor(() => Screen() == "MLChangeVanstockViewModel", 5);
			}
			catch (System.TimeoutException)
			{
				return;
			}
			global::EvviRel.AppBase.MApplication.Instance.PostponeExecuteInUI(() => { global::EvviRel.AppBase.X.XApplication.Instance.ClearNavigation(); MLApplication.MLInstance.ShowMainMenu(); });
			WaitFor(() => Screen() != "MLChangeVanstockViewModel");
			CloseDialogs();
		}
	}
}
