using System.Linq;
using MOT;
using MOT.ViewModel.TaskList;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The task jobs (issue 18) on the Windows program against the server stand-in: the task lists
	// of the main menu and the jobs on a task. The seed (stubs/Server/Areas/tasks.sql) gives the
	// technician the active task 1101, the planned tasks 1102-1104, the workbasket tasks 1201 and
	// 1202, the closed task 1301, the project task 1401, the pullable tasks 1501 and 1502 and the
	// plannable tasks 1601 and 1602.
	[Collection(WelveVikProgram.Collection)]
	public class TaskJobsTests
	{
		private readonly WelveVikProgram program;

		public TaskJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// M8: the task sync after login stores the technician's tasks (tbtaskstorage); the menu's
		// planned list shows the scheduled ones on /task/TaskList.html.
		[Fact]
		public void PlannedListShowsTheScheduledTasks()
		{
			Assert.Equal(new[]
			{
				"page: True",
				"planned: 1102 1103 1104",
				"stored: 1101:10 1102:30 1103:30 1104:30 1201:20 1202:20 1301:40 1401:50",
			}, program.Run(GetType(), nameof(PlannedList)));
		}

		private static string Ids(System.Collections.Generic.IEnumerable<int> ids) => string.Join(" ", ids.OrderBy(i => i));

		/// <summary>Opens a list of the main menu and waits until it shows the list's page.</summary>
		private static MLTasksListViewModel OpenList(string command)
		{
			var shown = Script("addScreen(").Count(s => s.Contains(MLTasksListViewModel.Html));
			Menu(command);
			AddedScreen(MLTasksListViewModel.Html, shown + 1);
			WaitFor(() => Stack.Last?.Model is MLTasksListViewModel);
			return (MLTasksListViewModel)Stack.Last.Model;
		}

		/// <summary>
		/// Logged in, and the screens that the login opens (the task list, the van stock choice)
		/// are shown: the screen stack has not changed for a second.
		/// </summary>
		private static void Ready()
		{
			LoggedIn();
			var last = "";
			var since = System.Diagnostics.Stopwatch.StartNew();
			WaitFor(() =>
			{
				var now = string.Join(",", Enumerable.Range(0, Stack.Count).Select(i => Stack[i].Model?.GetType().Name)) + "|" + Stack.Dialogs.Count;
				if (now != last)
				{
					last = now;
					since.Restart();
				}
				return Screen() != "" && Screen() != "LoginViewModel" && since.ElapsedMilliseconds > 1000
				       && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)";
			}, 120);
			CloseDialogs();
		}

		private static void PlannedList()
		{
			Ready();
			var list = OpenList("OpenScheduledTaskListCommand");
			Fact("page: " + (Stack.Last.Model == list));
			WaitFor(() => list.ViewListItemSource.Count >= 3);
			Fact("planned: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
			var db = MLApplication.MLInstance.DB;
			Fact("stored: " + string.Join(" ", db.ExecuteQuery<global::MOT.Storage.OM.TBTaskStorageEntry>("select * from tbtaskstorage order by id").Select(e => e.Id + ":" + e.Type)));
		}
	}
}
