/*
 * Keeps a task's incident messages in a collection sorted newest first, for binding. The
 * constructor only creates an empty collection and subscribes to the task model's storage
 * notifications, so InitIncidentMessages has to be called to fill it. When a notification arrives,
 * the list is rebuilt from the model's active task if its message count differs. Dispose removes
 * the subscription.
 */
using System.Linq;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Model;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task.sync.incident;
using System;
using EvviRel.AppBase.Utils;

namespace MOT.ViewModel.Task.Incident
{
    public class MLIncidentMessagesListViewModel : XViewModel
    {
        protected MTask Task;

        public ObservableRangeCollection<IIncidentMessage> IncidentMessages { get; set; }


        public MLIncidentMessagesListViewModel(MTask task)
        {
            this.Task = task;
            IncidentMessages = new ObservableRangeCollection<IIncidentMessage>();

            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += this.TaskModelOnStorageEventNotification;
        }

        public virtual void InitIncidentMessages()
        {
            // If the task has no message list, the current contents are left unchanged.
            if (Task.MLIncidentMessages == null)
                return;

            if (IncidentMessages != null && IncidentMessages.Any())
                IncidentMessages.Clear();
            // Sorted by MessageTimestamp in descending order, so the newest message comes first.
            var temp = Task.MLIncidentMessages.OrderByDescending(d => d.MessageTimestamp);
            if (temp != null && temp.Any())
                IncidentMessages.AddRange(temp);
        }

        private void TaskModelOnStorageEventNotification (object sender, TaskStorageEvent e)
        {
            // Only notifications of type ST_NONE can cause a refresh; every other storage type is
            // ignored.
            if (e.StorageType.IntValue != TaskStorageType.ST_NONE.IntValue)
                return;

            MTask task = (sender as TasksModel)?.ActiveTask;
            if (task == null)
                return;

            // Only the message counts are compared, with OrEmptyIfNull on both sides. For example,
            // 3 held here against 4 on the active task swaps in the active task and rebuilds the
            // list, but a change that keeps the count at 3 does not.
            if (Task.MLIncidentMessages.OrEmptyIfNull().Count() != task.MLIncidentMessages.OrEmptyIfNull().Count())
            {
                Task = task;
                this.InitIncidentMessages();
            }
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose(disposing);
            // Unsubscribing stops the model's event from calling into this instance, and from
            // keeping it reachable, after disposal.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= this.TaskModelOnStorageEventNotification;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}
