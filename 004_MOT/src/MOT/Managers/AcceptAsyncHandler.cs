/*
 * Handles the server's answer to an accept or start request for a project task allocation;
 * ProjectTaskAllocManager passes it to both calls. On failure it logs and shows the error, resets
 * the allocation's stored hash to zero and forces an immediate sync of the project task list. On
 * success it stores the returned status and hashes, then swaps the linked task's temporary
 * allocation ID for the one the server assigned.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Project;
using MOT.ViewModel;
using System;
using System.Linq;
using MOT.Communication.Datatypes.Task;

namespace MOT.Managers
{
	public class AcceptAsyncHandler : IAsyncResultHandler<ProjectTaskAllocChangeStatusResponse>
	{
		public void AsyncResultHandler(MRpcMessage msg, ProjectTaskAllocChangeStatusResponse result, Exception exception)
		{
			if (exception != null)
			{
				Logger.error(exception);
				MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
				//reset previous hash
				foreach (var param in msg.ParamList)
				{
					// Parameters arrive boxed, so this type test picks the first int argument,
					// which is taken as the allocation ID.
					if (param.GetType() == typeof(int))
					{
						var projectTaskAllocId = (int)param;
						MLApplication.MLInstance.ProjectTaskAllocManager.UpdateProjectTaskAllocHash(projectTaskAllocId, null, 0, 0);
						break;
					}
				}

				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(MLApplication.MLInstance.ProjectTaskAllocManager.GetKey());
				return;
			}
			var pta = MLApplication.MLInstance.ProjectTaskAllocManager.ProjectTasks.FirstOrDefault(t => t.Id == result.ProjectTaskAllocId);
			// An allocation that is no longer in the local list is ignored.
			if (pta == null)
				return;
			MLApplication.MLInstance.ProjectTaskAllocManager.UpdateProjectTaskAllocHash(result.ProjectTaskAllocId, result.Status, result.NewHash, result.TaskNewHash);

			//Set replacement task allocation ID if there is a fake one
			var pt = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(pta.TaskId);
			if (pt != null)
			{
				//Do this first, so we do not overwrite ongoing tasks
				MLApplication.MLInstance.ReportManager.ReplaceFakeTaskAllocId(pta.TaskId, result.TaskAllocId, pt.TaskAllocId);

				MLApplication.MLInstance.MOTModel.TaskModel.ReplaceFakeTaskAllocId(result.TaskAllocId, pta.TaskId);
			}
		}
	}
}
