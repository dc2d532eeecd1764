using System.Linq;
using AppBase.X.UIX;
using global::EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes;
using MOT.Helpers;
using MOT.ViewModel.Task;
using MOT.ViewModel.TaskList;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The task jobs on the Windows program against the server stand-in: the task lists
	// of the main menu and the jobs on a task. The seed (stubs/Server/Areas/tasks.sql) gives the
	// technician the active task 1101, the planned tasks 1102-1104, the workbasket tasks 1201 and
	// 1202, the closed task 1301, the project task 1401, the pullable tasks 1501 and 1502 and the
	// plannable tasks 1601 and 1602.
	//
	// Each test starts from the seeded tasks (Server.Tasks.Restore, which puts back what commands
	// changed) and leaves them seeded, with the program synchronised, when it is done.
	[Collection(WelveVikProgram.Collection)]
	public class TaskJobsTests : System.IDisposable
	{
		private readonly WelveVikProgram program;

		public TaskJobsTests(WelveVikProgram program)
		{
			this.program = program;
			global::Server.Tasks.Restore(program.Server.Store);
		}

		public void Dispose()
		{
			global::Server.Tasks.Restore(program.Server.Store);
			program.Run(GetType(), nameof(Settle));
		}

		/// <summary>Closes the dialogs and synchronises the tasks where a user is logged in.</summary>
		private static void Settle()
		{
			CloseDialogs();
			if (Screen() != "LoginViewModel" && Screen() != "")
				Sync("TASKLIST", "RESOURCESTATUS", "PROJECTTASKLIST");
		}

		/// <summary>
		/// The technician's work day of today (the time area's calendar 501) runs from an hour ago
		/// to four hours from now and is started (resource status 10, working) until disposed,
		/// when the store's values come back.
		/// </summary>
		private System.IDisposable WorkDayStarted()
		{
			var store = program.Server.Store;
			store.Execute("drop table if exists tasks_test_day");
			store.Execute("create table tasks_test_day as select c.*, s.status as resource_status from time_resource_calendars c, time_resource_status s where c.id = 501 and s.username = 'tech'");
			store.Execute("update time_resource_calendars set begin_time = datetime('now', '-1 hours'), end_time = datetime('now', '+4 hours'), started = 1, ended = 0, "
				+ "first_work_start = datetime('now', '-1 hours') where id = 501");
			store.Execute("update time_resource_status set status = 10 where username = 'tech'");
			return new Undo(() =>
			{
				store.Execute("update time_resource_calendars set (begin_time, end_time, started, ended, first_work_start) = "
					+ "(select begin_time, end_time, started, ended, first_work_start from tasks_test_day) where id = 501");
				store.Execute("update time_resource_status set status = (select resource_status from tasks_test_day) where username = 'tech'");
				store.Execute("drop table tasks_test_day");
			});
		}

		private sealed class Undo : System.IDisposable
		{
			private readonly System.Action undo;
			public Undo(System.Action undo) => this.undo = undo;
			public void Dispose() => undo();
		}

		// M8: the task sync after login stores the technician's tasks (tbtaskstorage); the menu's
		// planned list shows the scheduled ones on /task/TaskList.html.
		[Fact]
		public void PlannedListShowsTheScheduledTasks()
		{
			Assert.Equal(new[]
			{
				"page: True",
				"planned: 1102 1103 1104 1105",
				"stored: 1101:10 1102:30 1103:30 1104:30 1105:30 1201:20 1202:20 1301:40 1401:50",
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
				"notices 2, attachments checklist.txt, required P-100 F-300, instruments Multimeter, visits 2",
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
				"work tasks: 1101 1101 1301",
				"rows: 1101 1101 1301",
				"opened 1301: Door seal of the washing machine replaced, Readonly",
			}, Run(nameof(WorkTasks)));
		}

		// M10: the planning list asks the stand-in for the tasks to plan (plannedTasks, in the order
		// chosen on the page, here by distance) and completes them (QrGetTasksByIds); its menu's
		// today's and future PDFs ask for the technician's list (retrieveSETaskList) and the
		// region's list (retrieveSERegionTaskList), which the program opens as files, one each.
		[Fact]
		public void PlanningListShowsTheTasksToPlanAndItsPdfs()
		{
			Assert.Equal(new[]
			{
				"plannable by distance: 1601 1602",
				"task 1601: Check the heat pump pressure, at Keller AG Winterthur",
				"today's pdf: %PDF, 1101 1102 1401",
				"future pdf of the region: %PDF, 1701 1104",
				"future pdf of the technician: %PDF, 1103 1104",
				"both future pdfs kept: True",
			}, Run(nameof(Planning)));
		}

		// T2: the active task's attachments page lists the attachments of the task and of its
		// customer and appliance; one is viewed (downloaded through pub/queryStream after the
		// user confirms), a file is added to the task (uploaded through pub/queryStream, attached
		// by storeAttachment, and kept in the temporary folder even where that is missing) and
		// shows after the sync with its server id, and is deleted again (deleteAttachment) and gone
		// after the next sync.
		[Fact]
		public void AttachmentsAreViewedAddedAndDeleted()
		{
			Assert.Equal(new[]
			{
				"owners: task 1101 checklist.txt | customer 2001 access.txt | appliance 3001 -",
				"viewed checklist.txt: 1. Check the filter",
				"added: note, synced with server id True, kept True",
				"deleted: note gone False",
			}, Run(nameof(Attachments)));
			Assert.Equal(1L, program.Server.Store.Scalar("select count(*) from attachments where name = 'note' and deleted = 1 and cast(content as text) = 'Fuse replaced'"));
		}

		// T3: the visits page of the closed task shows its visit (/task/TaskVisits.html, from the
		// page store).
		[Fact]
		public void VisitsPageShowsTheTasksVisits()
		{
			Assert.Equal(new[]
			{
				"visits of 1301: Tom Tech 60 min, left True",
			}, Run(nameof(Visits)));
		}

		// T4: the materials page of the active task in work shows the required materials and what
		// an earlier visit used; a material from the van is added as used, one from the material
		// master as missing, one as returned; the status change that follows (On hold, confirmed)
		// sends them inside changeTaskStatus, and the stand-in keeps them (the van's stock is put back after).
		[Fact]
		public void MaterialsUsedMissingAndReturnedAreSentWithTheStatusChange()
		{
			var store = program.Server.Store;
			var tables = new[] { "used_materials", "missing_materials", "returned_materials", "task_status_changes", "task_works" };
			var seeded = tables.ToDictionary(t => t, t => System.Convert.ToInt64(store.Scalar("select coalesce(max(id), 0) from " + t)));
			// In work since half an hour, on its visit (an open task work).
			store.Execute("update tasks set status = 150 where id = 1101");
			store.Execute("insert into task_works (task_id, task_alloc_id, username, trip_started, enter_field, work_started) "
				+ "values (1101, 7101, 'tech', datetime('now', '-1 hours'), datetime('now', '-30 minutes'), datetime('now', '-30 minutes'))");
			store.Execute("drop table if exists tasks_test_stock");
			store.Execute("create table tasks_test_stock as select id, quantity from stock");
			try
			{
				Assert.Equal(new[]
				{
					"F-300: earlier visit (1 PCE used)",
					"F-300: required 1",
					"P-100: required 1",
					"P-100 missing after adding: 1",
					"MAT-1004 used after adding: 2",
					"F-300 returned after adding: 1",
					"on hold: 160",
				}, Run(nameof(Materials)));
				Assert.Equal("used MAT-1004x2, missing P-100x1, returned F-300x1", string.Join(", ", new[] { "used", "missing", "returned" }.Select(kind =>
					kind + " " + Row("select group_concat(m.material_key || 'x' || x.quantity) from " + kind + "_materials x join task_material_master m on m.id = x.material_id "
						+ "where x.task_id = 1101 and x.id > " + seeded[kind + "_materials"]))));
			}
			finally
			{
				foreach (var table in tables)
					store.Execute("delete from " + table + " where id > @id", new { id = seeded[table] });
				store.Execute("update stock set quantity = (select b.quantity from tasks_test_stock b where b.id = stock.id) where id in (select id from tasks_test_stock)");
				store.Execute("drop table tasks_test_stock");
			}
		}

		// M15: the menu's required instruments page (/task/RequiredInstruments.html, from the page
		// store) sums the instruments that the scheduled tasks need, by day (the task sync holds
		// them partially, with their instruments); the active task shows its own on its overview.
		[Fact]
		public void RequiredInstrumentsOfTheScheduledTasks()
		{
			Assert.Equal(new[]
			{
				"page: True, instruments of the scheduled tasks: 2",
				"by day: I-20 Pressure gauge 1, I-30 Leak detector 1",
				"active task's instruments: I-10 Multimeter 1",
			}, Run(nameof(Instruments)));
		}

		// T9 from the workbasket: with no task in progress, the workbasket task's "Start task"
		// (acknowledgeTaskInWorkbasket, confirmed) makes it the active task, out of the workbasket.
		// An inventory count pending on the van (the logistics seed's 8001) holds the start back.
		[Fact]
		public void WorkbasketTaskIsStarted()
		{
			var store = program.Server.Store;
			var count = store.Scalar("select status from inventory_tasks where id = 8001");
			store.Execute("update tasks set status = 80 where id = 1101");
			try
			{
				store.Execute("update inventory_tasks set status = 10 where id = 8001");
				Assert.Equal(new[]
				{
					"inventory count pending: True",
					"start visible: False",
				}, Run(nameof(WorkbasketTaskWhileCounting)));
				store.Execute("update inventory_tasks set status = 30 where id = 8001");
				Assert.Equal(new[]
				{
					"inventory count pending: False",
					"start visible: True",
					"active: 1202 status 110, in workbasket False",
				}, Run(nameof(StartWorkbasketTask)));
			}
			finally
			{
				store.Execute("update inventory_tasks set status = @count where id = 8001", new { count });
			}
			Assert.Equal("110 0 tech", Row("select status || ' ' || in_workbasket || ' ' || username from tasks where id = 1202"));
		}

		// T9 from the planned list: on the started work day, with no task active, a planned task's
		// "Start task" (confirmed) runs the workflow's promote-to-current step
		// (promoteToCurrentTask): the task becomes the active one.
		[Fact]
		public void PlannedTaskIsStartedOnTheWorkDay()
		{
			program.Server.Store.Execute("update tasks set status = 80 where id = 1101");
			using (WorkDayStarted())
				Assert.Equal(new[]
				{
					"work day: 501, in work True",
					"start visible: True",
					"active: 1103 status 130",
				}, Run(nameof(StartPlannedTask)));
			Assert.Equal("130 tech", Row("select status || ' ' || username from tasks where id = 1103"));
			Assert.Equal("1101 80", Row("select id || ' ' || status from tasks where id = 1101"));
		}

		// T10 early acknowledge: on the started work day a planned task of that day (1102, calendar
		// 501) offers "Early Acknowledge" while the active task 1101 is only activated; confirmed,
		// the task is acknowledged (acknowledgeTask) and becomes the active one, 1101 goes back
		// to the planned ones.
		[Fact]
		public void TaskOfTheWorkDayIsAcknowledgedEarly()
		{
			using (WorkDayStarted())
				Assert.Equal(new[]
				{
					"work day: 501, in work True",
					"early acknowledge: True, early activate: False",
					"active: 1102 status 110",
				}, Run(nameof(EarlyAcknowledge)));
			Assert.Equal("110 80", Row("select (select status from tasks where id = 1102) || ' ' || (select status from tasks where id = 1101)"));
		}

		// T10 early activate: before the work day is started (no current calendar, today's 501
		// planned) a planned task of a later day (1103, calendar 502) offers "Early activate";
		// confirmed (earlyActivateTask), it is planned into the technician's work day (not before
		// the day's start) and the program is back on the task list.
		[Fact]
		public void TaskOfALaterDayIsActivatedEarly()
		{
			Assert.Equal(new[]
			{
				"current work day: none, planned 501",
				"early acknowledge: False, early activate: True",
				"back on the list: True",
				"1103 on the work day: 501, not before its start: True",
			}, Run(nameof(EarlyActivate)));
			Assert.Equal("501 80", Row("select calendar_id || ' ' || status from tasks where id = 1103"));
		}

		// M14: the project task list (/task/ProjectTaskList.html, PROJECTTASKLIST) shows the project
		// task allocation 9601 of task 1401; on the started work day its row opens the task's
		// overview and the list's "Accept" (acceptProjectTask) makes it pending start, its "Start"
		// (startProjectTask, no task active) makes the task the active one.
		[Fact]
		public void ProjectTaskIsAcceptedAndStarted()
		{
			program.Server.Store.Execute("update tasks set status = 80 where id = 1101");
			using (WorkDayStarted())
				Assert.Equal(new[]
				{
					"work day: 501, in work True",
					"project tasks: 9601 of 1401 (910)",
					"overview: 1401",
					"accept visible: True, start visible: False",
					"accepted: 920",
					"accept visible: False, start visible: True",
					"active: 1401",
					"project tasks: 9601 of 1401 (930)",
				}, Run(nameof(ProjectTask)));
			Assert.Equal("930", Row("select status from project_task_allocs where id = 9601"));
		}

		// T9 from the pulled list: "Start task" on a pulled task (taskRequestAcknowledgePull)
		// assigns it to the technician and makes it the active task.
		[Fact]
		public void PulledTaskIsStarted()
		{
			program.Server.Store.Execute("update tasks set status = 80 where id = 1101");
			Assert.Equal(new[]
			{
				"start visible: True",
				"active: 1501 status 110",
			}, Run(nameof(StartPulledTask)));
			Assert.Equal("110 tech", Row("select status || ' ' || username from tasks where id = 1501"));
		}

		// T9 first planned: a planned task's "Start first planned task" (acknowledgeTask) makes it
		// the active task.
		[Fact]
		public void FirstPlannedTaskIsStarted()
		{
			program.Server.Store.Execute("update tasks set status = 80 where id = 1101");
			Assert.Equal(new[]
			{
				"start visible: True",
				"active: 1102 status 110",
			}, Run(nameof(StartFirstPlannedTask)));
			Assert.Equal("110", Row("select status from tasks where id = 1102"));
		}

		// T11: a task on hold is reset (resetTask, confirmed); after the sync it is planned again.
		[Fact]
		public void TaskOnHoldIsReset()
		{
			Assert.Equal(new[]
			{
				"reset visible: True",
				"1105 after the sync: status 80",
			}, Run(nameof(ResetTask)));
			Assert.Equal("80 160", Row("select status || ' ' || previous_status from tasks where id = 1105"));
		}

		// T12 appointment booking: the workbasket task on hold offers the slot types it allows, the
		// first (morning) chosen, asks for its free slots (getPlanningAppointments) and books one
		// (setAppointment, confirmed).
		[Fact]
		public void AppointmentIsBookedFromTheOfferedSlots()
		{
			Assert.Equal(new[]
			{
				"slot types: 10 Morning, 20 Afternoon, chosen 10",
				"slots: 1 morning",
				"booked: True, planned at the slot True",
				"back on the task's overview: 2 screens",
			}, Run(nameof(BookAppointment)));
			Assert.Equal("1 1", Row("select appointment_booked || ' ' || booked from tasks t join appointment_slots s on s.task_id = t.id and s.start_dt = t.plan_dt where t.id = 1201"));
		}

		// T12 set appointment: the workbasket task on hold opens the technician's calendar ("Set
		// appointment", /resource/Calendar.html); an hour of tomorrow chosen there opens the
		// appointment's confirmation (/task/TaskAppointment.html) from that hour; with its end
		// entered, Ok books it (setAppointment) and the program is back on the task's overview.
		[Fact]
		public void AppointmentIsSetFromTheCalendar()
		{
			Assert.Equal(new[]
			{
				"calendar: True",
				"confirmation from 10:00",
				"booked: True, planned 10:00 to 11:30",
				"back on the task's overview: True",
			}, Run(nameof(SetAppointment)));
			var day = System.DateTime.Today.AddDays(1);
			Assert.Equal(global::Server.Store.ToStore(day.AddHours(10)) + " " + global::Server.Store.ToStore(day.AddHours(11.5)) + " 1",
				Row("select plan_dt || ' ' || deadline_dt || ' ' || appointment_booked from tasks where id = 1201"));
		}

		// T13 forward: a workbasket task is forwarded to another engineer (QrActiveServiceEngineer,
		// forwardToWb, confirmed) and leaves the workbasket.
		[Fact]
		public void WorkbasketTaskIsForwarded()
		{
			Assert.Equal(new[]
			{
				"engineers: multi sara",
				"workbasket after forwarding: 1201",
			}, Run(nameof(ForwardTask)));
			Assert.Equal("multi", Row("select username from tasks where id = 1202"));
		}

		// T13 take out: a workbasket task is given back to the dispatch (removeFromWb, confirmed)
		// and leaves the workbasket.
		[Fact]
		public void WorkbasketTaskIsTakenOut()
		{
			Assert.Equal(new[]
			{
				"workbasket after taking out: 1202",
			}, Run(nameof(TakeOutTask)));
			Assert.Equal("-", Row("select coalesce(username, '-') from tasks where id = 1201"));
		}

		// T13 split: the active task in work is split to another engineer (splitToWb, confirmed);
		// after the sync the task knows its split brother, which is in that engineer's workbasket.
		[Fact]
		public void TaskInWorkIsSplit()
		{
			program.Server.Store.Execute("update tasks set status = 150 where id = 1101");
			Assert.Equal(new[]
			{
				"split visible: True",
				"split brothers of 1101: 1",
			}, Run(nameof(SplitTask)));
			Assert.Equal("sara 1 160", Row("select username || ' ' || in_workbasket || ' ' || status from tasks where split_from = 1101"));
		}

		// T13 put in: the active task in work is put into the workbasket (putTaskInWorkBasket,
		// confirmed); the workbasket list then shows it and there is no active task.
		[Fact]
		public void TaskInWorkIsPutIntoTheWorkbasket()
		{
			program.Server.Store.Execute("update tasks set status = 150 where id = 1101");
			Assert.Equal(new[]
			{
				"put in visible: True",
				"workbasket: 1101 1201 1202",
				"active after the sync: none",
			}, Run(nameof(PutTaskIntoWorkbasket)));
			Assert.Equal("160 1", Row("select status || ' ' || in_workbasket from tasks where id = 1101"));
		}

		// T18: the active task's ServiceDocs asks the stand-in for the link of the task's
		// appliance (serviceDocsUrlInquire); the technician chooses the QR code, whose dialog
		// (/task/ServiceDocsQR.html) shows the link.
		[Fact]
		public void ServiceDocsAreAskedForTheTasksAppliance()
		{
			Assert.Equal(new[]
			{
				"question: Yes / No",
				"link: https://servicedocs.example.org/docs/WM800?country=GB&lang=en_GB",
			}, Run(nameof(ServiceDocs)));
			Assert.Equal(1L, program.Server.Store.Scalar("select count(*) from task_events where task_id = 1101 and action = 'serviceDocsUrlInquire'"));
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
		/// are shown: the screen stack has not changed for a second; then the tasks are synchronised.
		/// </summary>
		private static void Ready()
		{
			// As the technician (another area's tests may have left another user logged in).
			if (Screen() != "" && Screen() != "LoginViewModel" && MLApplication.MLInstance.ResourceModel.UserInfo?.Username != "tech")
				AtLoginScreen();
			LoggedIn();
			var last = "";
			var since = System.Diagnostics.Stopwatch.StartNew();
			WaitFor(() =>
			{
				// Messages that the synchronisation shows meanwhile (other areas' data) are closed.
				if (Stack.Dialogs.Count > 0)
					CloseDialogs();
				var now = string.Join(",", Enumerable.Range(0, Stack.Count).Select(i => Stack[i].Model?.GetType().Name));
				if (now != last)
				{
					last = now;
					since.Restart();
				}
				return Screen() != "" && Screen() != "LoginViewModel" && since.ElapsedMilliseconds > 1000
				       && Script("setWaitVisible(").LastOrDefault() != "setWaitVisible(true)";
			}, 120);
			CloseDialogs();
			Sync();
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
			Call(LastScreen(MLTasksListViewModel.Html), "bindKoObservable", "task" + taskId, "SetSelectedTaskById(" + taskId + ")");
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
			WaitFor(() => list.ItemsSource.SelectMany(g => g.TaskInfos).Count() >= 2);
			Fact("rows: " + Ids(list.ItemsSource.SelectMany(g => g.TaskInfos).Select(t => t.Id)));
			var vm = OpenTask(list, 1301);
			Fact("opened 1301: " + vm.MTask.Description + ", " + Overview(vm));
		}

		private static void Planning()
		{
			Ready();
			var list = OpenList("OpenPlannableTaskListCommand");
			var page = LastScreen(MLTasksListViewModel.Html);
			Enter(page, "sorting", "SortingSelected", "DISTANCE");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			Fact("plannable by distance: " + string.Join(" ", list.ViewListItemSource.Select(t => t.Id)));
			var t = list.ViewListItemSource.First();
			Fact("task " + t.Id + ": " + t.Description + ", at " + t.ExecutionLocation.LocationName + " " + t.ExecutionLocation.CustomerInformation.City);
			Fact("today's pdf: " + Pdf(list, "Get Today PDF", out _));
			Fact("future pdf of the region: " + Pdf(list, "Get Future PDF", out var region));
			Fact("future pdf of the technician: " + Pdf(list, "Get Future PDF for Resource", out var own));
			Fact("both future pdfs kept: " + (own != region && System.IO.File.Exists(region)));
		}

		/// <summary>Runs the list screen's menu item and reads the PDF file that the program opens: its head and the task ids of its lines.</summary>
		private static string Pdf(MLTasksListViewModel list, string menu, out string file)
		{
			var folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Evvirel", "tmp");
			var before = System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, "*.pdf").ToDictionary(f => f, System.IO.File.GetLastWriteTimeUtc) : new System.Collections.Generic.Dictionary<string, System.DateTime>();
			var command = Stack.Last.Menus.First(m => m.Text == menu);
			command.Execute(null);
			string found = null;
			WaitFor(() => System.IO.Directory.Exists(folder) && (found = System.IO.Directory.GetFiles(folder, "*.pdf")
				.FirstOrDefault(f => !before.TryGetValue(f, out var at) || at != System.IO.File.GetLastWriteTimeUtc(f))) != null);
			System.Threading.Thread.Sleep(200);
			var text = System.IO.File.ReadAllText(file = found);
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

		/// <summary>
		/// Answers the newest open question (a message dialog with a No or Cancel) with yes; message
		/// dialogs that other areas' syncs may show meanwhile are left alone. Its buttons' texts.
		/// </summary>
		private static string Confirm()
		{
			YesNoCancelDialogVM question = null;
			WaitFor(() => (question = Stack.Dialogs.ToList().Select(d => d.Proxy?.WebViewHandler?.ViewModel).OfType<YesNoCancelDialogVM>()
				.LastOrDefault(d => d.NegativeButtonVisible || d.CancelButtonVisible)) != null);
			question.YesCommand.Execute(null);
			WaitFor(() => Stack.Dialogs.ToList().All(d => d.Proxy?.WebViewHandler?.ViewModel != question));
			Settled();
			return question.PositiveButtonText + " / " + question.NegativeButtonText;
		}

		/// <summary>
		/// Synchronises the small reference data (among them the van's pending inventory count,
		/// QrInventoryTask) as the program does in the background.
		/// </summary>
		private static void SyncSmallStuff()
		{
			var done = new System.Threading.ManualResetEvent(false);
			global::EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(new global::EvviRel.AppBase.MEventHandler(null, (ev, result) =>
			{
				global::MOT.Synchronization.SmallStuffStorage.Instance.Sync(true, null);
				return global::EvviRel.AppBase.EventResult.OK(null);
			}, (ev, result) => done.Set()), null);
			if (!done.WaitOne(120000))
				throw new System.TimeoutException("small stuff sync");
			Fact("inventory count pending: " + (global::MOT.Storage.InventoryCountStorage.Instance.ActiveInventoryTask != null));
		}

		/// <summary>Synchronises the keys now (the tasks where none are named) and waits until it is done.</summary>
		private static void Sync(params string[] keys)
		{
			if (keys.Length == 0)
				keys = new[] { "TASKLIST" };
			var done = new System.Threading.ManualResetEvent(false);
			global::EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(new global::EvviRel.AppBase.MEventHandler(null, (ev, result) =>
			{
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(keys);
				return global::EvviRel.AppBase.EventResult.OK(null);
			}, (ev, result) => done.Set()), null);
			if (!done.WaitOne(120000))
				throw new System.TimeoutException("task sync");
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
			// The added file is kept in the temporary folder, which a fresh profile does not have yet.
			var folder = System.IO.Path.GetDirectoryName(MLApplication.MLInstance.Platform.FileSystemService.GetFullTempPath("x"));
			System.IO.Directory.Delete(folder, true);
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
			}, 90);
			Fact("added: " + note.Name + ", synced with server id " + (note.CLIENTQUERYSTREAMHID == "A" + note.Id)
				+ ", kept " + (System.IO.Directory.Exists(folder) && System.IO.Directory.GetFiles(folder).Any(f => f.Contains("note") && System.IO.File.ReadAllText(f) == "Fuse replaced")));
			vm = Open<global::MOT.ViewModel.Attachment.MLAttachmentsViewModel>(OpenActiveTask(), "OpenAttachmentsCommand", "/task/Attachments.html");
			vm.DeleteAttachmentById(note.Id, 10007);
			Confirm();
			WaitFor(() =>
			{
				Sync();
				return MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101).Attachments.All(a => a.Name != "note");
			}, 90);
			Fact("deleted: note gone " + MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101).Attachments.Any(a => a.Name == "note"));
		}

		private static void Visits()
		{
			Ready();
			var list = OpenList("OpenClosedTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 1);
			OpenTask(list, 1301);
			var vm = Open<MLTaskVisitsViewModel>(LastScreen(MLTaskDetailsViewModel.HTML), "OpenTaskVisitsCommand", "/task/TaskVisits.html");
			Fact("visits of 1301: " + string.Join(", ", vm.TaskVisits.Select(v => v.User + " " + v.WorkTime + " min, left " + (v.LeaveField != null))));
		}

		private static void Materials()
		{
			Ready();
			var overview = OpenActiveTask();
			var vm = Open<global::MOT.ViewModel.Task.MLAbstractTaskMaterialsViewModel>(overview, "OpenTaskMaterialsCommand", "/task/logistics/TaskMaterial.html");
			// The program's materials page model is generic over its list (MLTaskMaterialsViewModel<T>).
			var list = (global::MOT.ViewModel.Task.Materials.TaskMaterialsList)vm.GetType().GetProperty("TaskMaterialsList").GetValue(vm);
			var infos = list.TaskMaterialInfoList;
			foreach (var info in infos.OrderBy(i => i.MaterialMaster.MaterialKey).ThenBy(i => i.CurrentVisit))
				Fact(info.MaterialMaster.MaterialKey + (info.CurrentVisit ? ": required " + info.RequiredCount : ": earlier visit " + info.DisplayMessage));
			System.Windows.Input.ICommand Command(string name) => (System.Windows.Input.ICommand)vm.GetType().GetProperty(name).GetValue(vm);
			int Count(string key, System.Func<global::MOT.ViewModel.Task.Materials.TaskMaterialInfo, int> count) =>
				list.TaskMaterialInfoList.Where(i => i.MaterialMaster.MaterialKey == key && i.CurrentVisit).Sum(count);

			UI(() => Command("AddMissingMaterial").Execute(null));
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.Task.MLTaskMaterialsAddMissingViewModel);
			var missing = (global::MOT.ViewModel.Task.MLTaskMaterialsAddMissingViewModel)Stack.Last.Model;
			UI(() => { missing.SearchFilter = "P-100"; missing.SelectMaterial(missing.Materials.FindIndex(m => m.MaterialKey == "P-100")); });
			WaitFor(() => Count("P-100", i => i.MissingCount) > 0 && Stack.Last?.Model == vm);
			Fact("P-100 missing after adding: " + Count("P-100", i => i.MissingCount));

			UI(() => Command("AddUsedMaterial").Execute(null));
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.Task.MLTaskMaterialsAddUsedViewModel);
			var used = (global::MOT.ViewModel.Task.MLTaskMaterialsAddUsedViewModel)Stack.Last.Model;
			UI(() => { used.SearchFilter = "MAT-1004"; used.UpdateFilteredResult(); });
			WaitFor(() => used.UnusedMaterials != null && used.UnusedMaterials.Count == 1);
			UI(() => { used.SetSelectedUnusedMaterialId(used.UnusedMaterials[0].Id); used.Quantity = 2; });
			var ok = (global::EvviRel.AppBase.Gui.MMenuCommand)typeof(global::MOT.ViewModel.Task.MLTaskMaterialsAddUsedViewModel)
				.GetField("_okCommand", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(used);
			UI(() => ok.Execute(null));
			WaitFor(() => Count("MAT-1004", i => i.UsedCount) > 0 && Stack.Last?.Model is global::MOT.ViewModel.Task.MLAbstractTaskMaterialsViewModel);
			vm = (global::MOT.ViewModel.Task.MLAbstractTaskMaterialsViewModel)Stack.Last.Model;
			Fact("MAT-1004 used after adding: " + Count("MAT-1004", i => i.UsedCount));

			UI(() => Command("AddReturnedMaterial").Execute(null));
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.Task.MLTaskMaterialsAddReturnedViewModel);
			var returned = (global::MOT.ViewModel.Task.MLTaskMaterialsAddReturnedViewModel)Stack.Last.Model;
			UI(() => { returned.SearchFilter = "F-300"; returned.SelectMaterial(returned.Materials.FindIndex(m => m.MaterialKey == "F-300")); });
			WaitFor(() => Count("F-300", i => i.ReturnedCount) > 0 && Stack.Last?.Model == vm);
			Fact("F-300 returned after adding: " + Count("F-300", i => i.ReturnedCount));

			overview = OpenActiveTask();
			RunMenu(overview, "On hold");
			Confirm();
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101)?.Status == 160, 60);
			Fact("on hold: " + MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101).Status);
			NoDialog();
		}

		/// <summary>Runs the action on the program's UI thread, as a click on its window does.</summary>
		private static void UI(System.Action action)
		{
			System.Windows.Forms.Application.OpenForms.OfType<global::Platform_Win.Controls.DesktopForm>().First().Invoke(action);
		}

		private static void Instruments()
		{
			Ready();
			var shown = Script("addScreen(").Count(s => s.Contains("/task/RequiredInstruments.html"));
			Menu("OpenRequiredInstrumentsCommand");
			AddedScreen("/task/RequiredInstruments.html", shown + 1);
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.RequiredInstruments.MLRequiredInstrumentsViewModel);
			var vm = (global::MOT.ViewModel.RequiredInstruments.MLRequiredInstrumentsViewModel)Stack.Last.Model;
			Fact("page: " + !vm.IsSingleTask + ", instruments of the scheduled tasks: " + vm.NumRequiredInstruments);
			Fact("by day: " + string.Join(" | ", vm.RequiredInstruments.Select(g => string.Join(", ", g.Instruments.Select(i => i.ArticleNumber + " " + i.ArticleDesc + " " + i.Qty)))));
			OpenActiveTask();
			var active = ((MLTaskDetailsViewModel)Stack.Last.Model).RequiredInstrumentsViewModel;
			Fact("active task's instruments: " + string.Join(", ", active.RequiredInstruments.SelectMany(g => g.Instruments).Select(i => i.ArticleNumber + " " + i.ArticleDesc + " " + i.Qty)));
		}

		/// <summary>The stand-in's store's answer to the select, as text.</summary>
		private string Row(string sql)
		{
			return System.Convert.ToString(program.Server.Store.Scalar(sql));
		}

		/// <summary>Runs the top screen's menu item of that text through its page, as the desktop's menu does; false where it is not visible.</summary>
		private static bool RunMenu(string page, string text)
		{
			var menus = Stack.Last.Menus;
			var index = menus.FindIndex(m => m.Text == text && m.IsVisible);
			if (index < 0)
				return false;
			Click(page, "menu" + index, "Menus[" + index + "]");
			return true;
		}

		/// <summary>Waits until the task is the program's active task; its status.</summary>
		private static string Active(int taskId)
		{
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask?.Id == taskId, 60);
			return "active: " + taskId + " status " + MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Status;
		}

		private static void WorkbasketTaskWhileCounting()
		{
			Ready();
			SyncSmallStuff();
			var list = OpenList("OpenWorkbasketTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			OpenTask(list, 1202);
			Fact("start visible: " + Stack.Last.Menus.Any(m => m.Text == "Start task" && m.IsVisible));
		}

		private static void StartWorkbasketTask()
		{
			Ready();
			SyncSmallStuff();
			var list = OpenList("OpenWorkbasketTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			OpenTask(list, 1202);
			Fact("start visible: " + RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Start task"));
			Confirm();
			Fact(Active(1202) + ", in workbasket " + MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.InWorkBasket);
		}

		/// <summary>Synchronises the resource status and waits for the started work day 501.</summary>
		private static void WorkDay()
		{
			Sync("RESOURCESTATUS", "TASKLIST");
			var rm = MLApplication.MLInstance.ResourceModel;
			WaitFor(() => rm.CurrentResourceCalendarId == 501 && rm.IsInWork());
			Fact("work day: " + rm.CurrentResourceCalendarId + ", in work " + rm.IsInWork());
		}

		private static void StartPlannedTask()
		{
			Ready();
			WorkDay();
			var list = OpenList("OpenScheduledTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Any(t => t.Id == 1103));
			OpenTask(list, 1103);
			Fact("start visible: " + RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Start task"));
			Confirm();
			Fact(Active(1103));
		}

		private static string EarlyMenus()
		{
			var menus = Stack.Last.Menus;
			return "early acknowledge: " + menus.Any(m => m.Text == "Early Acknowledge" && m.IsVisible)
				+ ", early activate: " + menus.Any(m => m.Text == "Early activate" && m.IsVisible);
		}

		private static void EarlyAcknowledge()
		{
			Ready();
			WorkDay();
			var list = OpenList("OpenScheduledTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Any(t => t.Id == 1102));
			OpenTask(list, 1102);
			Fact(EarlyMenus());
			RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Early Acknowledge");
			Confirm();
			Fact(Active(1102));
		}

		private static void EarlyActivate()
		{
			Ready();
			Sync("RESOURCESTATUS", "TASKLIST");
			var rm = MLApplication.MLInstance.ResourceModel;
			WaitFor(() => rm.CurrentResourceCalendarId == null && rm.PlannedResourceCalendar != null);
			Fact("current work day: " + (rm.CurrentResourceCalendar?.Id.ToString() ?? "none") + ", planned " + rm.PlannedResourceCalendar.Id);
			var list = OpenList("OpenScheduledTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Any(t => t.Id == 1103));
			var task = OpenTask(list, 1103);
			Fact(EarlyMenus());
			RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Early activate");
			Confirm();
			WaitFor(() => Stack.Last?.Model is MLTasksListViewModel);
			Fact("back on the list: " + (Stack.Last.Model is MLTasksListViewModel));
			Sync();
			WaitFor(() => (MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1103) as global::EvveTra.Communication.Datatypes.Task.MWCTaskSe)?.ScheduleInfo?.ResourceCalendar?.Id == 501);
			var schedule = (MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1103) as global::EvveTra.Communication.Datatypes.Task.MWCTaskSe).ScheduleInfo;
			Fact("1103 on the work day: " + schedule.ResourceCalendar.Id + ", not before its start: " + (schedule.ScheduledInterval.StartTime >= rm.PlannedResourceCalendar.Period.StartTime));
		}

		private static string ProjectTasks(global::MOT.ViewModel.ProjectTaskList.ProjectTaskListViewModel vm) =>
			"project tasks: " + string.Join(", ", vm.ProjectTasks.Select(p => p.Id + " of " + p.TaskId + " (" + p.Status + ")"));

		private static void ProjectTask()
		{
			Ready();
			WorkDay();
			Sync("PROJECTTASKLIST");
			var shown = Script("addScreen(").Count(s => s.Contains("/task/ProjectTaskList.html"));
			Menu("OpenProjectTaskListCommand");
			var page = AddedScreen("/task/ProjectTaskList.html", shown + 1).Item1;
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.ProjectTaskList.ProjectTaskListViewModel);
			var vm = (global::MOT.ViewModel.ProjectTaskList.ProjectTaskListViewModel)Stack.Last.Model;
			WaitFor(() => vm.ProjectTasks.Any(p => p.Id == 9601));
			Fact(ProjectTasks(vm));

			Fact("overview: " + SelectProjectTask(page, vm));
			Fact(ProjectMenus());
			// The accept's answer (its new hash) is handled on a thread of its own: a start sent
			// before it arrives has its status overwritten by it, so the user waits for it.
			var hash = MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks.Single(p => p.Id == 9601).Hash;
			RunMenu(page, "Accept");
			Confirm();
			WaitFor(() => MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks.Any(p => p.Id == 9601 && p.Status == 920 && p.Hash != hash));
			Fact("accepted: " + MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks.Single(p => p.Id == 9601).Status);

			SelectProjectTask(page, vm);
			Fact(ProjectMenus());
			RunMenu(page, "Start");
			Confirm();
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask?.Id == 1401, 60);
			Fact("active: " + MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id);
			WaitFor(() => MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks.Any(p => p.Id == 9601 && p.Status == 930));
			string projectTasks = null;
			WaitFor(() => (projectTasks = string.Join(", ", MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks.Select(p => p.Id + " of " + p.TaskId + " (" + p.Status + ")"))) != null);
			Fact("project tasks: " + projectTasks);
		}

		/// <summary>Selects the allocation 9601 on the list's page (its row), waits for the task's overview and goes back to the list.</summary>
		private static int SelectProjectTask(string page, global::MOT.ViewModel.ProjectTaskList.ProjectTaskListViewModel vm)
		{
			var shown = Script("addScreen(").Count(s => s.Contains(MLTaskDetailsViewModel.HTML));
			Call(page, "bindKoObservable", "select" + System.Guid.NewGuid().ToString("N"), "SetSelectedProjectTaskById(9601)");
			AddedScreen(MLTaskDetailsViewModel.HTML, shown + 1);
			WaitFor(() => Stack.Last?.Model is MLTaskDetailsViewModel d && d.MTask?.Id == 1401);
			var overview = ((MLTaskDetailsViewModel)Stack.Last.Model).MTask.Id;
			XApplication.Instance.BackToPreviousScreen();
			WaitFor(() => Stack.Last?.Model == vm);
			return overview;
		}

		private static string ProjectMenus()
		{
			var menus = Stack.Last.Menus;
			return "accept visible: " + menus.Any(m => m.Text == "Accept" && m.IsVisible) + ", start visible: " + menus.Any(m => m.Text == "Start" && m.IsVisible);
		}

		private static void StartPulledTask()
		{
			Ready();
			var list = OpenList("OpenPulledTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			OpenTask(list, 1501);
			Fact("start visible: " + RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Start task"));
			Confirm();
			Fact(Active(1501));
		}

		private static void StartFirstPlannedTask()
		{
			Ready();
			var list = OpenList("OpenScheduledTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Any(t => t.Id == 1102));
			OpenTask(list, 1102);
			Fact("start visible: " + RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Start first planned task"));
			Confirm();
			Fact(Active(1102));
		}

		private static void ResetTask()
		{
			Ready();
			var list = OpenList("OpenScheduledTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Any(t => t.Id == 1105));
			OpenTask(list, 1105);
			Fact("reset visible: " + RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Reset task"));
			Confirm();
			WaitFor(() =>
			{
				Sync();
				return MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1105)?.Status == 80;
			}, 90);
			Fact("1105 after the sync: status " + MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1105).Status);
		}

		private static void BookAppointment()
		{
			Ready();
			var list = OpenList("OpenWorkbasketTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			var task = OpenTask(list, 1201);
			var booking = Script("addScreen(").Count(s => s.Contains("/task/AppointmentBooking.html"));
			RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Appointment booking");
			var page = AddedScreen("/task/AppointmentBooking.html", booking + 1).Item1;
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.TaskAppointment.AppointmentBookingViewModel);
			var vm = (global::MOT.ViewModel.TaskAppointment.AppointmentBookingViewModel)Stack.Last.Model;
			Fact("slot types: " + string.Join(", ", vm.SlotTypes.Select(t => t.Code + " " + t.Text)) + ", chosen " + vm.SlotType);
			RunMenu(page, "Check");
			WaitFor(() => vm.AppointmentSlots.Count > 0);
			Fact("slots: " + vm.AppointmentSlots.Count + " morning");
			var slot = vm.AppointmentSlots[0];
			vm.SelectSlot(slot.StartDt.Value, slot.EndDt.Value, slot.SlotType);
			Confirm();
			WaitFor(() => task.MTask.AppointmentBooked);
			Fact("booked: " + task.MTask.AppointmentBooked + ", planned at the slot " + (task.MTask.PlanDt == slot.StartDt));
			WaitFor(() => Stack.Last?.Model == task);
			Fact("back on the task's overview: " + Stack.Count + " screens");
		}

		private static void SetAppointment()
		{
			Ready();
			var list = OpenList("OpenWorkbasketTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			var task = OpenTask(list, 1201);
			var shown = Script("addScreen(").Count(s => s.Contains("/resource/Calendar.html"));
			RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Set appointment");
			var calendar = AddedScreen("/resource/Calendar.html", shown + 1).Item1;
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.TaskAppointment.SetTaskAppointmentDateSearchViewModel);
			Fact("calendar: " + (Stack.Last.Model is global::MOT.ViewModel.TaskAppointment.SetTaskAppointmentDateSearchViewModel));
			var from = System.DateTime.Today.AddDays(1).AddHours(10);
			shown = Script("addScreen(").Count(s => s.Contains("/task/TaskAppointment.html"));
			Call(calendar, "bindKoObservable", "slot", "OnCalendarSlotSelected(" + from.ToString("yyyy/MM/dd HH:mm") + ")");
			var page = AddedScreen("/task/TaskAppointment.html", shown + 1).Item1;
			WaitFor(() => Stack.Last?.Model is global::MOT.ViewModel.TaskAppointment.TaskAppointmentConfirmationViewModel);
			var vm = (global::MOT.ViewModel.TaskAppointment.TaskAppointmentConfirmationViewModel)Stack.Last.Model;
			Fact("confirmation from " + vm.TimeAppointmentFrom?.ToString("HH:mm"));
			Enter(page, "to", "TimeAppointmentTo", "11:30");
			WaitFor(() => vm.TimeAppointmentTo != null);
			RunMenu(page, "Ok");
			WaitFor(() => task.MTask.AppointmentBooked && task.MTask.PlanDt == from);
			Fact("booked: " + task.MTask.AppointmentBooked + ", planned " + task.MTask.PlanDt?.ToString("HH:mm") + " to " + task.MTask.DeadlineDt?.ToString("HH:mm"));
			WaitFor(() => Stack.Last?.Model == task);
			Fact("back on the task's overview: " + (Stack.Last.Model == task));
		}

		private static void ForwardTask()
		{
			Ready();
			var list = OpenList("OpenWorkbasketTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			OpenTask(list, 1202);
			var forward = Script("addScreen(").Count(s => s.Contains("/task/ForwardSplitTask.html"));
			RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Forward");
			var page = AddedScreen("/task/ForwardSplitTask.html", forward + 1).Item1;
			WaitFor(() => Stack.Last?.Model is ForwardTaskViewModel);
			var vm = (ForwardTaskViewModel)Stack.Last.Model;
			Call(page, "bindKoObservable", "ready", "OnKoBindingDone(undefined)");
			WaitFor(() => vm.Resources.Count > 0);
			Fact("engineers: " + string.Join(" ", vm.Resources.Select(r => r.UserName).OrderBy(u => u)));
			Call(page, "bindKoObservable", "select", "SelectResource(multi)");
			Confirm();
			WaitFor(() => list.ViewListItemSource.All(t => t.Id != 1202));
			Fact("workbasket after forwarding: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
		}

		private static void TakeOutTask()
		{
			Ready();
			var list = OpenList("OpenWorkbasketTaskListCommand");
			WaitFor(() => list.ViewListItemSource.Count >= 2);
			OpenTask(list, 1201);
			RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Return Task");
			Confirm();
			WaitFor(() => list.ViewListItemSource.All(t => t.Id != 1201));
			Fact("workbasket after taking out: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
		}

		private static void SplitTask()
		{
			Ready();
			OpenActiveTask();
			var split = Script("addScreen(").Count(s => s.Contains("/task/ForwardSplitTask.html"));
			Fact("split visible: " + RunMenu(LastScreen(MLTaskDetailsViewModel.HTML), "Split"));
			var page = AddedScreen("/task/ForwardSplitTask.html", split + 1).Item1;
			WaitFor(() => Stack.Last?.Model is SplitTaskViewModel);
			var vm = (SplitTaskViewModel)Stack.Last.Model;
			Call(page, "bindKoObservable", "ready", "OnKoBindingDone(undefined)");
			WaitFor(() => vm.Resources.Count > 0);
			Call(page, "bindKoObservable", "select", "SelectResource(sara)");
			Confirm();
			CloseDialogs();
			WaitFor(() =>
			{
				Sync();
				return MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101)?.SplittedBrotherIds?.Count > 0;
			}, 90);
			Fact("split brothers of 1101: " + MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(1101).SplittedBrotherIds.Count);
		}

		private static void PutTaskIntoWorkbasket()
		{
			Ready();
			// The store's change (in work) is in the program before the task is put in: a round that
			// brings it meanwhile stores the task again between the put-in's removal of the task
			// and its storing in the workbasket (TasksModel.PutNewTaskInWorkBasket refuses it then).
			Sync();
			var overview = OpenActiveTask();
			var shown = Script("addScreen(").Count(s => s.Contains(MLTasksListViewModel.Html));
			Fact("put in visible: " + RunMenu(overview, "Put in workbasket"));
			Confirm();
			AddedScreen(MLTasksListViewModel.Html, shown + 1);
			WaitFor(() => Stack.Last?.Model is MLTasksListViewModel);
			var list = (MLTasksListViewModel)Stack.Last.Model;
			WaitFor(() => list.ViewListItemSource.Any(t => t.Id == 1101));
			Fact("workbasket: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
			WaitFor(() =>
			{
				Sync();
				return MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask == null;
			}, 90);
			Fact("active after the sync: none");
		}

		private static void ServiceDocs()
		{
			Ready();
			var overview = OpenActiveTask();
			RunMenu(overview, "ServiceDocs");
			Fact("question: " + Confirm());
			WaitFor(() => XApplication.Instance.GetLastDialogWrapper()?.GetModel() is global::LordaTia.ViewModel.Task.LordaTiarviceDocsQRWM);
			Fact("link: " + ((global::LordaTia.ViewModel.Task.LordaTiarviceDocsQRWM)XApplication.Instance.GetLastDialogWrapper().GetModel()).Url);
			CloseDialogs();
		}

		private static void PlannedList()
		{
			Ready();
			var list = OpenList("OpenScheduledTaskListCommand");
			Fact("page: " + (Stack.Last.Model == list));
			WaitFor(() => list.ViewListItemSource.Count >= 4);
			Fact("planned: " + Ids(list.ViewListItemSource.Select(t => t.Id)));
			var db = MLApplication.MLInstance.DB;
			Fact("stored: " + string.Join(" ", db.ExecuteQuery<global::MOT.Storage.OM.TBTaskStorageEntry>("select * from tbtaskstorage order by id").Select(e => e.Id + ":" + e.Type)));
		}
	}
}
