using System.Linq;
using MOT;
using MOT.ViewModel.Task;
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
			}, Run(nameof(PlannedList)));
		}

		// M7 and T1: the menu's active task opens the active task's overview
		// (/task/TaskOverview.html) with what the task sync brought: customer, contact, appliance,
		// notices, attachments, required materials and instruments, visits; its details command
		// opens /task/TaskDetails.html on the same task.
		[Fact]
		public void ActiveTaskOpensItsOverviewAndDetails()
		{
			Assert.Equal(new[]
			{
				"task 1101: Washing machine does not drain, status 130",
				"customer C-2001 Anna Berger, contact Anna Berger +41 44 100 20 01",
				"appliance Washing machine 8 kg SN-WM800-1234",
				"notices 2, attachments checklist.txt, required P-100 F-300, instruments Multimeter, visits 1",
				"details page: 1101",
			}, Run(nameof(ActiveTask)));
		}

		// M9: the workbasket list shows the workbasket tasks; opening the unread one marks it read
		// (markTaskRead), in the program and in the stand-in's store.
		[Fact]
		public void WorkbasketListOpensAnUnreadTaskAndMarksItRead()
		{
			program.Server.Store.Execute("update tasks set workbasket_read = 0 where id = 1202");
			Assert.Equal(new[]
			{
				"workbasket: 1201 1202",
				"opened 1202: Dishwasher shows error E24, read True",
			}, Run(nameof(Workbasket)));
			WaitForStore("select workbasket_read from tasks where id = 1202", 1L);
		}

		// M12: the closed list shows the closed task; it opens read-only with its visit and
		// returned material.
		[Fact]
		public void ClosedListOpensAClosedTaskReadOnly()
		{
			Assert.Equal(new[]
			{
				"closed: 1301",
				"opened 1301: Door seal of the washing machine replaced, Readonly, visits 1, returned S-200",
			}, Run(nameof(Closed)));
		}

		// M11: the pulled list asks the stand-in live (QrTaskSyncSetPull) for the tasks offered to
		// pull; a task opens from it (QrGetTask completes the partial task).
		[Fact]
		public void PulledListShowsTheTasksOfferedToPull()
		{
			Assert.Equal(new[]
			{
				"pulled: 1501 1502",
				"opened 1501: Dishwasher does not start, Pulled, customer C-2003",
			}, Run(nameof(Pulled)));
		}

		// M13: the work task list asks the stand-in live (QrWorkTasks) for the technician's visits.
		[Fact]
		public void WorkTaskListShowsTheTechniciansVisits()
		{
			Assert.Equal(new[]
			{
				"work tasks: 1101 1301",
				"opened 1301: Door seal of the washing machine replaced, Readonly",
			}, Run(nameof(WorkTasks)));
		}

		/// <summary>Runs the job in the program; its facts, also printed for the log.</summary>
		private string[] Run(string job)
		{
			var facts = program.Run(GetType(), job);
			System.Console.WriteLine("facts of " + job + ":\n  " + string.Join("\n  ", facts));
			return facts;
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

		/// <summary>Waits until the stand-in's store answers the select with the value.</summary>
		private void WaitForStore(string sql, object value)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!Equals(program.Server.Store.Scalar(sql), value) && clock.Elapsed.TotalSeconds < 30)
				System.Threading.Thread.Sleep(50);
			Assert.Equal(value, program.Server.Store.Scalar(sql));
		}

		/// <summary>Opens a task of the list as the page's row does (SelectTask: the list's SetSelectedTaskById) and waits for its overview.</summary>
		private static MLTaskDetailsViewModel OpenTask(MLTasksListViewModel list, int taskId)
		{
			var shown = Script("addScreen(").Count(s => s.Contains(MLTaskDetailsViewModel.HTML));
			list.SetSelectedTaskById(taskId);
			AddedScreen(MLTaskDetailsViewModel.HTML, shown + 1);
			WaitFor(() => Stack.Last?.Model is MLTaskDetailsViewModel d && d.MTask?.Id == taskId);
			return (MLTaskDetailsViewModel)Stack.Last.Model;
		}

		/// <summary>The name of the overview's type (TaskOverviewType's constants without "Val").</summary>
		private static string Overview(MLTaskDetailsViewModel vm)
		{
			return typeof(TaskOverviewType).GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetValue(null) == vm.TaskOverviewType.Type)?.Name.Replace("Val", "");
		}

		private static void ActiveTask()
		{
			Ready();
			var shown = Script("addScreen(").Count(s => s.Contains(MLTaskDetailsViewModel.HTML));
			Menu("OpenActiveTaskCommand");
			var overview = AddedScreen(MLTaskDetailsViewModel.HTML, shown + 1).Item1;
			WaitFor(() => Stack.Last?.Model is MLTaskDetailsViewModel);
			var vm = (MLTaskDetailsViewModel)Stack.Last.Model;
			var t = vm.MTask;
			Fact("task " + t.Id + ": " + t.Description + ", status " + t.Status);
			var contact = t.Contacts.First().ContactInformation;
			Fact("customer " + t.Customer.CustNo + " " + t.Customer.CustName + ", contact " + contact.FirstName + " " + contact.LastName + " " + contact.Phone);
			Fact("appliance " + t.CustomerAppliance.ApplianceMaster?.Description + " " + t.CustomerAppliance.SerialNo);
			Fact("notices " + t.TaskNotices.Count + ", attachments " + string.Join(" ", t.Attachments.Select(a => a.Name))
				+ ", required " + string.Join(" ", t.RequiredMaterials.Select(m => m.MaterialMaster?.MaterialKey))
				+ ", instruments " + string.Join(" ", t.TaskRequiredInstruments.Select(i => i.ArticleDesc)) + ", visits " + t.TaskVisits.Count);
			var details = Script("addScreen(").Count(s => s.Contains("/task/TaskDetails.html"));
			Click(overview, "details", "OpenTaskDetailsCommand");
			AddedScreen("/task/TaskDetails.html", details + 1);
			WaitFor(() => Stack.Last?.Model == vm);
			Fact("details page: " + ((MLTaskDetailsViewModel)Stack.Last.Model).MTask.Id);
		}

		private static void Workbasket()
		{
			Ready();
			var list = OpenList("OpenWorkbasketTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			Fact("workbasket: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
			var task = OpenTask(list, 1202).MTask;
			Fact("opened 1202: " + task.Description + ", read " + task.InWorkBasketRead);
		}

		private static void Closed()
		{
			Ready();
			var list = OpenList("OpenClosedTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 1);
			Fact("closed: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
			var vm = OpenTask(list, 1301);
			Fact("opened 1301: " + vm.MTask.Description + ", " + Overview(vm) + ", visits " + vm.MTask.TaskVisits.Count
				+ ", returned " + string.Join(" ", vm.MTask.ReturnedMaterialHistory.Select(m => m.MaterialMaster?.MaterialKey)));
		}

		private static void Pulled()
		{
			Ready();
			var list = OpenList("OpenPulledTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			Fact("pulled: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
			var vm = OpenTask(list, 1501);
			Fact("opened 1501: " + vm.MTask.Description + ", " + Overview(vm) + ", customer " + vm.MTask.Customer?.CustNo);
		}

		private static void WorkTasks()
		{
			Ready();
			var list = OpenList("OpenTaskWorkListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			Fact("work tasks: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
			var vm = OpenTask(list, 1301);
			Fact("opened 1301: " + vm.MTask.Description + ", " + Overview(vm));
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
