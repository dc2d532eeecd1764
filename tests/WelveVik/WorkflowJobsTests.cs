using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvviRel.AppBase.Gui;
using LordaTia;
using MOT;
using MOT.Storage;
using MOT_Win.Winform;
using Platform_Win.Controls;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The jobs of the task's status changes, reports, workflow, trip home, offer and measurement, on
	// the Windows program against the server stand-in (WelveVikProgram). They run as the workflow
	// technician Fiona Flow ('flow') on her task 2101, which each job first puts back into the
	// status it starts from, and log out at the end, so that the other technicians' lists stay as
	// their jobs expect them.
	[Collection(WelveVikProgram.Collection)]
	public class WorkflowJobsTests
	{
		private const int TaskId = 2101;

		private readonly WelveVikProgram program;

		public WorkflowJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// The sync after login brings the form templates that carry the "Mot template" flag
		// (FORM_TEMPLATES, with their screens and fields) and the active rows of the P2C price list
		// (WC-SE-P2CPRICELIST) into the program's local store.
		[Fact]
		public void LoginSyncBringsFormTemplatesAndPriceList()
		{
			Assert.Equal(new[]
			{
				"template 7002: SAFETY_CHECK, version 1, fields EarthTested InsulationTested Remarks",
				"template 7003: CUSTOMER_FEEDBACK, version 1, fields Satisfied Comment",
				"template 7001: missing",
				"price list: 8101 8102 8103 8104 8105",
				"families: Dishwasher, Dryer, Washing machine",
			}, program.Run(GetType(), nameof(TemplatesAndPriceList)));
		}

		// T5: the active service visit goes accept, start trip, in work (2 gasket sets from the van,
		// the service report form filled and signed by the customer), complete and close (the
		// LordaTia workflow closes a completed task by itself); the stand-in keeps each status
		// change, the report with its values and signature, the used material (out of the van) and
		// the visit.
		[Fact]
		public void StatusChangesAcceptTripWorkCompleteClose()
		{
			ResetTask(110, false);
			Assert.Equal(new[]
			{
				"accepted: 130",
				"trip started: 140",
				"in work: 150",
				"used: MAT-1004 x2",
				"report Service report: WorkDone FaultFound Repaired WorkHours",
				"summary: Sign, Edit",
				"signature: Anna Berger",
				"closed: 200",
			}, program.Run(GetType(), nameof(StatusChanges)));
			var store = program.Server.Store;
			Assert.Equal("110>130 130>140 140>150 150>180 180>200",
				string.Join(" ", store.Rows("select current_status || '>' || new_status as s from task_status_changes where task_id = 2101 order by id").Select(r => r["s"])));
			Assert.Equal(new[] { "WorkDone=Foreign body removed from the drain pump", "FaultFound=Drain pump blocked", "Repaired=True", "WorkHours=1.5" },
				store.Rows(@"select v.name || '=' || v.value as v from task_reports r join task_report_values v on v.report_id = r.id
					where r.task_id = 2101 and r.name = 'ServiceReport' and r.signer = 'Anna Berger' and r.signature_points = 30 and v.kind = 'field' order by v.rowid").Select(r => (string)r["v"]));
			Assert.Equal("200 1004x2 stock 18 visits 1", store.Scalar(@"select t.status || ' ' || (select group_concat(material_id || 'x' || quantity) from used_materials where task_id = t.id)
				|| ' stock ' || (select quantity from stock where id = 5201) || ' visits ' || (select count(*) from task_works where task_id = t.id and leave_field is not null) from tasks t where t.id = 2101"));
		}

		private static void TemplatesAndPriceList()
		{
			LoggedIn();
			WaitFor(() => FormTemplateStorage.Instance.Find(7003) != null && LordaTiaApplication.LordaTiaInstance.P2CPriceListManager.GetP2CPriceList().Any(), 60);
			foreach (var id in new long[] { 7002, 7003, 7001 })
			{
				var form = FormTemplateStorage.Instance.Find(id)?.Form;
				Fact("template " + id + ": " + (form == null ? "missing"
					: form.FormName + ", version " + form.VersionId + ", fields " + string.Join(" ", form.Fields().Select(f => f.FieldName))));
			}
			var manager = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager;
			Fact("price list: " + string.Join(" ", manager.GetP2CPriceList().Select(e => e.Id).OrderBy(i => i)));
			Fact("families: " + string.Join(", ", manager.GetP2CProductFamilyList().Select(e => e.Text).OrderBy(t => t)));
		}

		private static void StatusChanges()
		{
			try
			{
				ActiveTask();
				Command("MiAccept");
				Fact("accepted: " + StatusBecomes(130));
				Command("MiStartTrip");
				Fact("trip started: " + StatusBecomes(140));
				BackToTask();
				Command("MiStartWork");
				Fact("in work: " + StatusBecomes(150));
				var task = BackToTask();
				UI(() => task.OpenTaskMaterialsCommand.Execute(null));
				WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.Task.Materials.LordaTiaTaskMaterialsViewModel, 30);
				Command("_addUsedMaterialMC");
				WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Task.MLTaskMaterialsAddUsedViewModel, 30);
				var add = (global::MOT.ViewModel.Task.MLTaskMaterialsAddUsedViewModel)Stack.Last.Model;
				UI(() => { add.SearchFilter = "MAT-1004"; add.UpdateFilteredResult(); });
				WaitFor(() => add.UnusedMaterials != null && add.UnusedMaterials.Count == 1, 30);
				UI(() => { add.SetSelectedUnusedMaterialId(add.UnusedMaterials[0].Id); add.Quantity = 2; });
				Command("_okCommand");
				WaitFor(() => global::MOT.Storage.TaskMaterialsStorage.Instance.GetUsedMaterials(TaskId).Any(), 30);
				var used = global::MOT.Storage.TaskMaterialsStorage.Instance.GetUsedMaterials(TaskId);
				Fact("used: " + string.Join(", ", used.Select(m => m.MaterialMaster?.MaterialKey + " x" + m.Quantity)));
				BackToTask();
				Command("MiComplete");
				var report = FillServiceReport();
				Command("summaryConfirmMI");
				Sign("Anna Berger");
				// Closing follows by itself; where the trip home may start then, the close's report
				// list asks first (Proceed closes).
				WaitFor(() => Status() == 200 || Stack.Last.Model is global::MOT.ViewModel.Report.ChangeTaskStatusReportListViewModel list && list.DestinationStatus == 200, 60);
				if (Status() != 200)
					Command("ProceedCommand");
				Fact("closed: " + StatusBecomes(200, 60));
			}
			finally
			{
				AtLoginScreen();
			}
		}

		/// <summary>The service report that completing opens: its fields filled, confirmed; the summary it shows then.</summary>
		private static global::MOT.ViewModel.Report.FormReport.FormReportViewModel FillServiceReport()
		{
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Report.FormReport.FormReportViewModel, 30);
			var report = (global::MOT.ViewModel.Report.FormReport.FormReportViewModel)Stack.Last.Model;
			Fact("report " + report.ReportTemplate.ReportTitle + ": " + string.Join(" ", report.Fields.Select(f => f.Name)));
			UI(() =>
			{
				report.Fields.Single(f => f.Name == "WorkDone").Value = "Foreign body removed from the drain pump";
				report.Fields.Single(f => f.Name == "FaultFound").Value = "Drain pump blocked";
				report.Fields.Single(f => f.Name == "Repaired").Value = true;
				report.Fields.Single(f => f.Name == "WorkHours").Value = 1.5m;
			});
			Command("confirmMI");
			WaitFor(() => report.summaryConfirmMI.Visible, 30);
			Fact("summary: " + string.Join(", ", report.Menus.Where(m => m.Visible).Select(m => m.Text)));
			return report;
		}

		/// <summary>The signature screen that signing the report opens: the customer's name and a stroke, as the page sends them.</summary>
		private static void Sign(string signer)
		{
			global::MOT.ViewModel.Report.SignatureViewModel signature = null;
			WaitFor(() => (signature = Stack.Last.Model as global::MOT.ViewModel.Report.SignatureViewModel ?? SignatureDialog()) != null, 30);
			UI(() =>
			{
				signature.SignatorName = signer;
				signature.SetSignature(SignaturePoints, true, true);
			});
			Fact("signature: " + signature.SignatorName);
		}

		private static int? Status() => MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(TaskId)?.Status;

		/// <summary>Waits until the program holds the task in that status; answers it.</summary>
		private static int StatusBecomes(int status, int seconds = 30)
		{
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(TaskId)?.Status == status, seconds);
			return status;
		}

		// ---- helpers ---------------------------------------------------------------------------

		/// <summary>The store's task 2101 back in a status, without visits, status changes or reports.</summary>
		private void ResetTask(int status, bool measurementNeeded)
		{
			var store = program.Server.Store;
			store.Execute(@"update tasks set status = @status, previous_status = 80, in_workbasket = 0, closed_dt = null, measurement_needed = @measurementNeeded,
				measurement_exists = 0, charge_measurement = 0, changed = datetime('now') where id = @TaskId", new { status, measurementNeeded, TaskId });
			foreach (var table in new[] { "task_works", "used_materials", "returned_materials", "missing_materials", "task_status_changes", "task_reports", "task_measurements", "p2c_offers",
				"task_events", "task_preordered_materials", "task_machine_blocked" })
				store.Execute("delete from " + table + " where task_id = @TaskId", new { TaskId });
			store.Execute("delete from task_report_values where report_id not in (select id from task_reports)");
			store.Execute("update stock set quantity = 20 where id = 5201");
			store.Execute("update time_resource_status set trip_status = 0 where username = 'flow'");
		}

		/// <summary>Logged in as the workflow technician (logging out whoever else is), at the overview of her active task.</summary>
		private static global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel ActiveTask()
		{
			CloseDialogs();
			if (Screen() != "LoginViewModel" && MLApplication.MLInstance.ResourceModel.UserInfo?.Username != "flow")
				AtLoginScreen();
			// A login of another user than the last one clears the program's data first and stays
			// at the login screen: the login is then given again.
			for (int attempt = 0; attempt < 3 && (Screen() == "" || Screen() == "LoginViewModel"); attempt++)
			{
				CloseDialogs();
				var login = LoginPage();
				Enter(login, "user", "Username", "flow");
				Enter(login, "password", "Password", "secret");
				Click(login, "login", "LoginCommand");
				LoginTests.Settled();
				WaitFor(() => Screen() != "LoginViewModel" || Script("setWaitVisible(").LastOrDefault() == "setWaitVisible(false)", 60);
			}
			WaitFor(() => Screen() != "" && Screen() != "LoginViewModel", 60);
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask?.Id == TaskId, 60);
			System.Threading.Thread.Sleep(3000);
			CloseDialogs();
			Menu("OpenActiveTaskCommand");
			WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel, 30);
			return (global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel)Stack.Last.Model;
		}

		/// <summary>A signature drawn on the page: the points of a stroke as the page sends them.</summary>
		private static readonly string SignaturePoints = "[" + string.Join(",", Enumerable.Range(0, 30).Select(i => "{\"x\":\"" + (10 + i * 5) + "\",\"y\":\"" + (40 + (i % 7) * 3) + "\"}")) + "]";

		/// <summary>The signature view model of the dialog on top, if that is one.</summary>
		private static global::MOT.ViewModel.Report.SignatureViewModel SignatureDialog()
		{
			return global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper()?.GetModel() as global::MOT.ViewModel.Report.SignatureViewModel;
		}

		/// <summary>Back to the task's overview (the screens above it closed as the back button does).</summary>
		private static global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel BackToTask()
		{
			System.Threading.Thread.Sleep(500);
			// Messages of the sync in the background (a query that the stand-in does not know yet ...) are closed.
			CloseDialogs();
			while (!(Stack.Last.Model is global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel))
			{
				var top = Stack.Last.Model;
				UI(() => global::EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen());
				WaitFor(() => Stack.Last.Model != top, 30);
			}
			return (global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel)Stack.Last.Model;
		}

		private static void UI(Action action)
		{
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(action);
		}

		/// <summary>Runs a menu command of the top screen's view model (its field of that name), once it is visible and enabled, as its menu button does.</summary>
		private static void Command(string field)
		{
			var model = Stack.Last.Model;
			MMenuCommand command = null;
			for (var type = model.GetType(); type != null && command == null; type = type.BaseType)
				command = (type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.GetValue(model)
					?? type.GetProperty(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.GetValue(model)) as MMenuCommand;
			WaitFor(() => command.Visible && command.IsEnabled);
			Application.OpenForms.OfType<DesktopForm>().First().Invoke(new Action(() => command.Execute(null)));
		}
	}
}
