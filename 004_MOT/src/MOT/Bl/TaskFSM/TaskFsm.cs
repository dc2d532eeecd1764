/*
 * Holds a task state machine: named states with integer codes, each owning transitions keyed by
 * trigger event. Setup registers states with AddState before AddTransition, which looks up both
 * ends by name. DispatchEvent runs an event against a task, now or in the background: it resolves
 * the current state from the task status, picks the transition for the event name, validates it
 * and runs its enabled actions under a process-wide lock. A failed or aborted run rolls back any
 * open database transaction. The Contains, CanHandle and Validate queries answer the same lookups
 * without dispatching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Bl.TaskFSM.Exceptions;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase;
using MOT.Storage;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvviRel.AppBase.Utilities;
using System.Text;
using MOT.Communication.Datatypes.Report;
using EvviRel.AppBase.Utils;
using MOT.Storage.OM;
using MOT.ViewModel;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    public class TaskFsm
    {
        /// <summary>
        /// States are kept by name; each state holds its own transitions.
        /// </summary>
        private readonly List<TaskFsmTransition> _transitions = new List<TaskFsmTransition>();

        Dictionary<string, TaskFsmState> states = new Dictionary<string, TaskFsmState>();

        public string Name { get; set; }

        /// <summary>
        /// Returns null rather than throwing when no state has that name.
        /// </summary>
        public TaskFsmState getState (string name)
        {
            TaskFsmState o;

            if (states.TryGetValue(name, out o))
            {
                return o;
            }

            return null;
        }

        public TaskFsmState getState (int code)
        {
            // Linear scan by code; if two states share a code, whichever the dictionary
            // enumeration reaches first is returned.
            foreach (var s in states.Values)
            {
                if (s.Code == code)
                {
                    return s;
                }
            }

            return null;
        }

        private TaskFsmState GetState(string fsmName, string stateName)
        {
            TaskFsmState state = getState(stateName);

            if (state == null)
            {
                // Unlike getState, this throws DoesNotExistException for an unknown name, which
                // DispatchEventInternal wraps in an FSMException.
                throw new DoesNotExistException("FSMState", "name=" + stateName);
            }
            return state;
        }

        public void AddState(TaskFsmState state)
        {
            // The back-reference is set so a state can reach its owning machine.
            state.Fsm = this;
            // Dictionary.Add throws if a state with the same name is already registered.
            states.Add(state.Name, state);
        }

        public virtual TaskFsmTransition AddTransition(string transitionName, string triggerEvent, string srcStateName, string dstStateName)
        {
            Log.Logger.info("FSM: " + this.Name + "; Transition: " + transitionName + "; Source: " + srcStateName + "; Destination: " + dstStateName + "; Event: " + triggerEvent);
            TaskFsmState srcState = null;
            if (!states.TryGetValue(srcStateName, out srcState))
            {
                // Both states must already be added, so every AddState call has to come before the
                // transitions that use those states.
                throw new DoesNotExistException(typeof(TaskFsmState).FullName, srcStateName);
            }
           
            TaskFsmState dstState = null;
            if (!states.TryGetValue(dstStateName, out dstState))
            {
                throw new DoesNotExistException(typeof(TaskFsmState).FullName, dstStateName);
            }

            // Uniqueness is per source state and trigger event, not per transition name: adding a
            // second transition for event X out of state A throws even if its name and target
            // differ.
            TaskFsmTransition transition = srcState.GetTransitionByTriggerEvent(triggerEvent);
            if (transition != null)
            {
                throw new MOT.Exceptions.AlreadyExistsException(typeof(TaskFsmTransition).FullName, transitionName);
            }

            transition = new TaskFsmTransition(transitionName);
            transition.NextState = dstState;
            transition.TriggerEvent = triggerEvent;
            srcState.AddTransition(transition);

            Log.Logger.info("Transition {0} added", transitionName);

            return transition;
        }

        public string GetCorrespondingStateName(int code)
        {
            return getState(code).Name;
        }

        public int GetCorrespondingInternalStateName(string fsmName, string stateName)
        {
            return GetState(fsmName, stateName).Code;
        }

        /// <summary>
        /// Static, so dispatches on every TaskFsm instance in the process run one at a time.
        /// </summary>
        private static Object fsmTransitionLock = new Object();
        protected void DispatchEventInternal(TaskFsmEvent evt, MTask task, TaskFsmContext context)
        {
            lock (fsmTransitionLock)
            {
                if (context == null)
                {
                    context = new TaskFsmContext(this, task);
                }

                // The context's task, event and transition are swapped in for this dispatch and
                // restored in the finally block, so a nested dispatch sharing the context hands it
                // back unchanged.
                MTask previousTask = context.SetTask(task);
                string fsmName = context.FSM.Name;

                string currentStateName;
                TaskFsmState currentState = null;
                try
                {
                    // The state is found from the task's integer status code, then looked up by
                    // name.
                    currentStateName = context.FSM.GetCorrespondingStateName(context.Task.Status);
                    currentState = GetState(fsmName, currentStateName);
                }
                catch (DoesNotExistException e)
                {
                    throw new FSMException("Unable to find the current state name  for entity " 
                        + context.Task.GetType().FullName 
                        + "\n", e);
                }

                // Find the transition for this event in the current state
                var tran = currentState.GetTransitionByTriggerEvent(evt.Name);

                // No transition for this event from the current state is logged and thrown as
                // FSMNoTransitionException.
                if (tran == null)
                {
                    var noTransitionException = new FSMNoTransitionException(context.Task, currentStateName, evt);
                    Log.Logger.error(noTransitionException.Message);

                    throw noTransitionException;
                }

                // Setup context for FSM transitions
                var fsmEvent = context.CurrentEvent;
                context.CurrentEvent = evt;

                // Keeps the previous transition returned by the setter so the finally block can
                // restore it.
                var transition = context.SetCurrentTransition(tran);

                var transactionCommitSuccessfully = false;
                // A re-dispatched event may still carry Aborted from its earlier dispatch.
                evt.Aborted = false;
                try
                {
                    // Execute the FSM transition actions
                    DoActions(context, tran, evt, task);

                    // An abort from validation returns here with the commit flag still false, so
                    // the finally block rolls back any open transaction and OnTransitionDone is
                    // not called.
                    if (evt.Aborted)
                    {
                        return;
                    }

                    transactionCommitSuccessfully = true;
                    
                    // Notify on transition actions performed
                    context.OnTransitionDone?.Invoke(tran);
                }
                catch (FSMActionException tae)
                {
                    // Only non-fatal action failures are absorbed; they mark the event aborted and
                    // end the dispatch without an exception.
                    if (tae.Fatal)
                    {
                        throw;
                    }

                    Log.Logger.info(tae.Message);

                    // tell the event that it was aborted
                    evt.Aborted = true;
                }
                catch (FSMException)
                {
                    throw;
                }
                finally
                {
                    // Any path without a successful commit, including a thrown exception, rolls
                    // back a database transaction left open.
                    if (!transactionCommitSuccessfully && MLApplication.MLInstance.DB.InTransaction())
                    {
                        MLApplication.MLInstance.DB.RollbackTransaction();
                    }

                    context.SetCurrentEvent(fsmEvent);
                    context.SetCurrentTransition(transition);
                    context.SetTask(previousTask);
                }
            }
        }

        /// <exception cref="FSMException"></exception>
        /// <exception cref="FSMNoTransitionException"></exception>
        /// <exception cref="FSMActionException"></exception>
        public void DispatchEvent(TaskFsmEvent evt, MTask task, TaskFsmContext context)
        {
            // A null event is ignored.
            if (evt == null)
            {
                return;
            }

            var handler = new MEventHandler();

            // Foreground events run on the caller's thread, so their exceptions reach the caller;
            // background events are queued on the platform, and their exceptions do not come back
            // through this call.
            if (!evt.ExecuteInBG)
            {
                DispatchEventInternal(evt, task, context);
                return;
            }

            handler.OnEventBackground += ((MEvent ev, EventResult result) =>
            {
                DispatchEventInternal(evt, task, context);
                return EventResult.OK();
            });

            MLApplication.MLInstance.Platform.ExecuteEvent(handler, null);
        }
        
        /// <summary>
        /// Runs the enabled actions of a transition in list order; a failed blocking validation
        /// returns without running any action and without an exception, marking the event Aborted.
        /// </summary>
        protected virtual void DoActions(TaskFsmContext context, TaskFsmTransition transition, TaskFsmEvent evt, MTask task)
        {
            if (transition == null)
            {
                throw new ArgumentException("transition was null");
            }
            
            if (task == null)
            {
                throw new FSMException("No target specified while activating transition " + transition.Name
                    + "\n");
            }

            // Logs transition name, source and target state names, event and task id before
            // validation.
            var stringToSend = new StringBuilder();
            stringToSend.Append("Doing transition <" + transition.Name + "> from <" + context.FSM.GetCorrespondingStateName(task.Status) + "> to <"
               + transition.NextState.Name + "> by event <" + evt.Name + "> on: " + task.Id);
            Log.Logger.info(stringToSend.ToString());

            TaskFsmTransitionState validation = transition.Validate(task);
            // A failed validation only blocks the transition when StopTransactionIfFailed is set;
            // otherwise the actions run anyway.
            if(validation.StopTransactionIfFailed)
            {
                if (!validation.Enabled || !validation.Active)
                {
                    Log.Logger.error("Task Validation failed! Not allowed to proceed the transaction. Active: '{0}' - Enable: '{1}' !", validation.Active, validation.Enabled);
                    if (!validation.ErrorMessage.IsNullOrEmpty())
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), validation.ErrorMessage, MessageType.Error);
                    evt.Aborted = true;
                    return;
                }
            }
            
            var actions = transition.Actions;

            foreach (TaskFsmAction a in actions)
            {
                // Disabled actions are skipped silently, whether or not they support the event.
                if (a.Enabled)
                {
                    if (a.SupportsEvent(evt))
                    {
                        stringToSend = new StringBuilder();
                        stringToSend.Append("Executing action " + a.GetType().FullName + " from <" + context.FSM.GetCorrespondingStateName(task.Status) + "> to <"
                            + transition.NextState.Name + "> by event <" + evt.Name + "> on: " + task.Id);
                        Log.Logger.info(stringToSend.ToString());

                        // Context is assigned right before Execute so the action sees the context
                        // of this dispatch.
                        a.Context = context;
                        a.Execute(context);
                    }
                    else
                    {
                        // An enabled action that rejects the event rolls back the database
                        // transaction and throws, so actions later in the list do not run.
                        MLApplication.MLInstance.DB.RollbackTransaction();
                        throw new EventNotAllowedForAction(a.GetType().FullName, evt.Name);
                    }
                }
            }
        }

        public void DispatchTaskEvent(TaskFsmEvent tevt, MTask task, Action<TaskFsmTransition> onTransitionDone = null)
        {
            // A fresh context per call, carrying the optional callback that runs after a
            // successful transition.
            TaskFsmContext ctx = new TaskFsmContext(this, task);
            ctx.OnTransitionDone = onTransitionDone;
            DispatchEvent(tevt, task, ctx);
        }
        
        /// <summary>
        /// Checks only whether the source state has a transition to the destination code, without
        /// validating it against a task.
        /// </summary>
        public bool ContainsTransition(int sourceStatus, int destinationStatus)
        {
            try
            {
                TaskFsmState state = getState(sourceStatus);

                if (state == null)
                {
                    return false;
                }

                return state.ContainsTransitionToState(destinationStatus);
            }
            catch (DoesNotExistException dne)
            {
                return false;
            }
        }

        public bool ContainsTransition(int sourceStatus, int destinationStatus, string triggerEvent)
        {
            try
            {
                TaskFsmState state = getState(sourceStatus);

                if (state == null)
                {
                    return false;
                }

                return state.ContainsTransitionToState(destinationStatus, triggerEvent);
            }
            catch (DoesNotExistException dne)
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the matching transition exists and its validation is both active and
        /// enabled; a missing state or transition yields TaskFsmTransitionState.Null.
        /// </summary>
        public bool ContainsValidTransition(MTask t, int sourceStatus, int destinationStatus, string triggerEvent)
        {
            var validation = ValidateTransition(t, sourceStatus, destinationStatus, triggerEvent);
            return validation.Active && validation.Enabled;
        }

        /// <summary>
        /// Looks only at whether the state has a transition for this event name, regardless of
        /// destination.
        /// </summary>
        public bool CanHandleEventFromStatus(int status, string eventName)
        {
            try
            {
                TaskFsmState state = getState(status);

                if (state == null)
                {
                    return false;
                }

                return state.HasTransitionByTriggerEvent(eventName);
            }
            catch (DoesNotExistException dne)
            {
                return false;
            }
        }

        public TaskFsmTransitionState ValidateTransition(MTask t, int sourceStatus, int destinationStatus, string triggerEvent)
        {
            try
            {
                TaskFsmState state = getState(sourceStatus);

                if (state == null)
                {
                    return TaskFsmTransitionState.Null;
                }
                else
                {
                    
                    // Passing TaskStatus.Any as destination matches the transition by event name
                    // alone; any other destination must match both state code and event.
                    TaskFsmTransition transition = (destinationStatus == MOT.ViewModel.TaskStatus.Any.ToInt()) ?
                        state.GetTransitionByTriggerEvent(triggerEvent) : state.GetTransitionToState(destinationStatus, triggerEvent);

                    if (transition == null)
                    {
                        return TaskFsmTransitionState.Null;
                    }
                    else
                    {
                        return transition.Validate(t);
                    }
                }
            }
            catch (DoesNotExistException dne)
            {
                return TaskFsmTransitionState.Null;
            }
        }
    }
}
