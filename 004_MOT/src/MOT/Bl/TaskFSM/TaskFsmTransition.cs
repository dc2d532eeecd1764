/*
 * Models one state-machine transition with its ordered actions and validations. Each transition's
 * validation list starts with the shared default validation. AddAction and AddValidation set the
 * back-reference and return the transition, so calls can be chained. Validate starts from an
 * enabled, active result and lets each validation fold its own verdict into it. Enabled and Active
 * are combined by AND, so any single refusal disables or deactivates the transition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase.Utils;
using MOT.Bl.TaskFSM.Exceptions;
using MOT.Communication;
using MOT.Communication.Datatypes.Task;

namespace MOT.Bl.TaskFSM
{
	/// <summary>
	/// Encapsulates the logic of a transition from one state to another
	/// </summary>
	public class TaskFsmTransition
	{
		public string Name { get; private set; }
		public string TriggerEvent { get; set; }
		public TaskFsmState NextState { get; set; }
		public TaskFsmState State { get; set; }

		public List<TaskFsmAction> Actions
		{
			get { return fsmActions; }
		}

        public List<TaskFsmTransitionValidation> Validations
        {
            get { return validations; }
        }

		private List<TaskFsmAction> fsmActions = new List<TaskFsmAction>();
        /// <summary>
        /// Every list starts with the shared Default instance, whose Transition property this class
        /// never sets.
        /// </summary>
        private List<TaskFsmTransitionValidation> validations = new List<TaskFsmTransitionValidation> { TaskFsmTransitionValidation.Default };

		public TaskFsmTransition(string name)
		{
			Name = name;
		}

        /// <summary>
        /// Adds the specified fsm action.
        /// </summary>
        /// <param name="action">The fsm action.</param>
		public TaskFsmTransition AddAction(TaskFsmAction action)
		{
			// Each action records its owning transition before it is appended; actions keep
			// insertion order.
			action.Transition = this;
			fsmActions.Add(action);
		    return this;
		}

        public TaskFsmTransition AddValidation(TaskFsmTransitionValidation validation)
        {
            validation.Transition = this;
            validations.Add(validation);
            return this;
        }

        public TaskFsmTransition AddValidation(Func<MTask, TaskFsmTransitionState> validationFunc)
        {
            // Wraps a delegate so a lambda can act as a validation; if the delegate is null, the
            // validation returns the default passing result.
            TaskFsmTransitionValidation validation = new TransitionValidationByFunc(validationFunc);
            validation.Transition = this;
            validations.Add(validation);
            return this;
        }

        public TaskFsmTransitionState Validate(MTask task)
        {
            // The seed is a fresh passing result with no message, so each call returns a new
            // object. With only the default validation in the list, the result stays enabled and
            // active.
            TaskFsmTransitionState validationResult = TaskFsmTransitionValidation.Default.Validate(task);
            foreach (var validation in validations) // Assumption: every validation will return 'validationResult' object
                validation.Validate(validationResult, task);
            return validationResult;
        }
	}

    public class TaskFsmTransitionState
    {
        /// <summary>
        /// Shared instance with Enabled and Active both false; the same object is returned on every
        /// access.
        /// </summary>
        public static TaskFsmTransitionState Null { get { return _null; } }

        public bool Active { get; set; }
        public bool Enabled { get; set; }
        public string ErrorMessage { get; set; }
        public bool StopTransactionIfFailed { get; set; }

        /// <summary>
        /// The parameterless form gives a passing result: active, enabled, no error message and
        /// StopTransactionIfFailed false.
        /// </summary>
        public TaskFsmTransitionState()
        {
            Active = true; 
            Enabled = true;
        }

        public TaskFsmTransitionState(bool active, bool enabled = true, string errorMsg = null ) 
        {
            Active = active;
            Enabled = enabled;
            ErrorMessage = errorMsg;
        }

        private static TaskFsmTransitionState _null = new TaskFsmTransitionState { Enabled = false, Active = false }; 
    }

    public abstract class TaskFsmTransitionValidation
    {
        /// <summary>
        /// Shared always-passing validation that sits first in every transition's list.
        /// </summary>
        public static TaskFsmTransitionValidation Default { get { return _default; } } 

        public TaskFsmTransition Transition { get; set; }

        public TaskFsmTransitionValidation() { }

        /// <summary>
        /// Validate newValidationResult with the transition's validation rule. 
        /// Parameter prev is the result from the previos validation
        /// </summary>
        /// <param name="prev"></param>
        /// <param name="task"></param>
        public virtual void Validate(TaskFsmTransitionState prev, MTask task)
        {
            // Folds this rule's verdict into prev. For example, prev Enabled=true, Active=true
            // combined with a new Enabled=false, Active=true leaves prev Enabled=false,
            // Active=true. The stop flag and message are copied only when the new result both asks
            // to stop and has failed. A message already on prev is kept, so the first failing
            // rule's text wins.
            TaskFsmTransitionState newValidationResult = Validate(task); 
            prev.Enabled &= newValidationResult.Enabled; 
            prev.Active &= newValidationResult.Active;
            if (newValidationResult.StopTransactionIfFailed && (newValidationResult.Enabled == false || newValidationResult.Active == false)) 
            {
                prev.StopTransactionIfFailed = newValidationResult.StopTransactionIfFailed; 
                if(prev.ErrorMessage.IsNullOrEmpty())
                    prev.ErrorMessage = newValidationResult.ErrorMessage; 
            }
        }

        /// <summary>
        /// Subclasses return their own verdict for the task; the virtual overload merges it into
        /// the running result.
        /// </summary>
        public abstract TaskFsmTransitionState Validate(MTask task);

        private static DeaultTaskFsmTransitionValidation _default = new DeaultTaskFsmTransitionValidation(); 
    }

    public class TransitionValidationByFunc : TaskFsmTransitionValidation
    {
        public Func<MTask, TaskFsmTransitionState> ValidationFunc { get; set; }

        public TransitionValidationByFunc(Func<MTask, TaskFsmTransitionState> validationFunc)
        {
            ValidationFunc = validationFunc;
        }

        public override TaskFsmTransitionState Validate(MTask task)
        {
            if(ValidationFunc != null)
                return ValidationFunc(task);
            return TaskFsmTransitionValidation.Default.Validate(task);
        }
    }

    class DeaultTaskFsmTransitionValidation : TaskFsmTransitionValidation
    {
        public override TaskFsmTransitionState Validate(MTask task)
        {
            // Returns a new passing result on every call, so a caller can change it without
            // affecting later validations.
            return new TaskFsmTransitionState { Enabled = true, Active = true };
        }
    }
}
