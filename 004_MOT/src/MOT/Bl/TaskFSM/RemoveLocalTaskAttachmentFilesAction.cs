/*
 * Deletes a task's temporary attachment files; the context overload also empties each attachment's
 * body.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using MOT.Bl.TaskFSM;
using MOT.ContextMap;
using MOT.Managers;
using MOT.Storage;
using MOT.ViewModel;
using System.Threading.Tasks;

namespace MOT.Bl.TaskFSM
{
    public class RemoveLocalTaskAttachmentFilesAction : TaskFsmAction
    {
        /// <summary>
        /// Deletes only the temporary files; attachment bodies stay untouched here.
        /// </summary>
        public void Execute(TaskFsm fsm, MTask t)
        {
            MApplication.Instance.Platform.FileSystemService.RemoveTaskAttachmentTempFiles(t.Id, 10007);
        }

        public override void Execute(TaskFsmContext context)
        {
            MApplication.Instance.Platform.FileSystemService.RemoveTaskAttachmentTempFiles(context.Task.Id, 10007);

            // Attachments may be null, in which case only the files are removed.
            if (context.Task.Attachments != null)
            {
                foreach (var item in context.Task.Attachments)
                {
                    item.Body = null;
                }
            }
        }

        public override bool Enabled
        {
            get
            {
                // The action is disabled while offline, so files and bodies survive for offline
                // display.
                return base.Enabled && !MLApplication.MLInstance.OfflineManager.IsOffline(); // No need to delete the attachments if we display them offline    
            }
        }
    }
}
