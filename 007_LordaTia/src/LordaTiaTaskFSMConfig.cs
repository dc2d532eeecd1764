/*
 * Defines this variant's task state machine: the task states and the transitions between them.
 * Each transition has a name, a triggering event name and its source and target states. It carries
 * a chain of actions in the order added, and one transition also carries a validation. The chains
 * mostly check reports or material, store work-time flags and send the status change, then finish
 * with navigation, task removal or a forced resync.
 */
using MOT.Bl.TaskFSM;
using MOT.ViewModel;
using LordaTia.Bl;

namespace LordaTia
{
	class LordaTiaTaskFSMConfig : MLTaskFSMConfig
	{
		/// <summary>
		/// Each state pairs a name, which the transitions below use to name their ends, with the
		/// integer value of the matching TaskStatus.
		/// </summary>
		protected TaskFsmState AssignedState = new TaskFsmState("Assigned", TaskStatus.Assigned.ToInt());
		protected TaskFsmState AcknowledgedState = new TaskFsmState("Acknowledged", TaskStatus.Acknowledged.ToInt());
		protected TaskFsmState AcceptedState = new TaskFsmState("Accepted", TaskStatus.Accepted.ToInt());
		protected TaskFsmState ReadyState = new TaskFsmState("Ready", TaskStatus.Ready.ToInt());
		protected TaskFsmState TripStartedState = new TaskFsmState("TripStarted", TaskStatus.TripStarted.ToInt());
		protected TaskFsmState RejectedState = new TaskFsmState("Rejected", TaskStatus.Rejected.ToInt());
		protected TaskFsmState InWorkState = new TaskFsmState("InWork", TaskStatus.InWork.ToInt());
		protected TaskFsmState CompletedState = new TaskFsmState("Completed", TaskStatus.Completed.ToInt());
		protected TaskFsmState ClosedState = new TaskFsmState("Closed", TaskStatus.Closed.ToInt());
		protected TaskFsmState OnHoldState = new TaskFsmState("OnHold", TaskStatus.OnHold.ToInt());
		protected TaskFsmState ParkedState = new TaskFsmState("Parked", TaskStatus.Parked.ToInt());
		protected TaskFsmState ForwardedState = new TaskFsmState("Forwarded", TaskStatus.Forwarded.ToInt());

		protected TaskFsmState AnyState = new TaskFsmState("Any", TaskStatus.Any.ToInt());

