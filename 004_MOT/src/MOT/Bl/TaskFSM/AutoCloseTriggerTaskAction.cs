/*
 * When Fire is set, dispatches a user-confirmed CloseEvent for a task that may auto-close. Execute
 * filters first. A child task stops if it is forwarded or may not close alone within its packet. A
 * father task stops if any child is neither final nor able to make the CloseTask transition to
 * Closed. ExecuteForTask then opens the decision choice when decisions are pending, or dispatches
 * the close unless the trip home is allowed and enabled. OnCloseDone is the completion callback
 * that subclasses may override.
 */
using System.Linq;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.ViewModel;
using MOT.Bl.TaskFSM;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class AutoCloseTriggerTaskAction : TaskFsmAction
    {
        public bool CheckDecision = true;
        /// <summary>
        /// With Fire false, ExecuteForTask neither opens the decision choice nor dispatches the
        /// close, so only the filtering and logging run.
        /// </summary>
        public bool Fire = false;

        protected virtual bool AllowSingleClosureOnPacket(TaskFsmContext context)
        {
            return context.Task.TaskType.AllowSingleClosureOnPacket;
        }

        // closure happens when childrens are in final state, 
        // and permission for close is given to all
        public override void Execute(TaskFsmContext context)
        {
            if (context.Task.IsChild)
            {
                if (ForwardingInfo.IsForwarded(context) || !AllowSingleClosureOnPacket(context))
                    return;
            }
            if(context.Task.IsFather)
            {
                var fsm = MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM;
                // Where is lazy, so this query is evaluated once by Any and again when the log
                // line lists the blocking children.
                var nonClosableChildrenTasks = context.Task.Children.Where(child => !child.Status.ToTaskStatus().IsFinal() && !fsm.ValidateTransition(child, child.Status, MOT.ViewModel.TaskStatus.Closed.ToInt(), "CloseTask").Active);
                if (nonClosableChildrenTasks.Any())
                {
                    Log.Logger.info($"{this}.Execute: Children don't allow autoclose\n{string.Join(" - ", nonClosableChildrenTasks.Select(c => $"[TaskId:'{c.Id}' Status:{c.Status}]"))}");
                    return;
                }
            }
            this.ExecuteForTask(context, context.Task);
        }
        private void ExecuteForTask( TaskFsmContext context, MTask t)
        {
            bool allowTripHome = MOT.Model.ResourceTripStatusHepler.Instance.StartTripToHomeAllowed(t, MOT.ViewModel.TaskStatus.Closed)
            && MLApplication.MLInstance.ReportManager.IsTripToHomeEnabled(MOT.ViewModel.TaskStatus.Closed);

            var decisionNode = context.Task.DecisionNode;
            // True when the node has decisions, false when a node exists without any, and null
            // when there is no node; only true is acted on below.
            bool? hasDecision = decisionNode?.Decisions.IsNullOrEmpty() == false ? true : (decisionNode == null ? null : false);
            if (this.Fire && hasDecision == true && this.CheckDecision)
            {
                Log.Logger.info($"AutoCloseTriggerTaskAction: Skipped (Decision to take!) :{context.Task.AutoCloseIfNoReports} Task: {context.Task.Id} IsFather: {context.Task.IsFather} ");
                MLApplication.MLInstance.MOTModel.TaskModel.OpenDecisionNodeChoice(t, null);
                return;
            }

            // A child reaches this point only if AllowSingleClosureOnPacket passed in Execute, but
            // this test reads the TaskType flag directly, so an override of that method does not
            // change it.
            if (t.IsSimpleTask || t.IsFather || (t.IsChild && t.TaskType.AllowSingleClosureOnPacket))
            {
                // aqui valida se é necessário realizar o trip home
                if (t.AutoCloseIfNoReports && !allowTripHome && this.Fire)
                {
                    // OnCloseDone is passed as the callback for the transition this event
                    // produces.
                    context.FSM.DispatchTaskEvent(new CloseEvent() { UserConfirmed = true }, t, this.OnCloseDone);
                }
            }
        }
        protected virtual void OnCloseDone(TaskFsmTransition obj)
        {
        }
    }
}
