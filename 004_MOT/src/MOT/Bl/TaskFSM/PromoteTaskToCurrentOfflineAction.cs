/*
 * Promotes a task to current with status Accepted through the task model's offline method. Unless
 * the offline manager reports offline, it then sends the same promotion, with the same timestamp,
 * to the service asynchronously.
 */
using System;
using MOT.ViewModel;
using TaskStatus = MOT.ViewModel.TaskStatus;

namespace MOT.Bl.TaskFSM
{
    public class PromoteTaskToCurrentOfflineAction : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            var status = TaskStatus.Accepted.ToInt();
            var promotedAt = DateTime.Now;

            MLApplication.MLInstance.MOTModel.TaskModel
                .PromoteToCurrentTaskOffline(Context.Task, 
                    status, 
                    promotedAt, 
                    false, 
                    true);
            // When offline, only the local promotion happens here.
            if (!MLApplication.MLInstance.OfflineManager.IsOffline())
            {
                MLApplication.MLInstance.MonoService.PromoteToCurrentTaskAsync(new PromoteToCurrentTaskOfflineHandler(),
                    context.Task.Id, 
                    Transition.NextState.Code, 
                    promotedAt);
            }
        }
    }
}
