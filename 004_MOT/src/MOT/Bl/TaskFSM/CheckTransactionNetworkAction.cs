/*
 * Blocks a task status transition while transaction networks for the task, and for each child of a
 * packet, still need handling. Execute skips every check when the context carries the
 * TRANSACTION_NETWORK_CONFIRMED attribute; otherwise ExecuteForTask runs for the task and then for
 * each child. Each check that stops the transition posts a TransactionNetworkVM on the UI thread
 * and throws FSMActionException. The VM callbacks dispatch the original event again for the root
 * task with a cloned context, and only the completion path of the main check sets the attribute.
 */
using System;
using EvviRel.AppBase;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication.Datatypes.Report;
using MOT.Model;
using MOT.ViewModel;
using MOT.ViewModel.Networks.TransactionNetwork;
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
    public class CheckTransactionNetworkAction : TaskFsmAction
    {
        /// <summary>
        /// Context attribute key; when it is present on the dispatched context, Execute returns
        /// before any network check.
        /// </summary>
        public const string TRANSACTION_NETWORK_CONFIRMED = "tnc";

        /// <summary>
        /// When set, networks already started block the transition even if CanProceed would allow
        /// it.
        /// </summary>
        public bool StopOnStartedOptionalNetwork;

        public bool CheckOnlyTransaction;

        public Func<TaskFsmContext, String> BackScreenLogic { get; set; }

        public override void Execute(TaskFsmContext context)
        {
            if (context.GetAttribute(TRANSACTION_NETWORK_CONFIRMED) != null)
            {
                //Already Confirmed
                return;
            }
            MTask task = context.Task;

            ExecuteForTask(context, task);

            // The root task is checked first, so for a packet its own check can stop the
            // transition before any child is checked.
            if (task.IsFather)
            {
                ExecuteForPaket(context);
            }
        }

        public virtual void ExecuteForPaket(TaskFsmContext context)
        {

            foreach(MTask task in context.Task.Children)
            {
                ExecuteForTask(context, task);
            }
        }

        public virtual void ExecuteForTask(TaskFsmContext context, MTask task)
        {
            TaskFsmEvent ev = context.CurrentEvent;            
            int destinationStatus = context.CurrentTransition.NextState.Code;

            // fsmCtx and fsmEv are captured by the callbacks. Each callback dispatches fsmEv for
            // context.Task, the root task, even when task is a child, using a fresh clone of the
            // original context.
            TaskFsmContext fsmCtx = new TaskFsmContext(context);
            TaskFsmEvent fsmEv = fsmCtx.CurrentEvent;
            bool canProceed = TransactionNetworkVM.CanProceed(task, destinationStatus, CheckOnlyTransaction, false);
            if (StopOnStartedOptionalNetwork)
            {
                Action<TaskStatus> onDonePartialNetwork = m =>
                {
                    TaskFsmContext clonedContext = context.Clone();
                    fsmCtx.FSM.DispatchEvent(fsmEv, context.Task, clonedContext);
                };
                Action<int> onIgnorePartialNetwork = m =>
                {
                    TaskFsmContext clonedContext = context.Clone();
                    fsmCtx.FSM.DispatchEvent(fsmEv, context.Task, clonedContext);
                };
                // Neither partial-network callback sets TRANSACTION_NETWORK_CONFIRMED, so the
                // re-dispatched event goes through these checks again.
                bool hasPartial = TransactionNetworkVM.CheckForStartedNetworks(task, destinationStatus, CheckOnlyTransaction);
                if (hasPartial)
                {
                    MLApplication.MLInstance.PostponeExecuteInUI(() => new TransactionNetworkVM(task, destinationStatus, onDonePartialNetwork, onIgnorePartialNetwork, true, false, true), null);
                    throw new Exceptions.FSMActionException(MApplication.Translate("CheckTransactionNetworkAction.StartedNetworksPresent", "Please complete or ignore already started Networks!"), true);
                }
            }

            if (canProceed)
            {
                return;
            }

            Action<TaskStatus> onDone = m =>
            {
                TaskFsmContext clonedContext = context.Clone();
                // Marks the clone so that the re-dispatch passes Execute without repeating the
                // checks.
                clonedContext.SetAttribute(TRANSACTION_NETWORK_CONFIRMED, true);
                TaskFsm fSm = fsmCtx.FSM;
                fSm.DispatchEvent(fsmEv, context.Task, clonedContext);
            };

            MLApplication.MLInstance.PostponeExecuteInUI(() => new TransactionNetworkVM(task, destinationStatus, onDone, null, false, true, false), null);
            throw new Exceptions.FSMActionException(MApplication.Translate("CheckTransactionNetworkAction.NetworksPresent", "Networks are present!"), true, true, MessageType.Warn);


        }
    }
}