		/// <summary>
		/// Adds eleven of the declared states first, then the transitions, which refer to states by
		/// their Name strings.
		/// </summary>
		public override void InitializeTaskFSM(TaskFsm taskFsm)
		{
			//add state
			taskFsm.AddState(AssignedState);
			taskFsm.AddState(AcknowledgedState);
			taskFsm.AddState(RejectedState);
			taskFsm.AddState(AcceptedState);
			taskFsm.AddState(ReadyState);
			taskFsm.AddState(TripStartedState);
			taskFsm.AddState(InWorkState);
			taskFsm.AddState(OnHoldState);
			taskFsm.AddState(CompletedState);
			taskFsm.AddState(ClosedState);
			taskFsm.AddState(ParkedState);

			//add transition
			// Start of a planned task (the planned list's Start task dispatches
			// PromoteToCurrentEvent), as MLTaskFSMConfig holds it.
			taskFsm.AddTransition("Assigned to Accepted", "promoteToCurrent", AssignedState.Name, AcceptedState.Name)
				.AddAction(new PromoteTaskToCurrentAction())
				.AddAction(new ForceResyncAction { Async = false })
				.AddAction(new StoreTaskWorkAction { Preparation = true, Field = true })
				.AddAction(new OpenActiveTaskAction())
				.AddValidation(new PromoteToCurrentTaskValidation());

			// Accepting stores the preparation and field flags and handles task visits made
			// offline before the status change is sent; the report check here shows no confirm
			// message.
			taskFsm.AddTransition("Acknowledged to Accepted", "AcceptTask", AcknowledgedState.Name, AcceptedState.Name)
				.AddAction(new CheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new StoreTaskWorkAction() { Preparation = true, Field = true })
				.AddAction(new LordaTia.Bl.LordaTiaHandleTaskVisitsInOfflineAction())
				.AddAction(new ExecuteChangeTaskStatusAction());

			// AcceptAndStartTask goes straight from Acknowledged to InWork, skipping Accepted, and
			// stores the field and work flags together; the report check keeps its default
			// settings.
			taskFsm.AddTransition("Acknowledged to InWork", "AcceptAndStartTask", AcknowledgedState.Name, InWorkState.Name)
				.AddAction(new CheckReportsAction())
				.AddAction(new StoreTaskWorkAction() { Field = true, Work = true })
				.AddAction(new ExecuteAcceptAndStartWorkAction());

			// Once the trip status is sent, the view is moved back to the task overview.
			taskFsm.AddTransition("Accepted to TripStarted", "StartTrip", AcceptedState.Name, TripStartedState.Name)
				.AddAction(new CheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new StoreTaskWorkAction() { Preparation = false, Trip = true })
				.AddAction(new ExecuteChangeTaskStatusAction())
				.AddAction(new LordaTia.Bl.EvveTraMoveViewBackToTaskOverviewAction());

			// Starting work from Accepted stores Work with Preparation set to false before the
			// status is sent.
			taskFsm.AddTransition("Accepted to InWork", "StartTask", AcceptedState.Name, InWorkState.Name)
				.AddAction(new CheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new StoreTaskWorkAction() { Preparation = false, Work = true })
				.AddAction(new ExecuteChangeTaskStatusAction());

			// Holding during a trip clears the Trip flag, sends the status, removes the task and
			// forces a resync, using this variant's report-check and resync actions.
			taskFsm.AddTransition("TripStarted to OnHold", "HoldTask", TripStartedState.Name, OnHoldState.Name)
				.AddAction(new LordaTiaCheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new StoreTaskWorkAction() { Trip = false })
				.AddAction(new ExecuteChangeTaskStatusAction())
				.AddAction(new RemoveTaskAction())
				.AddAction(new LordaTiaForceResyncAction());

			// Shares the StartTask event with Accepted to InWork and differs only in source state;
			// it ends the trip, starts work, handles offline visits, sends the status and returns
			// to the task overview.
			taskFsm.AddTransition("TripStarted to InWork", "StartTask", TripStartedState.Name, InWorkState.Name)
				.AddAction(new LordaTiaCheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new StoreTaskWorkAction() { Trip = false, Work = true })
				.AddAction(new LordaTia.Bl.LordaTiaHandleTaskVisitsInOfflineAction())
				.AddAction(new ExecuteChangeTaskStatusAction())
				.AddAction(new LordaTia.Bl.EvveTraMoveViewBackToTaskOverviewAction());

			// Holding from work first checks dummy material and lets the report check allow
			// purchase material; used and missing material are sent with the status before the
			// task is removed and resynced.
			taskFsm.AddTransition("InWork to OnHold", "HoldTask", InWorkState.Name, OnHoldState.Name)
			  .AddAction(new LordaTiaCheckDummyMaterialAction())
			  .AddAction(new LordaTiaCheckReportsAction() { AllowPurchaseMaterial = true })
			  .AddAction(new StoreTaskWorkAction() { Field = false, Work = false })
			  .AddAction(new ExecuteChangeTaskStatusAction() { SendUsedMaterial = true, SendMissingdMaterial = true })
			  .AddAction(new RemoveTaskAction())
			  .AddAction(new LordaTiaForceResyncAction());


			// Completing first invalidates reports, then checks dummy and missing material, sends
			// the status with reports preserved and runs the auto-close trigger before the resync.
			taskFsm.AddTransition("InWork to Completed", "CompleteTask", InWorkState.Name, CompletedState.Name)
				.AddAction(new LordaTiaInvalidateReportsAction())
			  .AddAction(new LordaTiaCheckDummyMaterialAction())
				.AddAction(new LordaTiaCheckMissingMaterialAction())
				.AddAction(new LordaTiaCheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new LordaTiaExecuteChangeTaskStatusAction() { PreserveReports = true })
				.AddAction(new LordaTiaAutoCloseTriggerTaskAction())
				.AddAction(new LordaTiaForceResyncAction());

			// A self-transition: the task stays InWork while dummy material and reports are
			// rechecked and the status is sent again with reports preserved.
			taskFsm.AddTransition("InWork to InWork", "InWork", InWorkState.Name, InWorkState.Name)
			  .AddAction(new LordaTiaCheckDummyMaterialAction())
			  .AddAction(new LordaTiaInvalidateReportsAction())
				.AddAction(new LordaTiaCheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new LordaTiaExecuteChangeTaskStatusAction() { PreserveReports = true })
				.AddAction(new LordaTiaForceResyncAction());

			// The source here is InWork; Field, Work and Remote are switched off, and used and
			// missing material are sent with the trip status.
			taskFsm.AddTransition("InWorkRemote to TripStarted", "StartTrip", InWorkState.Name, TripStartedState.Name)
				.AddAction(new CheckReportsAction())
				.AddAction(new StoreTaskWorkAction() { Field = false, Work = false, Remote = false })
				.AddAction(new ExecuteChangeTaskStatusAction() { SendUsedMaterial = true, SendMissingdMaterial = true });

			// Closing runs the auto-close action first, sends used material with the status, then
			// moves the task to the closed tasks, removes its local attachment files and resyncs.
			taskFsm.AddTransition("Completed to Close", "CloseTask", CompletedState.Name, ClosedState.Name)
				.AddAction(new AutoCloseTaskAction())
				.AddAction(new LordaTiaCheckReportsAction() { ShowConfirmMessage = false })
				.AddAction(new LordaTiaExecuteChangeTaskStatusAction() { SendUsedMaterial = true })
				.AddAction(new StoreTaskWorkAction() { Field = false, Work = false })
				.AddAction(new MoveToClosedTaskAction())
				.AddAction(new RemoveLocalTaskAttachmentFilesAction())
				.AddAction(new LordaTiaForceResyncAction());
		}
	}
}
