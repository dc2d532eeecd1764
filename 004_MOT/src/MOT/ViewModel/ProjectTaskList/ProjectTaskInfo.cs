/*
 * Project task lists reuse the base task conversion and add two fields to it. When the task
 * carries a project allocation, its planned start and end are stored under their own keys.
 */
using MOT.ViewModel.TaskList;
	
namespace MOT.ViewModel.ProjectTaskList
{
    public class ProjectTaskInfo : TaskInfo
    {
        public ProjectTaskInfo():base()
        {
        }
    }

	public class ProjectTaskInfoConverter : TaskInfoConverter
    {
        public override ITaskInfo Convert(Communication.Datatypes.Task.MTask task)
        {
            ProjectTaskInfo result = new ProjectTaskInfo();
            // A null task yields an empty ProjectTaskInfo rather than null, so callers always get
            // an object back.
            if (task == null)
            {
                return result;
            }

            // Only the field map is taken from the base result, so the returned object is a
            // ProjectTaskInfo and not the base type.
            result.FieldMap = base.Convert(task).FieldMap;

            if (task.ProjectTaskAlloc != null)
            {
                result.FieldMap.Add("ProjTaskAllocPlannedStart", task.ProjectTaskAlloc.PlannedStart);
                result.FieldMap.Add("ProjTaskAllocPlannedEnd", task.ProjectTaskAlloc.PlannedEnd);
            }

            return result;
        }
    }
}
