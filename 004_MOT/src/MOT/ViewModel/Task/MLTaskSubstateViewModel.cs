using System;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;

namespace MOT.ViewModel.Task
{
    public class MLTaskSubstateViewModel : XViewModel
    {
        public MTask MTask { get; private set; }

		/// <summary>
		/// Selected substate transition.
		/// Allways initialized.
		/// </summary>
		public Bl.SubStateFSM.SubstateTransition SelectedSubstateTransition { get; set; }

		protected MMenuCommand MiChangeSubstate = new MMenuCommand(MApplication.GuiTranslate("TaskSubstate_ChangeSubstate", "Change sub state"), null);

		public MLTaskSubstateViewModel(MTask t)
        {
            this.MTask = t;
			// A placeholder transition with id -1 and empty names keeps SelectedSubstateTransition
			// non-null until the user picks one.
			SelectedSubstateTransition = new Bl.SubStateFSM.SubstateTransition(-1, "", "");

			MiChangeSubstate.Set(
				MApplication.Translate("TaskSubstate_ChangeSubstateConfirm", "Change sub state?"), 
				null,
				OnChangeSubstateBack,
				OnChangeSubstatePost
			);
		}

		/// <summary>
		/// Raises the change substate back event.
		/// </summary>
		/// <returns>The change substate back.</returns>
		/// <param name="ev">Ev.</param>
		/// <param name="param">Parameter.</param>
		private EventResult OnChangeSubstateBack (MEvent ev, EventResult param)
		{
			// The sub-state change is sent to the server asynchronously; the handler updates the
			// task hash or reports failure.
			MonoService.Instance.ChangeTaskSubStatus<ChangeSubstateAsyncHandler>(new ChangeSubstateAsyncHandler(), MTask.Id, MTask.TaskAllocId, SelectedSubstateTransition.DestinationSubstateName);
			return EventResult.OK(null);
		}

		/// <summary>
		/// Raises the change substate post event.
		/// </summary>
		/// <param name="ev">Ev.</param>
		/// <param name="param">Parameter.</param>
		private void OnChangeSubstatePost (MEvent ev, EventResult param)
		{
			// The local task is updated right away without waiting for the server reply; on
			// failure the handler forces a task list sync.
			MTask.SubStateName = SelectedSubstateTransition.DestinationSubstateName;
			MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(MTask);
			XApplication.Instance.BackToPreviousMarker("MLTaskList");
		}

		/// <summary>
		/// Assigns the menu commands.
		/// </summary>
		/// <param name="xcs">Xcs.</param>
		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(MiChangeSubstate);
			// The change command stays disabled while the placeholder with its empty name is
			// selected.
			MiChangeSubstate.IsEnabled = !string.IsNullOrEmpty(SelectedSubstateTransition.Name);
		}

		/// <summary>
		/// Selects the sub state transition.
		/// </summary>
		/// <param name="transitionId">Transition identifier.</param>
		public void SelectSubStateTransition(int transitionId)
		{
			// A task without transitions leaves the selection unchanged and shows no error.
			if (this.MTask.SubStateTransitions == null)
			{
				return;
			}

			var  trans = this.MTask.SubStateTransitions.FirstOrDefault(tr => tr.Id == transitionId);
			if (trans == null)
			{
				MApplication.Instance.ShowMessage(
					MApplication.Translate("Error", "Error"),
					MApplication.Translate("TaskSubstate_SubStateTransitionNotFound", "Transition not found"),
					MessageType.Error
				);
				return;
			}
			// Assign copies into the existing instance, so the object reference held by others
			// stays valid.
			SelectedSubstateTransition.Assign(trans);
			MiChangeSubstate.IsEnabled = !string.IsNullOrEmpty(SelectedSubstateTransition.Name);
		}
    }

	/// <summary>
	/// Change substate async handler.
	/// Will update the task hash, if everything o.k., else an error message is shown.
	/// </summary>
	public class ChangeSubstateAsyncHandler : IAsyncResultHandler<ChangeTaskStatusResult>
	{
		/// <summary>
        /// Implementors of this method do the work that handles an event.
        /// This method is called from the RPC thread,
        /// therefore any access (read/write) to a UI component's attributes should be done within the UI thread.
        /// </summary>
        /// <param name="msg">The response message for this RPC.</param>
        /// <param name="result">Result with information about the changed task.</param>
        /// <param name="exception">Exception that describes any error that has happened during the encoding/decoding or sending/receiving of the RPC.</param>
        public void AsyncResultHandler(MRpcMessage msg, ChangeTaskStatusResult result, Exception exception)
        {
			if (exception != null)
			{
				MApplication.Instance.ShowMessage(
					MApplication.Translate("Error", "Error"),
					MApplication.Translate("TaskSubstate_ChangeSubstateFailed", "Change substate failed.") + "\n" + exception.Message,
					MessageType.Error
				);
				// After a failure a task list sync is forced so the locally set sub-state can be
				// replaced by the server's state.
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, Synchronization.SynchSetParameter.FromKey("TASKLIST"));
				return;
			}
			// Only the first result entry is used to refresh the stored hash.
			var r = result.Result[0];
			MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(r.Id, r.Hash);
		}
	}
}
