/*
 * Defines the task lifecycle state machine: one TaskFsmState per task status, carrying a name and
 * the status's integer code. It also defines the transitions between them, each bound to an event
 * name with a chain of actions and optional validations. InitializeTaskFSM registers eleven
 * states; Forwarded and Any are declared but not added here. It then adds transitions from
 * assignment and acknowledgement through trip, work, hold and completion to closing. Subclasses
 * can override InitializeTaskFSM to build a different machine.
 */
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel;
using TaskStatus = MOT.ViewModel.TaskStatus;

namespace MOT.Bl.TaskFSM
{
    public class MLTaskFSMConfig
    {
        /// <summary>
        /// These states are static and shared by every instance; the transitions below refer to
        /// them by Name.
        /// </summary>
        public static readonly TaskFsmState AssignedState = new TaskFsmState("Assigned", TaskStatus.Assigned.ToInt());
        public static readonly TaskFsmState AcknowledgedState = new TaskFsmState("Acknowledged", TaskStatus.Acknowledged.ToInt());
        public static readonly TaskFsmState AcceptedState = new TaskFsmState("Accepted", TaskStatus.Accepted.ToInt());
        public static readonly TaskFsmState ReadyState = new TaskFsmState("Ready", TaskStatus.Ready.ToInt());
        public static readonly TaskFsmState TripStartedState = new TaskFsmState("TripStarted", TaskStatus.TripStarted.ToInt());
        public static readonly TaskFsmState RejectedState = new TaskFsmState("Rejected", TaskStatus.Rejected.ToInt());
        public static readonly TaskFsmState InWorkState = new TaskFsmState("InWork", TaskStatus.InWork.ToInt());
        public static readonly TaskFsmState CompletedState = new TaskFsmState("Completed", TaskStatus.Completed.ToInt());
        public static readonly TaskFsmState ClosedState = new TaskFsmState("Closed", TaskStatus.Closed.ToInt());
        public static readonly TaskFsmState OnHoldState = new TaskFsmState("OnHold", TaskStatus.OnHold.ToInt());
        public static readonly TaskFsmState ParkedState = new TaskFsmState("Parked", TaskStatus.Parked.ToInt());
        public static readonly TaskFsmState ForwardedState = new TaskFsmState("Forwarded", TaskStatus.Forwarded.ToInt());
        /// <summary>
        /// AnyState is per instance and protected, so subclasses can use it; it is not registered
        /// here.
        /// </summary>
        protected TaskFsmState AnyState = new TaskFsmState("Any", TaskStatus.Any.ToInt());

        public MLTaskFSMConfig ()
        {
        }

