using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using MOT.Model.Network;
using MOT.Storage;
using System.Linq;
using System.Threading.Tasks;
using MOT.Bl.TaskFSM;
using MOT.ContextMap;
using Log = EvviRel.AppBase.Log;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Clears cached network data for a task. The scope depends on whether the task is a child, a
    /// father, a simple task, or something else.
    /// </summary>
    public class RemoveLocalTaskData : TaskFsmAction
    {
        public override void Execute(TaskFsmContext context)
        {
            Log.Logger.info($"{this} Executing...");

            MTask task = context.Task;
            if (task.IsChild)
            {
                // Removing all child infos from cache if they are still there, specially if the children switching with father.
                // This is designed feature because it would be too complex to devide father network info into children Xml networks.
                // Remove child networks after moving task, that moved to children or swicthing with different-level child task.
                if(!ForwardingInfo.IsForwarded(context))
                {
                    // Only the child's own entries are removed, and only when the transition is
                    // not a forward.
                    TaskNetworksStorage.RemoveByTaskId(task.Id);
                    NetworkPersistency.RemoveByTaskId(task.Id);
                }
            }
            else
            {
                // Remove father networks after moving task, that is moved into the workbasket.
                // Remove father networks after the father being switched with child tasks.
                if (task.IsSimpleTask || task.IsFather)
                {
                    TaskNetworksStorage.RemoveByTaskId(task.Id);
                    NetworkPersistency.RemoveByTaskId(task.Id);
                    if (task.IsFather)
                    {
                        // A father's children are cleared as well, because their network data is
                        // not kept apart from the father's.
                        foreach (var childTask in task.Children)
                        {
                            TaskNetworksStorage.RemoveByTaskId(childTask.Id);
                            NetworkPersistency.RemoveByTaskId(childTask.Id);
                        }
                    }
                    OtherCleans(context.Task);
                }
                else
                {
                    // Clear all network infos including decision task infos connected to current resource.
                    TaskNetworksStorage.ClearAll();
                    NetworkPersistency.ClearAll();
                    OtherCleans(context.Task);
                }
            }
            // The cached decision-node entity is deleted on every path, including a child that is
            // being forwarded.
            new TempEntityStorage().Delete("TaskDecisionsNode");
        }

        /// <summary>
        /// Erases the task's shared context and removes every attachment temp file, not only those
        /// of this task.
        /// </summary>
        private void OtherCleans(MTask task)
        {
            SharedContextProvider ctx = new SharedContextProvider(task);
            ctx.Erase();
            // Remove all temp attachment, we got no idea task download files or user download it.
            MApplication.Instance.Platform.FileSystemService.RemoveAllAttachmentTempFiles();
        }

    }
}
