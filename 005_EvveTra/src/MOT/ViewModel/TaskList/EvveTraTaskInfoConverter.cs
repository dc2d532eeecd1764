using EvveTra.Communication.Datatypes.Task;
using Task= MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.TaskList
{
    public class EvveTraTaskInfoConverter: TaskInfoConverter
    {
        public override ITaskInfo Convert(Communication.Datatypes.Task.MTask task)
        {
            ITaskInfo res = base.Convert(task);
            MWCTaskSe subTask = task as MWCTaskSe;
            // Tasks built from list rows (the work tasks list's QrWorkTasks) are plain MTasks, which
            // have no labour-only flag.
            res.FieldMap.Add("LabourOnly", subTask?.LabourOnly);
            var execLoc = task.ExecutionLocation;
            if(execLoc != null && execLoc.CustomerInformation != null)
            {
                res.FieldMap.Add("ExecLocCustInfoPhone2", execLoc.CustomerInformation.Phone2);
            }
            
            return res;
        }
    }
}
