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
	// status it starts from, or as the workflow area's other technicians on their seeded tasks of
	// the task types that 2101's lacks, and log out at the end, so that the other technicians'
	// lists stay as their jobs expect them.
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
		// (WC-SE-P2CPRICELIST) into the program's local store, which prices an exchange offer's rows.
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
				"exchange row of 8101 with 10% loyalty: 537.89, with installation 721.89",
			}, program.Run(GetType(), nameof(TemplatesAndPriceList)));
		}

		// T5: the active service visit goes accept, start trip (after a new login: the accepted
		// task's field entry comes with the sync), in work (2 gasket sets from the van, the service
		// report form filled, saved on a suspend back from its summary too, and signed by the
		// customer), complete and close (the LordaTia workflow closes a completed task by itself); the
		// stand-in keeps each status change, the report with its values and signature, the used
		// material (out of the van) and the visit. The workshop repair, whose geolocation is not
		// relevant, is accepted and started at once (in work after a new login too), then completed.
		[Fact]
		public void StatusChangesAcceptTripWorkCompleteClose()
		{
			ResetTask(110, false);
			Assert.Equal(new[]
			{
				"accepted: 130",
				"after a new login: 130",
				"trip started: 140",
				"in work: 150",
				"page /task/logistics/TaskMaterialsAddUsed.html: SetSelectedUnusedMaterialId True",
				"used: MAT-1004 x2",
				"report Service report: WorkDone FaultFound Repaired WorkHours",
				"page /task/report/FormReport.html: FormReadOnly True",
				"summary: Sign, Edit",
				"page /report/FormReportSummary.html: ValueStr True",
				"back at the form, saved on suspend: True",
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
			Assert.Equal(new[] { "asked: Transit to status InWork ?", "accepted and started: 150, work started True", "after a new login: 150, work started True", "completed and closed: 200" },
				program.Run(GetType(), nameof(AcceptAndStart)));
			WaitFor(() => store.Scalar("select 1 from task_status_changes where task_id = 2104 and new_status = 200") != null, 30);
			Assert.Equal("110>130 150>180 180>200, worked 1", store.Scalar(@"select group_concat(s, ' ') || ', worked ' || (select count(*) from task_works where task_id = 2104 and work_started is not null and leave_field is not null)
				from (select current_status || '>' || new_status as s from task_status_changes where task_id = 2104 order by id)"));
		}

		// T6: the service visit in work goes on hold four ways: plainly (with its reason report
		// filled), into the workbasket, with an appointment chosen in the calendar, with a slot of a
		// type the task allows that the server offers (getPlanningAppointments); each through the
		// hold's report list (its reason report optional), the stand-in keeping the hold, its
		// reason, the workbasket, the appointment and the booked slot.
		[Fact]
		public void HoldPlainWorkbasketAppointmentSlot()
		{
			var store = program.Server.Store;
			var facts = new System.Collections.Generic.List<string>();
			foreach (var job in new[] { nameof(HoldPlain), nameof(HoldIntoWorkbasket), nameof(HoldWithAppointment), nameof(HoldWithSlot) })
			{
				ResetTask(150, false);
				facts.AddRange(program.Run(GetType(), job));
				facts.Add("stored: " + store.Scalar(@"select c.current_status || '>' || c.new_status || ' workbasket ' || coalesce(c.into_workbasket, 0)
					|| ' appointment ' || coalesce(strftime('%H:%M', c.appointment_start) || '-' || strftime('%H:%M', c.appointment_end), '-')
					|| ' slot ' || coalesce(strftime('%H:%M', c.slot_start), '-') || ', task ' || t.status || ' ' || t.in_workbasket
					|| ', booked ' || (select count(*) from appointment_slots where task_id = t.id and booked = 1)
					|| ', reason ' || coalesce((select group_concat(v.name || '=' || v.value, ' ') from task_reports r join task_report_values v on v.report_id = r.id
						where r.status_change_id = c.id and r.report_type = 10 and v.name in ('CODE', 'NOTICE')), '-')
					from task_status_changes c join tasks t on t.id = c.task_id where c.task_id = 2101 order by c.id desc limit 1"));
				store.Execute("update appointment_slots set booked = 0 where task_id = 2101");
			}
			Assert.Equal(new[]
			{
				"hold list 150>160: HoldReason",
				"page /task/report/NormalReport.html: SelectedReasonCode True",
				"reasons: 31 Spare part needed, 33 Customer not at home",
				"held: 160",
				"stored: 150>160 workbasket 0 appointment - slot -, task 160 0, booked 0, reason CODE=33 NOTICE=Nobody opened the door",
				"hold list 150>160: HoldReason",
				"held: 160",
				"stored: 150>160 workbasket 1 appointment - slot -, task 160 1, booked 0, reason -",
				"hold list 150>160: HoldReason",
				"appointment: 09:30-11:00",
				"held: 160",
				"stored: 150>160 workbasket 0 appointment 09:30-11:00 slot -, task 160 0, booked 0, reason -",
				"hold list 150>160: HoldReason",
				"page /task/AppointmentBooking.html: SelectSlot True",
				"slot types: 10 Morning, chosen 10",
				"slots: 08:00-10:00, 13:00-15:00",
				"held: 160",
				"stored: 150>160 workbasket 0 appointment - slot 08:00, task 160 0, booked 1, reason -",
			}, facts);
		}

		// T8: from the hold's report list the technician pre-orders material: asked whether the
		// machine is blocked (yes: machineBlockedUpdate), the preorder screen lists the task's
		// earlier preorder (QrWcPreorderingMaterials), a material found in the material master is
		// added with its quantity and sent (createPreorderingMaterial); the stand-in keeps both.
		[Fact]
		public void HoldListPreordersMaterialMachineBlocked()
		{
			var store = program.Server.Store;
			ResetTask(150, false);
			store.Execute("insert into task_preordered_materials (task_id, material_id, quantity, status, username, created) values (2101, 1007, 1, 10, 'flow', datetime('now', '-1 day'))");
			Assert.Equal(new[]
			{
				"asked: Is the machine blocked?",
				"page /logistics/purchaseOrders/PreorderingMaterial.html: RemoveLine True",
				"earlier: MAT-1007 x1 (10) by P-1004",
				"to order: MAT-1004 x3",
			}, program.Run(GetType(), nameof(Preorder)));
			WaitFor(() => (long)store.Scalar("select count(*) from task_preordered_materials where task_id = 2101") == 2, 30);
			Assert.Equal("1007x1 1004x3", string.Join(" ", store.Rows("select material_id || 'x' || quantity as m from task_preordered_materials where task_id = 2101 order by id").Select(r => r["m"])));
			WaitFor(() => store.Scalar("select blocked from task_machine_blocked where task_id = 2101") != null, 30);
			Assert.Equal("1 flow", store.Scalar("select blocked || ' ' || username from task_machine_blocked where task_id = 2101"));
		}

		// T8: the PDF preview of the hold's report list: the SAR report of Belgium (report type 175,
		// of Sam Sar's service visit with SAR 2103, task type 6) filled (the appliance's data checked, the
		// materials confirmed, costs, billing code, the technical part, compliance, payment) and
		// confirmed, and reopened with its report type and confirmed materials as stored; Preview
		// PDF sends it (sendPreventiveReportWithIds), waits until the server has
		// it (getReportsReady) and opens the PDF that the server makes of the stored report
		// (retrievePDFforTaskReport).
		[Fact]
		public void HoldListPreviewsSarReportPdf()
		{
			var store = program.Server.Store;
			Assert.Equal(new[]
			{
				"hold list 150>160: SarBE",
				"page /task/report/SorBeneluxReport.html: CustomerDescription True",
				"appliance: ok ok ok ok",
				"prices: net 105.00, gross 127.05",
				"filled: 1",
				"reopened: BI, materials confirmed True",
				"page /task/ReportPDFPreview.html: MTask.Hid True",
				"preview: %PDF-1.4, SOLUTION: Pump cleaned: True",
			}, program.Run(GetType(), nameof(PreviewSarPdf)));
			Assert.Equal("sendPreventiveReportWithIds 175 - BI 127.05",
				store.Scalar(@"select r.command || ' ' || r.report_type || ' ' || coalesce(r.status_change_id, '-')
					|| ' ' || (select value from task_report_values where report_id = r.id and name = 'REPORT_TYPE')
					|| ' ' || (select value from task_report_values where report_id = r.id and name = 'INCL')
					from task_reports r where r.task_id = 2103 and exists (select 1 from task_report_values where report_id = r.id and name = 'SOLUTION' and value = 'Pump cleaned')"));
		}

		// T14: the guided diagnosis of Dina Diag's service visit in work 2102 (task type 5: its
		// status changes wait for it). It runs from the task's menu step by step (a decision, a step with a form) to its
		// end, is restarted and run the other way; the in-work report then sends its result inside
		// changeTaskStatus, which the stand-in keeps with the steps the workflow passed.
		[Fact]
		public void GuidedWorkflowRunsAndRestarts()
		{
			Assert.Equal(new[]
			{
				"waiting: Execute network True, Complete False",
				"page /networks/NetworkNode.html: ExecuteDecision True",
				"step CheckPump: Check the drain pump",
				"step PumpBlocked: Is the pump blocked?, decisions Yes, No",
				"step CleanPump: Clean the pump",
				"step SafetyCheck: Safety check, form EarthTested InsulationTested Remarks",
				"finished: Network is finished",
				"done: Execute network False, Complete True",
				"restarted: Execute network True, Complete False",
				"step CheckPump: Check the drain pump",
				"step PumpBlocked: Is the pump blocked?, decisions Yes, No",
				"step ReplacePump: Replace the pump",
				"step SafetyCheck: Safety check, form EarthTested InsulationTested Remarks",
				"finished: Network is finished",
				"in work report sent: 150",
			}, program.Run(GetType(), nameof(GuidedWorkflow)));
			var store = program.Server.Store;
			WaitFor(() => (long)store.Scalar("select count(*) from task_network_results where task_id = 2102") > 0, 30);
			Assert.Equal("150>150 Diagnosis Completed", store.Scalar(@"select c.current_status || '>' || c.new_status || ' ' || n.process_name || ' ' || r.state
				from task_status_changes c join task_network_results r on r.status_change_id = c.id join networks n on n.id = r.network_id where c.task_id = 2102"));
			Assert.Equal("6011 6012 6013 6015 6016 6017", string.Join(" ", store.Rows(@"select distinct node_id from task_network_steps where task_id = 2102 order by node_id").Select(r => r["node_id"])));
		}

		// T16: a P2C offer for the service visit in work: refused while it holds no proposal; with
		// the repair proposal and the appliance's data chosen from the price lists, its totals
		// computed, saved (the stand-in keeps it and answers its PDF, which the program opens), its
		// PDF fetched again, then accepted with the customer's signature; a second offer is
		// rejected. The stand-in keeps each offer with its entries, status and signer.
		[Fact]
		public void P2COfferCreatedAcceptedRejected()
		{
			var store = program.Server.Store;
			ResetTask(150, false);
			var facts = program.Run(GetType(), nameof(OfferAccepted)).ToList();
			facts.Add("stored: " + string.Join(", ", store.Rows(@"select o.status || ' ' || coalesce(o.signer, '-') || ' ' || coalesce(o.signature_points, 0)
				|| ' total ' || (select value from p2c_offer_entries e where e.offer_id = o.id and e.field_name = 'TOTAL_REPAIRCOSTWITHVAT5C') as o
				from p2c_offers o where o.task_id = 2101 order by o.id").Select(r => r["o"])));
			ResetTask(150, false);
			facts.AddRange(program.Run(GetType(), nameof(OfferRejected)));
			facts.Add("stored: " + string.Join(", ", store.Rows("select status || ' ' || activity_text as o from p2c_offers where task_id = 2101 order by id").Select(r => r["o"])));
			var offered = new[]
			{
				"page /task/offer/OfferP2C.html: ShowRepairProposalCommand True",
				"save without a proposal: No repair and exchange proposal",
				"repair: net 259.02, VAT 20.98, gross 280.00",
				"saved: %PDF-1.4, Task 2101: True",
				"commands: Save, Accept Repair, Reject Offer, PDF Offer",
				"fetched: %PDF-1.4, TOTAL_REPAIRCOSTWITHVAT5C: 280.00: True",
			};
			Assert.Equal(offered.Concat(new[]
			{
				"signature: Anna Berger",
				"accepted: status 20, commands: PDF Offer",
				"stored: 0 - 0 total 280.00, 20 Anna Berger 30 total 280.00",
			}).Concat(offered).Concat(new[]
			{
				"rejected: status 40, commands: PDF Offer",
				"stored: 40 rejected by Customer directly to SE",
			}), facts);
		}

		// The offer's checks: a repair proposal with an extra cost but no description of it is
		// refused, and so is one whose caretaker has no name (the customer's contacts are copied
		// from the task, the caretaker's emptied here), without anything sent; with both given
		// the check passes.
		[Fact]
		public void P2COfferCheckRefusesMissingData()
		{
			ResetTask(150, false);
			Assert.Equal(new[]
			{
				"page /task/offer/OfferP2C_GeneralInfo.html: ApplianceColor True",
				"page /task/offer/OfferP2C_ContactInfo.html: CaretakerContactPanel True",
				"page /task/offer/OfferP2C_RepairProposal.html: ExtraCostDescription True",
				"extra cost without description: Missing mandatory field: ExtraCostDescription",
				"caretaker without name: Missing mandatory field: Caretaker Contact",
				"complete: The Offer is valid",
			}, program.Run(GetType(), nameof(OfferChecks)));
			Assert.Equal(0L, program.Server.Store.Scalar("select count(*) from p2c_offers where task_id = 2101"));
		}

		// T17: the safety measurement of a service visit that needs one: the measurement screen
		// reads the appliance's tester configuration (retrieveMatrixInformation); the safety tester
		// (the stand-in on its serial line, the port configured on the device) is found, gives its
		// last measurement, which is confirmed and saved on the task (saveMeasurementTaskAttachment)
		// and then deleted on the tester; the task has its charged measurement; the history shows
		// it (retriveMeasurements).
		[Fact]
		public void MeasurementWithTheSafetyTester()
		{
			ResetTask(150, true);
			Assert.Equal(new[]
			{
				"menu: Measurement",
				"matrix: CFG-WTE8440, cables 5=CFG-F05 20=CFG-F20 35=CFG-F35 1000=CFG-F99",
				"page /task/Measurement/Measurement.html: DoMeasureSafetyTest True",
				"page /task/Measurement/SafetyTestMeasurement.html: StatusMessage True",
				"tester: Successful measurement retrieved, VisualCheckPassed=1 ProtectiveConductor=0.08 Insulation=550 LeakageCurrent=0.12",
				"result: VisualCheckPassed=1 ProtectiveConductor=0.08 Insulation=550 LeakageCurrent=0.12",
				"message: Measure successfully saved",
				"saved: measurement exists True, charged True",
				"tester asked: 12345678REM IDN? 12345678MSE 12345678REM IDN? 12345678MSD",
				"page /task/Measurement/MeasurementHistory.html: MeasurePayload True",
				"history: MEASURE OK SAR1 {\"VisualCheckPassed\": 1, \"ProtectiveConductor\": 0.08, \"Insulation\": 550, \"LeakageCurrent\": 0.12}",
			}, program.Run(GetType(), nameof(Measurement)));
			var store = program.Server.Store;
			Assert.Equal("STATUS=MEASURE OK;SAR_TEXT=SAR1;MEASURE_PAYLOAD={\"VisualCheckPassed\": 1, \"ProtectiveConductor\": 0.08, \"Insulation\": 550, \"LeakageCurrent\": 0.12};REASON_CODE=",
				(string)store.Scalar("select payload from task_measurements where task_id = 2101"));
			Assert.Equal("1 1", store.Scalar("select measurement_exists || ' ' || charge_measurement from tasks where id = 2101"));
		}

		// A measurement that cannot be taken is saved with its reason (NO_MEASURE) and is not
		// charged; a tester that holds no measurement is told as such and nothing is confirmed.
		[Fact]
		public void MeasurementNotTakenIsNotCharged()
		{
			ResetTask(150, true);
			Assert.Equal(new[]
			{
				"empty tester: There is no measurement stored in the apparatus, confirm enabled False",
				"message: Measure successfully saved",
				"saved: measurement exists True, charged False",
			}, program.Run(GetType(), nameof(NoMeasurement)));
			var store = program.Server.Store;
			Assert.Equal("STATUS=NO_MEASURE;SAR_TEXT=SAR4;MEASURE_PAYLOAD=NOT_REACHABLE;REASON_CODE=Appliance not reachable", (string)store.Scalar("select payload from task_measurements where task_id = 2101"));
			Assert.Equal("1 0", store.Scalar("select measurement_exists || ' ' || charge_measurement from tasks where id = 2101"));
		}

		// T15: the trip home starts and ends from the task's menu: the resource is on its trip back
		// home (trip status 20) in between; the stand-in keeps the trip with its start and end and
		// the resource's trip status.
		[Fact]
		public void TripHomeStartsAndEnds()
		{
			ResetTask(150, false);
			program.Server.Store.Execute("delete from trips_home where username = 'flow'");
			Assert.Equal(new[]
			{
				"before: trip status 0, start shown True, end shown False",
				"started: trip status 20, start shown False, end shown True",
				"ended: trip status 0",
			}, program.Run(GetType(), nameof(TripHome)));
			var store = program.Server.Store;
			WaitFor(() => store.Scalar("select ended from trips_home where username = 'flow'") != null, 30);
			Assert.Equal("1 ended, trip status 0", store.Scalar(@"select count(*) || ' ' || case when min(started) <= min(ended) then 'ended' else '?' end
				|| ', trip status ' || (select trip_status from time_resource_status where username = 'flow') from trips_home where username = 'flow'"));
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
			// An exchange proposal's row as the offer adds it (the list's basic and action
			// discounts), with a loyalty discount; its add-ons (recycling, two men, installation)
			// come on top of the price after all discounts.
			var row = new global::LordaTia.ViewModel.OfferP2C.Utility.ExchangeApplianceEntry { Id = 8101, Quantity = 1, BasicDiscount = 5, ActionDiscount = 10, LoyaltyDiscount = 10 };
			Fact("exchange row of 8101 with 10% loyalty: " + row.PriceAfterLoyaltyDiscount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
				+ ", with installation " + row.FinalPriceAfterDiscountWithInstallation.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
		}

		private static void StatusChanges()
		{
			try
			{
				ActiveTask();
				Command("MiAccept");
				Fact("accepted: " + StatusBecomes(130));
				AtLoginScreen();
				ActiveTask();
				Fact("after a new login: " + Status());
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
				Fact(Page("/task/logistics/TaskMaterialsAddUsed.html", "SetSelectedUnusedMaterialId"));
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
				// Back from the summary to the form, which saves the report on a suspend (on Windows
				// the application's exit) as it did before the summary.
				UI(() => global::EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen());
				WaitFor(() => !report.summaryConfirmMI.Visible, 30);
				var suspend = (EventHandler)typeof(Application).GetField("ApplicationExit", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				Fact("back at the form, saved on suspend: " + (suspend?.GetInvocationList().Any(h => h.Target == report) == true));
				// Confirm again after its 200 ms lockout of a second press (MCommand.Execute ignores it).
				System.Threading.Thread.Sleep(250);
				Command("confirmMI");
				WaitFor(() => report.summaryConfirmMI.Visible, 30);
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

		/// <summary>The hold's reason report: a reason of its list chosen, a notice typed, confirmed.</summary>
		private static void HoldPlain() => Hold("MiHold", list =>
		{
			UI(() => list.OnReportRowSelectedByIndex(0));
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Report.NormalReportViewModel, 30);
			var reason = (global::MOT.ViewModel.Report.NormalReportViewModel)Stack.Last.Model;
			Fact(Page("/task/report/NormalReport.html", "SelectedReasonCode"));
			Fact("reasons: " + string.Join(", ", reason.ReasonsList.Select(r => r.Code + " " + r.Text)));
			UI(() => { reason.SelectedReasonCode = "33"; reason.NoticeText = "Nobody opened the door"; });
			Command("confirmMI");
			WaitFor(() => Stack.Last.Model == list && list.ReportRows[0].Context.Report.Status == 1, 30);
		});

		/// <summary>The workshop repair's Accept: its geolocation is not relevant, so its work starts with it; then Complete.</summary>
		private static void AcceptAndStart()
		{
			try
			{
				ActiveTask("shop", 2104);
				Command("MiAccept");
				global::AppBase.X.UIX.YesNoCancelDialogVM question = null;
				WaitFor(() => (question = global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper()?.GetModel() as global::AppBase.X.UIX.YesNoCancelDialogVM) != null, 30);
				Fact("asked: " + question.Message);
				UI(() => question.YesCommand.Execute(null));
				WaitFor(() => Status(2104) == 150);
				Fact("accepted and started: " + Status(2104) + ", work started " + (MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(2104).TimeInfo.WorkStarted != null));
				AtLoginScreen();
				ActiveTask("shop", 2104);
				Fact("after a new login: " + Status(2104) + ", work started " + (MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(2104).TimeInfo.WorkStarted != null));
				Command("MiComplete");
				WaitFor(() => Status(2104) == 200, 60);
				Fact("completed and closed: " + Status(2104));
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static void HoldIntoWorkbasket() => Hold("MiHoldInWorkbasket", list => { });

		/// <summary>The appointment: a day of the calendar (tomorrow 09:30) and its end (11:00) on the confirmation page.</summary>
		private static void HoldWithAppointment() => Hold("MiHoldAndSetAppointment", list =>
		{
			UI(list.OnSetAppointment);
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.TaskAppointment.SetTaskAppointmentDateSearchViewModel, 30);
			var calendar = (global::MOT.ViewModel.TaskAppointment.SetTaskAppointmentDateSearchViewModel)Stack.Last.Model;
			var day = DateTime.Today.AddDays(1);
			UI(() => calendar.OnCalendarSlotSelected(day.AddHours(9.5)));
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Report.SetAppointmentAndOnHoldConfirmationVm, 30);
			var confirmation = (global::MOT.ViewModel.Report.SetAppointmentAndOnHoldConfirmationVm)Stack.Last.Model;
			UI(() => confirmation.TimeAppointmentTo = day.AddHours(11));
			Command("OkCommand");
			WaitFor(() => Stack.Last.Model == list && list.AppointmentInterval.EndTime != null, 30);
			Fact("appointment: " + list.AppointmentInterval.StartTime?.ToString("HH:mm") + "-" + list.AppointmentInterval.EndTime?.ToString("HH:mm"));
		});

		/// <summary>The slot: the booking page offers the slot types that the task allows (the first chosen), asks the server for its slots and books the first.</summary>
		private static void HoldWithSlot() => Hold("MiHoldAndSetAppointmentSlot", list =>
		{
			UI(list.OnAppointmentBooking);
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.TaskAppointment.AppointmentBookingViewModel, 30);
			var booking = (global::MOT.ViewModel.TaskAppointment.AppointmentBookingViewModel)Stack.Last.Model;
			Fact(Page("/task/AppointmentBooking.html", "SelectSlot"));
			Fact("slot types: " + string.Join(", ", booking.SlotTypes.Select(t => t.Code + " " + t.Text)) + ", chosen " + booking.SlotType);
			Command("RequestAppointments");
			WaitFor(() => booking.AppointmentSlots.Count > 0, 30);
			Fact("slots: " + string.Join(", ", booking.AppointmentSlots.Select(a => a.StartDt?.ToString("HH:mm") + "-" + a.EndDt?.ToString("HH:mm"))));
			var slot = booking.AppointmentSlots[0];
			UI(() => booking.SelectSlot(slot.StartDt.Value, slot.EndDt.Value, slot.SlotType));
			WaitFor(() => Stack.Dialogs.Count > 0, 30);
			UI(() => booking.SelectSlotConfirmed(null));
			CloseDialogs();
			WaitFor(() => Stack.Last.Model == list && list.AppointmentSlot.StartDt != null, 30);
		});

		/// <summary>
		/// The task in work goes on hold through a hold command of its overview: the hold's report
		/// list opens (its reason report is optional), the variant does its part, Proceed holds.
		/// </summary>
		private static void Hold(string command, Action<global::MOT.ViewModel.Report.ChangeTaskStatusReportListViewModel> variant)
		{
			try
			{
				ActiveTask();
				Command(command);
				WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Report.ChangeTaskStatusReportListViewModel, 30);
				var list = (global::MOT.ViewModel.Report.ChangeTaskStatusReportListViewModel)Stack.Last.Model;
				Fact("hold list " + list.SourceStatus + ">" + list.DestinationStatus + ": " + string.Join(" ", list.ReportRows.Select(r => r.Context.ReportTemplate.ReportName)));
				variant(list);
				Command("ProceedCommand");
				Fact("held: " + StatusBecomes(160, 60));
				NoDialog();
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static void Preorder()
		{
			try
			{
				ActiveTask();
				Command("MiHold");
				WaitFor(() => Stack.Last.Model is global::LordaTia.Bl.LordaTiaReportListViewModel, 30);
				Command("PreorderMaterialCmd");
				global::AppBase.X.UIX.YesNoCancelDialogVM question = null;
				WaitFor(() => (question = global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper()?.GetModel() as global::AppBase.X.UIX.YesNoCancelDialogVM) != null, 30);
				Fact("asked: " + question.Message);
				UI(() => question.YesCommand.Execute(null));
				WaitFor(() => Stack.Dialogs.Count == 0 && Stack.Last.Model is global::LordaTia.ViewModel.PurchaseOrder.EvveTraMaterialPreorderViewModel, 30);
				var preorder = (global::LordaTia.ViewModel.PurchaseOrder.EvveTraMaterialPreorderViewModel)Stack.Last.Model;
				Fact(Page("/logistics/purchaseOrders/PreorderingMaterial.html", "RemoveLine"));
				WaitFor(() => preorder.PreorderMaterialList.Count > 0, 30);
				Fact("earlier: " + string.Join(", ", preorder.PreorderMaterialList.Select(m => m.materialKey + " x" + m.quantity + " (" + m.status + ") by " + m.personalNr)));
				Command("addMaterial");
				WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.MaterialMasterSearchViewModel, 30);
				var search = (global::MOT.ViewModel.MaterialMasterSearchViewModel)Stack.Last.Model;
				UI(() => { search.Filter = "MAT-1004"; search.ExecuteLocalSearch(); });
				WaitFor(() => search.Materials.Any(m => m.Id == 1004), 30);
				UI(() => search.OnMaterialWithQuantitySelected(1004, 3));
				WaitFor(() => Stack.Last.Model == preorder && preorder.PreorderMaterials.Count == 1, 30);
				Fact("to order: " + string.Join(", ", preorder.PreorderMaterials.Select(m => m.Material.MaterialKey + " x" + m.Quantity)));
				Command("confirmPurchaseOrder");
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static void PreviewSarPdf()
		{
			try
			{
				ActiveTask("sar", 2103);
				Command("MiHold");
				WaitFor(() => Stack.Last.Model is global::LordaTia.Bl.LordaTiaReportListViewModel, 30);
				var list = (global::LordaTia.Bl.LordaTiaReportListViewModel)Stack.Last.Model;
				Fact("hold list " + list.SourceStatus + ">" + list.DestinationStatus + ": " + string.Join(" ", list.ReportRows.Select(r => r.Context.ReportTemplate.ReportName)));
				UI(() => list.OnReportRowSelectedByIndex(0));
				WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.Report.LordaTiaSAR_BeneluxViewModel, 30);
				var sar = (global::LordaTia.ViewModel.Report.LordaTiaSAR_BeneluxViewModel)Stack.Last.Model;
				Fact(Page("/task/report/SorBeneluxReport.html", "CustomerDescription"));
				Fact("appliance: " + sar.ApplianceModelStatus + " " + sar.ApplianceModelNumberStatus + " " + sar.ApplianceSerialNumberStatus + " " + sar.AppliancePurchaseDateStatus);
				UI(() =>
				{
					sar.ReportType.SelectedEntry = "BI";
					sar.ApplianceInfoConfirmed = true;
					sar.MatListConfirmed = true;
					sar.BillingCodes.SelectedEntry = "T1";
					sar.TravelCost.SelectedEntry = "TT1";
					sar.WorkCost.SelectedEntry = "WT1";
					sar.CustomerDescription = "Does not spin";
					sar.ProbableCause = "Drain pump blocked";
					sar.Solution = "Pump cleaned";
					sar.SiriasComponentCode.SelectedEntry = "PUMP";
					sar.SiriasDefectCode.SelectedEntry = "BLOCKED";
					sar.SiriasReclamationCode.SelectedEntry = "NOSPIN";
					sar.Compliants.SelectedEntry = "Y";
					sar.PaymentMethod.SelectedEntry = "C";
				});
				Fact("prices: net " + sar.ReportPrices.TotalWithDiscountAndNetto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
					+ ", gross " + sar.ReportPrices.TotalWithDiscountAndGross.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
				Command("confirmMI");
				WaitFor(() => Stack.Last.Model == list && list.ReportRows[0].Context.Report.Status == 1, 30);
				Fact("filled: " + list.ReportRows[0].Context.Report.Status);
				UI(() => list.OnReportRowSelectedByIndex(0));
				WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.Report.LordaTiaSAR_BeneluxViewModel, 30);
				sar = (global::LordaTia.ViewModel.Report.LordaTiaSAR_BeneluxViewModel)Stack.Last.Model;
				Fact("reopened: " + sar.ReportType.SelectedEntry + ", materials confirmed " + sar.MatListConfirmed);
				UI(() => global::EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen());
				WaitFor(() => Stack.Last.Model == list, 30);
				var since = DateTime.Now.AddSeconds(-1);
				Command("PreviewPDFCmd");
				Fact(Page("/task/ReportPDFPreview.html", "MTask.Hid"));
				Fact("preview: " + Document("*ReportPDF*", since, "SOLUTION: Pump cleaned"));
				WaitFor(() => Stack.Dialogs.Count == 0, 30);
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static void GuidedWorkflow()
		{
			try
			{
				var task = ActiveTask("diag", 2102);
				// The workflow comes with the active task's sync (again after the login's lookup files arrive).
				try { WaitFor(() => task.Menus.Any(m => m.Visible && m.Text == "Execute network"), 60); } catch (TimeoutException) { }
				Fact("waiting: " + Menus(task));
				Command("MiExecuteNetwork");
				WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Networks.NodeViewModel, 30);
				Fact(Page("/networks/NetworkNode.html", "ExecuteDecision"));
				RunWorkflow("Yes");
				task = BackToTask();
				Fact("done: " + Menus(task));
				Command("MiRestartNetwork");
				WaitFor(() => Stack.Dialogs.Count > 0, 30);
				var confirm = (global::AppBase.X.UIX.YesNoCancelDialogVM)global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper().GetModel();
				UI(() => confirm.YesCommand.Execute(null));
				WaitFor(() => task.Menus.Any(m => m.Visible && m.Text == "Execute network") && Stack.Dialogs.Count == 0, 30);
				Fact("restarted: " + Menus(task));
				Command("MiExecuteNetwork");
				RunWorkflow("No");
				BackToTask();
				var sent = DateTime.Now;
				Command("MiInWorkReport");
				WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.LastChangeTaskStatusActionEnd > sent, 60);
				Fact("in work report sent: " + Status(2102));
			}
			finally
			{
				AtLoginScreen();
			}
		}

		/// <summary>The status commands that wait for the workflow: Execute network and Complete shown or not.</summary>
		private static string Menus(global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel task)
		{
			WaitFor(() => Stack.Dialogs.Count == 0, 30);
			System.Threading.Thread.Sleep(500);
			Func<string, bool> shown = text => task.Menus.Any(m => m.Visible && m.Text == text);
			return "Execute network " + shown("Execute network") + ", Complete " + shown("Complete");
		}

		/// <summary>
		/// Runs the workflow that opened as its step pages do: each step's form filled (its
		/// checkboxes ticked) and confirmed, the decision taken by its name, to the end.
		/// </summary>
		private static void RunWorkflow(string decision)
		{
			while (true)
			{
				WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Networks.NodeViewModel || Stack.Dialogs.Count > 0, 30);
				if (Stack.Dialogs.Count > 0)
				{
					Fact("finished: " + (global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper()?.GetModel() as global::AppBase.X.UIX.YesNoCancelDialogVM)?.Message);
					CloseDialogs();
					return;
				}
				var node = (global::MOT.ViewModel.Networks.NodeViewModel)Stack.Last.Model;
				if (node.Node.TypeName != "Start" && node.Node.TypeName != "End")
					Fact("step " + node.Node.Name + ": " + node.Node.LocalizedText
						+ (node.Links.Count > 0 ? ", decisions " + string.Join(", ", node.Links.Select(l => l.Name)) : "")
						+ (node.FormCount > 0 ? ", form " + string.Join(" ", node.UiFormModels.SelectMany(m => m.Form.Fields).Select(f => f.Name)) : ""));
				if (node.Links.Count > 0)
					UI(() => node.ExecuteDecision(decision));
				else
				{
					foreach (var field in node.UiFormModels.SelectMany(m => m.Form.Fields).Where(f => f.FieldType == "Checkbox"))
						UI(() => field.Value = true);
					Command("MiConfirm");
				}
				WaitFor(() => Stack.Last.Model != node || Stack.Dialogs.Count > 0, 30);
			}
		}

		private static void TripHome()
		{
			try
			{
				var task = ActiveTask();
				var resource = MLApplication.MLInstance.ResourceModel;
				Func<string, bool> shown = field => ((MMenuCommand)typeof(global::MOT.ViewModel.Task.MLTaskDetailsViewModel).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(task)).Visible;
				Fact("before: trip status " + resource.TripStatus + ", start shown " + shown("StartTripToHomeCommand") + ", end shown " + shown("EndTripToHomeCommand"));
				Command("StartTripToHomeCommand");
				WaitFor(() => resource.TripStatus == 20 && shown("EndTripToHomeCommand"), 30);
				Fact("started: trip status " + resource.TripStatus + ", start shown " + shown("StartTripToHomeCommand") + ", end shown " + shown("EndTripToHomeCommand"));
				Command("EndTripToHomeCommand");
				WaitFor(() => resource.TripStatus == 0, 30);
				Fact("ended: trip status " + resource.TripStatus);
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static void OfferAccepted() => Offer(offer =>
		{
			Command("AcceptRepairCommand");
			Sign("Anna Berger");
			WaitFor(() => Stack.Last.Model == offer && LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Read(TaskId)?.Status == 20, 30);
			Fact("accepted: status " + LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Read(TaskId).Status + ", commands: " + OfferCommands(offer));
		});

		private static void OfferRejected() => Offer(offer =>
		{
			Command("RejectOfferCommand");
			WaitFor(() => LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Read(TaskId)?.Status == 40 && !offer.RejectOfferCommand.Visible, 30);
			Fact("rejected: status " + LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Read(TaskId).Status + ", commands: " + OfferCommands(offer));
		});

		private static void OfferChecks()
		{
			try
			{
				ActiveTask();
				Command("MiP2COfferCreation");
				WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.OfferP2C.EvveTraP2COfferViewModel, 30);
				var offer = (global::LordaTia.ViewModel.OfferP2C.EvveTraP2COfferViewModel)Stack.Last.Model;
				var caretaker = offer.CaretakerContactPanel.Contact.ContactInformation.LastName;
				// The offer's parts, each a page of its own (the last stays open); the repair
				// proposal's is offered once the offer holds one.
				UI(() => offer.EnableRepairProposal = true);
				foreach (var part in new[] { Tuple.Create(offer.ShowGeneralInfoCommand, "/task/offer/OfferP2C_GeneralInfo.html", "ApplianceColor"),
					Tuple.Create(offer.ShowContactInfoCommand, "/task/offer/OfferP2C_ContactInfo.html", "CaretakerContactPanel"),
					Tuple.Create(offer.ShowRepairProposalCommand, "/task/offer/OfferP2C_RepairProposal.html", "ExtraCostDescription") })
				{
					UI(() => part.Item1.Execute(null));
					Fact(Page(part.Item2, part.Item3));
				}
				UI(() =>
				{
					offer.EnableRepairProposal = true;
					offer.ApplianceColor.SelectedEntry = "STEEL";
					offer.ElectricConnection.SelectedEntry = "FIXED";
					offer.ElectricVoltage.SelectedEntry = "400";
					offer.ElectricNorm.SelectedEntry = "CH55";
					offer.ExtraCostValue = 20m;
				});
				Command("SaveCommand");
				Fact("extra cost without description: " + Dialog());
				UI(() =>
				{
					offer.ExtraCostDescription = "Second technician for the stairs";
					offer.CaretakerContactPanel.Contact.ContactInformation.LastName = "";
				});
				System.Threading.Thread.Sleep(500);
				Command("SaveCommand");
				Fact("caretaker without name: " + Dialog());
				UI(() => offer.CaretakerContactPanel.Contact.ContactInformation.LastName = caretaker);
				Command("CheckConsistency");
				Fact("complete: " + Dialog());
			}
			finally
			{
				AtLoginScreen();
			}
		}

		/// <summary>
		/// The offer screen of the task's menu: saving it empty, then with the repair proposal and
		/// the appliance's data chosen (90 minutes of work), its PDF fetched again; then the
		/// customer's answer.
		/// </summary>
		private static void Offer(Action<global::LordaTia.ViewModel.OfferP2C.EvveTraP2COfferViewModel> answer)
		{
			try
			{
				ActiveTask();
				Command("MiP2COfferCreation");
				WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.OfferP2C.EvveTraP2COfferViewModel, 30);
				var offer = (global::LordaTia.ViewModel.OfferP2C.EvveTraP2COfferViewModel)Stack.Last.Model;
				Fact(Page("/task/offer/OfferP2C.html", "ShowRepairProposalCommand"));
				Command("SaveCommand");
				Fact("save without a proposal: " + Dialog());
				UI(() =>
				{
					offer.EnableRepairProposal = true;
					offer.ApplianceColor.SelectedEntry = "WHITE";
					offer.ElectricConnection.SelectedEntry = "PLUG";
					offer.ElectricVoltage.SelectedEntry = "230";
					offer.ElectricNorm.SelectedEntry = "EURO60";
					offer.WorkMinutesValue = 90;
				});
				Fact("repair: net " + offer.RepairProp.TotNet + ", VAT " + offer.RepairProp.Vatvalue + ", gross " + offer.RepairProp.TotGrossRounded);
				var since = DateTime.Now.AddSeconds(-1);
				// A command pressed again within 200 ms is ignored (MCommand's lockout).
				System.Threading.Thread.Sleep(500);
				Command("SaveCommand");
				Fact("saved: " + Document("*offer-2101-*", since, "Task 2101"));
				WaitFor(() => offer.AcceptRepairCommand.Visible, 30);
				Fact("commands: " + OfferCommands(offer));
				since = DateTime.Now.AddSeconds(-1);
				Command("PDFOfferCommand");
				Fact("fetched: " + Document("*offer-2101-*", since, "TOTAL_REPAIRCOSTWITHVAT5C: 280.00"));
				answer(offer);
			}
			finally
			{
				AtLoginScreen();
			}
		}

		private static string OfferCommands(global::LordaTia.ViewModel.OfferP2C.EvveTraP2COfferViewModel offer)
		{
			return string.Join(", ", new[] { offer.SaveCommand, offer.AcceptRepairCommand, offer.RejectOfferCommand, offer.PDFOfferCommand }.Where(c => c.Visible).Select(c => c.Text));
		}

		/// <summary>
		/// The newest file of the temporary folder that matches the name, written since then (as the
		/// program writes a PDF to open it), and whether it holds the text; the viewer's answer (no
		/// program here opens a PDF) is closed.
		/// </summary>
		private static string Document(string name, DateTime since, string text)
		{
			var folder = System.IO.Path.GetDirectoryName(global::EvviRel.AppBase.MApplication.Instance.Platform.FileSystemService.GetFullTempPath("x"));
			System.IO.FileInfo file = null;
			WaitFor(() => (file = new System.IO.DirectoryInfo(folder).GetFiles(name).Where(f => f.LastWriteTime >= since).OrderBy(f => f.LastWriteTime).LastOrDefault()) != null);
			Dialog();
			var content = System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(file.FullName));
			return content.Substring(0, 8) + ", " + text + ": " + content.Contains(text);
		}

		private const string TesterMeasurement = "{\"VisualCheckPassed\": 1, \"ProtectiveConductor\": 0.08, \"Insulation\": 550, \"LeakageCurrent\": 0.12}";

		private static void Measurement()
		{
			using (var tester = new SafetyTester.SafetyTestApparatus(TesterMeasurement))
			{
				try
				{
					var task = ActiveTask();
					TesterPort(tester.PortName);
					Fact("menu: " + string.Join(", ", task.Menus.Where(m => m.Visible && m.Text == "Measurement").Select(m => m.Text)));
					var measurement = OpenMeasurement();
					Fact("matrix: " + measurement.SpecificConfiguration + ", cables " + string.Join(" ", measurement.FixedCables.ListLOV.Skip(1).Select(e => e.Code + "=" + e.Additionalinfo)));
					Fact(Page("/task/Measurement/Measurement.html", "DoMeasureSafetyTest"));
					var dialog = TesterDialog(measurement);
					Fact(Page("/task/Measurement/SafetyTestMeasurement.html", "StatusMessage"));
					var ok = (MMenuCommand)dialog.GetType().GetField("_okCmd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
					// Confirm is offered as the reading shows, the port closed just after it.
					var driver = dialog.GetType().GetField("_driver", BindingFlags.Instance | BindingFlags.NonPublic);
					WaitFor(() => ok.IsEnabled && driver.GetValue(dialog) == null, 60);
					Fact("tester: " + dialog.GetType().GetProperty("StatusMessage").GetValue(dialog) + ", "
						+ Rows((System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>)dialog.GetType().GetProperty("MeasureResultRows").GetValue(dialog)));
					UI(() => ok.Execute(null));
					WaitFor(() => measurement.MeasureResultRows?.Any() == true && Stack.Dialogs.Count == 0, 30);
					Fact("result: " + Rows(measurement.MeasureResultRows));
					// The result read before saving: the closed port's reader ends with its read
					// timeout (2 s; awaited with a margin for a slow machine); saving reconnects to
					// the tester (to delete the measurement), and a reader still polling would take
					// the new connection's answers (Mono gives the new port the closed one's
					// descriptor).
					System.Threading.Thread.Sleep(5000);
					UI(measurement.SaveMeasure);
					WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel, 30);
					Fact("message: " + Dialog());
					Fact("saved: " + MeasurementFlags());
					WaitFor(() => tester.Requests.Contains("12345678MSD"), 30);
					Fact("tester asked: " + string.Join(" ", tester.Requests));
					measurement = OpenMeasurement();
					Command("_historyCmd");
					WaitFor(() => Stack.Last.Model.GetType().Name == "MeasurementHistory", 30);
					Fact(Page("/task/Measurement/MeasurementHistory.html", "MeasurePayload"));
					var history = (System.Collections.Generic.IEnumerable<global::EvveTra.Communication.Datatypes.Task.MWCMeasurementInfo>)Stack.Last.Model.GetType().GetProperty("Measurements").GetValue(Stack.Last.Model);
					foreach (var entry in history)
						Fact("history: " + entry.Status + " " + entry.SarText + " " + entry.MeasurePayload.Substring(0, entry.MeasurePayload.IndexOf(";REASON_CODE=", StringComparison.Ordinal)));
				}
				finally
				{
					AtLoginScreen();
				}
			}
		}

		private static void NoMeasurement()
		{
			using (var tester = new SafetyTester.SafetyTestApparatus())
			{
				try
				{
					ActiveTask();
					TesterPort(tester.PortName);
					var measurement = OpenMeasurement();
					var dialog = TesterDialog(measurement);
					var ok = (MMenuCommand)dialog.GetType().GetField("_okCmd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
					// The answer shown, the port closed just after it.
					var driver = dialog.GetType().GetField("_driver", BindingFlags.Instance | BindingFlags.NonPublic);
					WaitFor(() => (bool)dialog.GetType().GetProperty("StatusError").GetValue(dialog) && driver.GetValue(dialog) == null, 60);
					Fact("empty tester: " + dialog.GetType().GetProperty("StatusMessage").GetValue(dialog) + ", confirm enabled " + ok.IsEnabled);
					var cancel = (MMenuCommand)dialog.GetType().GetField("_cancelCmd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
					UI(() => cancel.Execute(null));
					WaitFor(() => Stack.Dialogs.Count == 0, 30);
					UI(() =>
					{
						measurement.MeasureAvailable = "N";
						measurement.NoMeasureReason.SelectedEntry = "NOT_REACHABLE";
						measurement.SaveNoMeasure();
					});
					WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel, 30);
					Fact("message: " + Dialog());
					Fact("saved: " + MeasurementFlags());
				}
				finally
				{
					AtLoginScreen();
				}
			}
		}

		/// <summary>The tester's serial port as the device keeps it once the tester was found there.</summary>
		private static void TesterPort(string port)
		{
			var type = typeof(global::LordaTia.ViewModel.Measurements.MeasurementViewModel).Assembly.GetType("LordaTia.ViewModel.Measurements.SerialConfiguration");
			var configuration = Activator.CreateInstance(type, true);
			type.GetProperty("PortNumber").SetValue(configuration, port);
			type.GetProperty("BaudRate").SetValue(configuration, 19200);
			type.GetProperty("DataBits").SetValue(configuration, 8);
			UI(() => global::MOT.Synchronization.SmallStuffStorage.Instance.Store("SafetyTestMeasurementSerialConfiguration", 0, configuration, false));
		}

		/// <summary>The measurement screen of the task's menu.</summary>
		private static global::LordaTia.ViewModel.Measurements.MeasurementViewModel OpenMeasurement()
		{
			Command("MiMeasurement");
			WaitFor(() => Stack.Last.Model is global::LordaTia.ViewModel.Measurements.MeasurementViewModel, 30);
			return (global::LordaTia.ViewModel.Measurements.MeasurementViewModel)Stack.Last.Model;
		}

		/// <summary>The measurement is taken with the safety tester (as the page chooses it): its dialog, asked to measure.</summary>
		private static object TesterDialog(global::LordaTia.ViewModel.Measurements.MeasurementViewModel measurement)
		{
			UI(() =>
			{
				measurement.MeasureAvailable = "Y";
				measurement.ApparatusModel = "ST";
				measurement.DoMeasureSafetyTest();
			});
			object dialog = null;
			WaitFor(() => (dialog = global::EvviRel.AppBase.X.XApplication.Instance.GetLastDialogWrapper()?.GetModel())?.GetType().Name == "SafetyTestApparatusViewModel", 30);
			UI(() => dialog.GetType().GetMethod("DoMeasure").Invoke(dialog, null));
			return dialog;
		}

		private static string Rows(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> rows)
		{
			return string.Join(" ", rows.Select(r => r.Key + "=" + r.Value));
		}

		private static string MeasurementFlags()
		{
			var task = (global::EvveTra.Communication.Datatypes.Task.MWCTaskSe)MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(TaskId);
			return "measurement exists " + task.MeasurementAlreadyExists + ", charged " + task.ChargeMeasurementCost;
		}

		/// <summary>The service report that completing opens: its fields filled, confirmed; the summary it shows then.</summary>
		private static global::MOT.ViewModel.Report.FormReport.FormReportViewModel FillServiceReport()
		{
			WaitFor(() => Stack.Last.Model is global::MOT.ViewModel.Report.FormReport.FormReportViewModel, 30);
			var report = (global::MOT.ViewModel.Report.FormReport.FormReportViewModel)Stack.Last.Model;
			Fact("report " + report.ReportTemplate.ReportTitle + ": " + string.Join(" ", report.Fields.Select(f => f.Name)));
			Fact(Page("/task/report/FormReport.html", "FormReadOnly"));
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
			Fact(Page("/report/FormReportSummary.html", "ValueStr"));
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

		private static int? Status(int taskId = TaskId) => MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId)?.Status;

		/// <summary>Waits until the program holds the task in that status; answers it.</summary>
		private static int StatusBecomes(int status, int seconds = 30)
		{
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(TaskId)?.Status == status, seconds);
			return status;
		}

		/// <summary>
		/// The page of the screen or dialog shown last at that address, as its frame loads it (the
		/// server's page store sends it): whether it holds a binding of its view model.
		/// </summary>
		private static string Page(string page, string binding)
		{
			System.Text.RegularExpressions.Match shown = null;
			WaitFor(() => (shown = Script("").Where(s => (s.StartsWith("addScreen(") || s.StartsWith("showDialog(")) && s.Contains(page))
				.Select(s => System.Text.RegularExpressions.Regex.Match(s, @"^(?:addScreen|showDialog)\('([^']+)','([^']+)'")).LastOrDefault()) != null, 30);
			var html = Browser.LoadFrame(shown.Groups[2].Value + "?page_id=" + shown.Groups[1].Value) ?? "";
			return "page " + page + ": " + binding + " " + html.Contains(binding);
		}

		// ---- helpers ---------------------------------------------------------------------------

		/// <summary>The store's task 2101 back in a status, without visits, status changes or reports.</summary>
		private void ResetTask(int status, bool measurementNeeded)
		{
			var store = program.Server.Store;
			store.Execute(@"update tasks set status = @status, previous_status = 80, in_workbasket = 0, closed_dt = null, measurement_needed = @measurementNeeded,
				measurement_exists = 0, charge_measurement = 0, changed = datetime('now') where id = @TaskId", new { status, measurementNeeded, TaskId });
			foreach (var table in new[] { "task_works", "used_materials", "returned_materials", "missing_materials", "task_status_changes", "task_reports", "task_measurements", "p2c_offers",
				"task_events", "task_preordered_materials", "task_machine_blocked", "task_network_results", "task_network_steps", "task_networks" })
				store.Execute("delete from " + table + " where task_id = @TaskId", new { TaskId });
			store.Execute("delete from task_report_values where report_id not in (select id from task_reports)");
			store.Execute("update stock set quantity = 20 where id = 5201");
			if (status >= 140)
				store.Execute(@"insert into task_works (task_id, task_alloc_id, username, trip_started, enter_field, work_started)
					values (@TaskId, 7201, 'flow', datetime('now', '-40 minutes'), case when @status >= 150 then datetime('now', '-20 minutes') end, case when @status >= 150 then datetime('now', '-20 minutes') end)", new { TaskId, status });
			store.Execute("update time_resource_status set trip_status = 0 where username = 'flow'");
		}

		/// <summary>Logged in as the workflow technician (or another user; logging out whoever else is), at the overview of the active task.</summary>
		private static global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel ActiveTask(string user = "flow", int taskId = TaskId)
		{
			CloseDialogs();
			if (Screen() != "LoginViewModel" && MLApplication.MLInstance.ResourceModel.UserInfo?.Username != user)
				AtLoginScreen();
			// A login of another user than the last one clears the program's data first and stays
			// at the login screen: the login is then given again.
			for (int attempt = 0; attempt < 3 && (Screen() == "" || Screen() == "LoginViewModel"); attempt++)
			{
				CloseDialogs();
				var login = LoginPage();
				Enter(login, "user", "Username", user);
				Enter(login, "password", "Password", "secret");
				Click(login, "login", "LoginCommand");
				Settled();
				try
				{
					WaitFor(() => Screen() != "" && Screen() != "LoginViewModel", 30);
				}
				catch (TimeoutException)
				{
				}
			}
			WaitFor(() => Screen() != "" && Screen() != "LoginViewModel", 60);
			WaitFor(() => MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask?.Id == taskId, 60);
			// No offer of the task kept by an earlier job (the stand-in's are gone too).
			UI(() => LordaTiaApplication.LordaTiaInstance.OfferP2CManager.RemoveTaskOffers(taskId));
			System.Threading.Thread.Sleep(3000);
			CloseDialogs();
			// The overview that the menu opens (after the login the program may show one already).
			var before = Stack.Last.Model;
			Menu("OpenActiveTaskCommand");
			WaitFor(() => Stack.Last.Model != before && Stack.Last.Model is global::LordaTia.ViewModel.Task.LordaTiaTaskDetailsViewModel, 30);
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