        public virtual void InitializeTaskFSM(TaskFsm taskFsm)
        {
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
            // Forwarded is not registered, so no transition here uses it.
            taskFsm.AddState(ParkedState);

            
            // Promotion from Assigned: the service call comes first, then ForceResyncAction with
            // Async false queues the sync on the back queue, then work times are stored and the
            // active task is opened; PromoteToCurrentTaskValidation guards the transition.
            var promoteToCurrentTransition = taskFsm.AddTransition("Assigned to Accepted", "promoteToCurrent",
                        AssignedState.Name, AcceptedState.Name);
            promoteToCurrentTransition.AddAction(new PromoteTaskToCurrentAction());
            promoteToCurrentTransition.AddAction(new ForceResyncAction { Async = false });
            promoteToCurrentTransition
                .AddAction(new StoreTaskWorkAction { Preparation = true, Field = true })
                .AddAction(new OpenActiveTaskAction())
                .AddValidation(new PromoteToCurrentTaskValidation());

            // Only non-child tasks may accept, because NotAllowedToChilds throws for a child
            // reached directly.
            taskFsm.AddTransition("Acknowledged to Accepted", "AcceptTask", AcknowledgedState.Name, AcceptedState.Name)
                .AddAction(new NotAllowedToChilds())
                .AddAction(new CheckReportsAction())
                .AddAction(new StoreTaskWorkAction { Preparation = true, Field = true })
                .AddAction(new ExecuteChangeTaskStatusAction());

            // Rejection changes status, clears local data and the task, resyncs asynchronously,
            // then forwards the event to children; the validation also bars child tasks.
            taskFsm.AddTransition("Acknowledged to Rejected", "RejectTask", AcknowledgedState.Name, RejectedState.Name)
                .AddAction(new NotAllowedToChilds())
                .AddAction(new CheckReportsAction())
                .AddAction(new ExecuteChangeTaskStatusAction())
                .AddAction(new RemoveLocalTaskData())
                .AddAction(new RemoveTaskAction())
                .AddAction(new ForceResyncAction())
                .AddAction(new ForwardRequestOnlyToChilds())
                .AddValidation(new NotAllowedToChildValidation());

            // Event AcceptAndStartTask leads from Acknowledged to AcceptedState; GPS is
            // non-blocking, so a missing fix does not stop it.
            var acceptAndStartTransaction = taskFsm.AddTransition("Acknowledged to InWork", "AcceptAndStartTask",
                    AcknowledgedState.Name, AcceptedState.Name)
                .AddAction(new CheckReportsAction())
                .AddAction(new GPSPositionTrackAction { Blocking = false });

            acceptAndStartTransaction
                .AddAction(new StoreTaskWorkAction{ Field = true, Work = true })
                .AddAction(new ExecuteAcceptAndStartWorkAction());

            // Starting a trip stores Preparation false and Trip true before the status change.
            taskFsm.AddTransition("Accepted to TripStarted", "StartTrip", AcceptedState.Name, TripStartedState.Name)
                .AddAction(new CheckReportsAction())
                .AddAction(new StoreTaskWorkAction { Preparation = false, Trip = true })
                .AddAction(new ExecuteChangeTaskStatusAction());

            // RemoteStartTask and StartTask both lead from Accepted to InWork; only the remote one
            // sets the Remote flag.
            taskFsm.AddTransition("Accepted to InWorkRemote", "RemoteStartTask", AcceptedState.Name, InWorkState.Name)
                .AddAction(new CheckReportsAction())
                .AddAction(new StoreTaskWorkAction { Preparation = false, Remote = true , Work = true })
                .AddAction(new ExecuteChangeTaskStatusAction());

            // Starting work forwards the event to children after the status change; the
            // validations bar children and check the start conditions from Accepted.
            var startTransition = taskFsm.AddTransition("Accepted to InWork", "StartTask", AcceptedState.Name, InWorkState.Name)
                .AddAction(new CheckReportsAction())
                .AddAction(new GPSPositionTrackAction { Blocking = false });
            startTransition
                .AddAction(new StoreTaskWorkAction { Preparation = false, Work = true })
                .AddAction(new ExecuteChangeTaskStatusAction())
                .AddAction(new ForwardRequestOnlyToChilds())
                .AddValidation(new NotAllowedToChildValidation())
                .AddValidation(new StartWorkFromAcceptedValidation());

            // Same event name StartTask from TripStarted; it stores Trip false and Work true.
            var tripStartedToInWorkTransition = taskFsm.AddTransition("TripStarted to InWork", "StartTask", TripStartedState.Name, InWorkState.Name)
                .AddAction(new CheckReportsAction())
                .AddAction(new GPSPositionTrackAction{Blocking = false});
            tripStartedToInWorkTransition.AddAction(new StoreTaskWorkAction{ Trip = false, Work = true })
            .AddAction(new ExecuteChangeTaskStatusAction());


            // Holding stores work stops before the GPS position is read, sends used and missing
            // material with the status change, then removes local data and the task.
            var holdTransition = taskFsm.AddTransition("InWork to OnHold", "HoldTask", InWorkState.Name, OnHoldState.Name)
                .AddAction(new CheckReportsAction())
                .AddAction(new StoreTaskWorkAction { Field = false, Work = false })
                .AddAction(new GPSPositionTrackAction { Blocking = false });
            holdTransition
                .AddAction(new ExecuteChangeTaskStatusAction { SendUsedMaterial = true, SendMissingdMaterial = true })
                .AddAction(new RemoveLocalTaskData())
                .AddAction(new RemoveTaskAction());


            // Completion fires the auto-close trigger after the status change.
            var completeTransition = taskFsm.AddTransition("InWork to Completed", "CompleteTask", InWorkState.Name, CompletedState.Name)
                .AddAction(new CheckReportsAction())
                .AddAction(new GPSPositionTrackAction { Blocking = false })
                .AddAction(new ExecuteChangeTaskStatusAction());
            completeTransition.AddAction(new AutoCloseTriggerTaskAction { Fire = true });

            // InWork back to TripStarted via StartTrip, clearing the field, work and remote flags
            // and sending material.
            var goOnsiteWorkaction = taskFsm.AddTransition("InWorkRemote to TripStarted", "StartTrip", InWorkState.Name, TripStartedState.Name);
            goOnsiteWorkaction.AddAction(new CheckReportsAction())
            .AddAction(new StoreTaskWorkAction { Field = false, Work = false, Remote = false });
            goOnsiteWorkaction.AddAction(new ExecuteChangeTaskStatusAction { SendUsedMaterial = true, SendMissingdMaterial = true});

            // Closing runs AutoCloseTaskAction first, then sends status with used material and
            // stops work. It then moves the task to the closed list or removes it, deletes local
            // data and attachments, and resyncs asynchronously.
            var closeTransition = taskFsm.AddTransition("Completed to Close", "CloseTask", CompletedState.Name, ClosedState.Name)
                .AddAction(new AutoCloseTaskAction())
                .AddAction(new CheckReportsAction())
                .AddAction(new GPSPositionTrackAction { Blocking = false });
            closeTransition
                .AddAction(new ExecuteChangeTaskStatusAction { SendUsedMaterial = true })
                .AddAction(new StoreTaskWorkAction { Field = false, Work = false })
                .AddAction(new MoveToClosedTaskAction())
                .AddAction(new RemoveLocalTaskData())
                .AddAction(new RemoveLocalTaskAttachmentFilesAction())
                .AddAction(new ForceResyncAction()); 
        }
    }
}
