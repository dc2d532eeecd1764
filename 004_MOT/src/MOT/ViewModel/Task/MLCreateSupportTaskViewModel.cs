/*
 * Creates a support request for a task from a note the user types. The Send menu item is enabled
 * only while Note is non-empty. Sending runs in the background and hands the request to the
 * service with a SendSupportTaskAsyncHandler. The screen is left as soon as the request is handed
 * over. When the reply arrives, the handler marks the local task as dependent or resyncs active
 * tasks. Either way it then resyncs the other tasks, and errors are shown to the user.
 */
using System;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage.OM;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase;
using MOT.Synchronization;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
	public class MLCreateSupportTaskViewModel : XViewModel
	{
		protected MTask Mtask { get; private set; }
		private MMenuCommand MiSend;

		public const string STACKMARK = "CREATE_SUPPORT_TASK";

		private string _note;
		public string Note
		{
			get { return _note; }
			set
			{
				SetProperty(ref _note, value);
				// Send is re-enabled after every edit of Note, so clearing the text disables it
				// again.
				SetMenuVisibility();
			}
		}

		public MLCreateSupportTaskViewModel(MTask mtask)
		{
			Mtask = mtask;
			// Send starts disabled because Note is empty when the screen opens.
			MiSend = new MMenuCommand(MApplication.GuiTranslate("FXReadyForServiceTask_SaveReadyForService", "Save"), null)
			{
				IsEnabled = false
			};

			MiSend.OnEvent.OnEventBackground = OnCreateBack;
			MiSend.OnEvent.OnEventPost = OnCreatePost;
		}

		protected virtual void SetMenuVisibility()
		{
			MiSend.IsEnabled = !string.IsNullOrEmpty(Note);
		}
		
		protected virtual EventResult OnCreateBack(MEvent ev, EventResult param)
		{
			// Only hands the request to the service, with a handler for the reply; the outcome
			// arrives later in SendSupportTaskAsyncHandler.
			MonoService.Instance.SupportTaskRequest(new SendSupportTaskAsyncHandler(Mtask), Mtask.Id, Note, DateTime.Now);
			// Returns OK at once, so OnCreatePost leaves the screen before the service has
			// answered.
			return EventResult.OK(null);
		}
		
		private void OnCreatePost(MEvent ev, EventResult param)
		{
			XApplication.Instance.BackToPreviousScreen();
		}
		
		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement( MiSend);
		}
		
		public virtual string GetHtmlPage()
		{
			return "/task/CreateSupportTask.html";
		}
	}


	/// <summary>
	/// Receives the service reply for a support request and updates the local task state.
	/// </summary>
	public class SendSupportTaskAsyncHandler : MOT.Communication.IAsyncResultHandler<System.Object>
	{
		private MTask task;
		
		public SendSupportTaskAsyncHandler(MTask t)
		{
			task = t;
		}

		public SendSupportTaskAsyncHandler()
		{
		}

		public void AsyncResultHandler(MRpcMessage msg, System.Object result,
				System.Exception exception)
		{
			if (exception != null)
			{
				// A failed request is reported with the service's exception message, and no sync
				// is started.
				MApplication.Instance.ShowMessage(
					MApplication.Translate("Error", "Error"),
					MApplication.Translate("MLCreateSupportTaskViewModel_SendReadyForServiceFailed", "Send Support Task Request.") + "\n" + exception.Message,
					MessageType.Error);
				return;
			}
			
			try
			{
				var activeTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(task.Id);
				if (activeTask != null)
				{
					// A task that is still held locally is marked as dependent and saved back, so
					// no sync is needed for it.
					activeTask.Dependency = true;
					MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(activeTask);
				}
				else
				{
					// A task that is not found locally is fetched through a sync of the active
					// task.
					MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null,
						SynchSetParameter.FromKeyAndParam(MLApplication.MLInstance.MOTModel.TaskModel.GetKey(), TaskSyncType.ActiveTask));

				}
				
				// The other tasks are synced in both branches, after the active task has been
				// handled.
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null,
					SynchSetParameter.FromKeyAndParam(MLApplication.MLInstance.MOTModel.TaskModel.GetKey(), TaskSyncType.OtherTasks));
					
					
			}
			catch (Exception e)
			{
				Logger.error(e);
				MApplication.Instance.ShowMessage(
					MApplication.Translate("Error", "Error"),
					e.Message,
					MessageType.Error);
			}
		}
	}
}
