using System.Linq;
using AppBase.X.UIX;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes;
using MOT.Helpers;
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

		// M10: the planning list asks the stand-in for the tasks to plan (plannedTasks, in the order
		// chosen on the page) and completes them (QrGetTasksByIds); its menu's today's and future
		// PDF ask for the technician's list (retrieveSETaskList) and the region's list
		// (retrieveSERegionTaskList), which the program opens as files.
		[Fact]
		public void PlanningListShowsTheTasksToPlanAndItsPdfs()
		{
			Assert.Equal(new[]
			{
				"plannable by priority: 1602 1601",
				"task 1602: Replace the dishwasher pump, at Rossi Lugano",
				"today's pdf: %PDF, 1101 1102 1401",
				"future pdf of the region: %PDF, 1701 1104",
			}, Run(nameof(Planning)));
		}

		// T2: the active task's attachments page lists the attachments of the task and of its
		// customer and appliance; one is viewed (downloaded through pub/queryStream after the
		// user confirms), a file is added to the task (uploaded through pub/queryStream, attached
		// by storeAttachment) and shows after the sync with its server id, and is deleted again
		// (deleteAttachment) and gone after the next sync.
		[Fact]
		public void AttachmentsAreViewedAddedAndDeleted()
		{
			Assert.Equal(new[]
			{
				"owners: task 1101 checklist.txt | customer 2001 access.txt | appliance 3001 -",
				"viewed checklist.txt: 1. Check the filter",
				"added: note, synced with server id True",
				"deleted: note gone False",
			}, Run(nameof(Attachments)));
			Assert.Equal(1L, program.Server.Store.Scalar("select count(*) from attachments where name = 'note' and deleted = 1 and cast(content as text) = 'Fuse replaced'"));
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

		private static void Planning()
		{
			Ready();
			var list = OpenList("OpenPlannableTaskListCommand");
			var page = LastScreen(MLTasksListViewModel.Html);
			Enter(page, "sorting", "SortingSelected", "PRIORITY");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			Fact("plannable by priority: " + string.Join(" ", list.ViewListItemSource.Select(t => t.Id)));
			var t = list.ViewListItemSource.First();
			Fact("task " + t.Id + ": " + t.Description + ", at " + t.ExecutionLocation.LocationName + " " + t.ExecutionLocation.CustomerInformation.City);
			Fact("today's pdf: " + Pdf(list, "Get Today PDF"));
			Fact("future pdf of the region: " + Pdf(list, "Get Future PDF"));
		}

		/// <summary>Runs the list screen's menu item and reads the PDF file that the program opens: its head and the task ids of its lines.</summary>
		private static string Pdf(MLTasksListViewModel list, string menu)
		{
			var folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Evvirel", "tmp");
			var before = System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, "*.pdf").ToDictionary(f => f, System.IO.File.GetLastWriteTimeUtc) : new System.Collections.Generic.Dictionary<string, System.DateTime>();
			var command = Stack.Last.Menus.First(m => m.Text == menu);
			command.Execute(null);
			string file = null;
			WaitFor(() => System.IO.Directory.Exists(folder) && (file = System.IO.Directory.GetFiles(folder, "*.pdf")
				.FirstOrDefault(f => !before.TryGetValue(f, out var at) || at != System.IO.File.GetLastWriteTimeUtc(f))) != null);
			System.Threading.Thread.Sleep(200);
			var text = System.IO.File.ReadAllText(file);
			return text.Substring(0, 4) + ", " + string.Join(" ", System.Text.RegularExpressions.Regex.Matches(text, @"\(\S+ \S+  (\d+)  ").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
		}

		/// <summary>Opens the active task's overview from the main menu; its page id.</summary>
		private static string OpenActiveTask()
		{
			var shown = Script("addScreen(").Count(s => s.Contains(MLTaskDetailsViewModel.HTML));
			Menu("OpenActiveTaskCommand");
			var page = AddedScreen(MLTaskDetailsViewModel.HTML, shown + 1).Item1;
			WaitFor(() => Stack.Last?.Model is MLTaskDetailsViewModel);
			return page;
		}

		/// <summary>Clicks a command of a page and waits for the screen of the page that it opens; its model.</summary>
		private static T Open<T>(string page, string command, string html) where T : class
		{
			var shown = Script("addScreen(").Count(s => s.Contains(html));
			Click(page, command, command);
			AddedScreen(html, shown + 1);
			WaitFor(() => Stack.Last?.Model is T);
			return (T)(object)Stack.Last.Model;
		}

		/// <summary>Answers the confirmation dialog on top with yes, once the wait indicator is gone.</summary>
		private static void Confirm()
		{
			WaitFor(() => Stack.Dialogs.Count > 0 && XApplication.Instance.GetLastDialogWrapper()?.GetModel() is YesNoCancelDialogVM);
			var dialog = (YesNoCancelDialogVM)XApplication.Instance.GetLastDialogWrapper().GetModel();
			var count = Stack.Dialogs.Count;
			dialog.YesCommand.Execute(null);
			WaitFor(() => Stack.Dialogs.Count < count);
		}

		/// <summary>Runs the task sync as the synchronisation does, and waits for it.</summary>
		private static void Sync()
		{
			MLApplication.MLInstance.MOTModel.TaskModel.Sync(true, null);
		}

		/// <summary>Waits for a temporary file of the program whose name contains the text, written after the time; its content.</summary>
		private static string TempFile(string name, System.DateTime after)
		{
			var folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Evvirel", "tmp");
			string file = null;
			WaitFor(() => System.IO.Directory.Exists(folder) && (file = System.IO.Directory.GetFiles(folder).FirstOrDefault(f => f.Contains(name) && System.IO.File.GetLastWriteTimeUtc(f) >= after)) != null);
			System.Threading.Thread.Sleep(200);
			return System.IO.File.ReadAllText(file);
		}

		private static void Attachments()
		{
			Ready();
			var overview = OpenActiveTask();
			var vm = Open<global::MOT.ViewModel.Attachment.MLAttachmentsViewModel>(overview, "OpenAttachmentsCommand", "/task/Attachments.html");
			Fact("owners: " + string.Join(" | ", vm.AttachmentOwners.Take(3).Select((o, i) => new[] { "task", "customer", "appliance" }[i] + " " + o.Id + " "
				+ (o.Attachments?.Any() == true ? string.Join(" ", o.Attachments.Select(a => a.Name)) : "-"))));
			var start = System.DateTime.UtcNow.AddSeconds(-1);
			vm.ShowAttachmentById(5101, 10007);
			Confirm();
			Fact("viewed checklist.txt: " + TempFile("checklist", start).Split('\n')[0]);

			var added = Script("addScreen(").Count(s => s.Contains("/task/AddAttachmentDetails.html"));
			vm.AddCreatedAttachments(new System.Collections.Generic.List<MAttachment> { AttachmentHelper.Instance.CreateAttachment("note.txt", System.Text.Encoding.UTF8.GetBytes("Fuse replaced")) });
			AddedScreen("/task/AddAttachmentDetails.html", added + 1);
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.Attachment.MLAddAttachmentViewModel);
			var add = (global::MOT.ViewModel.Attachment.MLAddAttachmentViewModel)Stack.Last.Model;
			add.SetAttachmentOwner(1101, 10007);
			Stack.Last.Menus.First(m => m.Text == "Ok").Execute(null);
			WaitFor(() => Stack.Last?.Model == vm);
			MAttachment note = null;
			WaitFor(() =>
			{
				Sync();
				note = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101).Attachments.FirstOrDefault(a => a.Name == "note" && a.Id > 0 && a.ClientQueryStreamCid > 0);
				return note != null;
			});
			Fact("added: " + note.Name + ", synced with server id " + (note.CLIENTQUERYSTREAMHID == "A" + note.Id));
			vm = Open<global::MOT.ViewModel.Attachment.MLAttachmentsViewModel>(OpenActiveTask(), "OpenAttachmentsCommand", "/task/Attachments.html");
			vm.DeleteAttachmentById(note.Id, 10007);
			Confirm();
			WaitFor(() =>
			{
				Sync();
				return MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101).Attachments.All(a => a.Name != "note");
			});
			Fact("deleted: note gone " + MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101).Attachments.Any(a => a.Name == "note"));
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
