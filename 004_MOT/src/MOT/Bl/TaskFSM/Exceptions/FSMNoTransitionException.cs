/*
 * Exception for a task event that has no matching transition in the task's current state. The
 * detailed constructor builds a translated message and schedules a forced resynchronization.
 */
using System;

using EvviRel.AppBase;
using EvviRel.AppBase.Log;

using MOT.Communication.Datatypes.Task;
using MOT.Communication;

namespace MOT.Bl.TaskFSM.Exceptions
{
	public class FSMNoTransitionException : Exception
	{
		public FSMNoTransitionException(string message)
			: base(message)
		{
		}

		public FSMNoTransitionException(MTask adaptee, string currentState, TaskFsmEvent evt)
			: base(MApplication.Translate("FSMNoTransitionException", 
                                          "No transition to operate on {0} whose Id is: {1} and state is: <{2}> and triggerEvent is: <{3}>", 
                                          adaptee, adaptee.Id, currentState, evt.Name))
		{
            // Building an instance with this constructor hands PostponeExecuteBack a callback that
            // logs and calls SynchronizationManager.ForceNow, whether or not the exception is ever
            // thrown.
            MApplication.Instance.PostponeExecuteBack(() =>
                {
                    Logger.info("FSMNoTransitionException: Force Resync!");
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(); 
                }, true); 
		}
	}
}
