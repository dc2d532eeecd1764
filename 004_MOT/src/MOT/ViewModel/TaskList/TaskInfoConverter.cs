/*
 * Turns an MTask into a flat TaskInfo whose FieldMap holds the task values a list view reads by
 * key. Some keys are always added. ProjectId, the location and customer keys, the schedule keys
 * and the SLA keys are added only when their source objects exist, so readers must handle missing
 * keys. For a null task, the converter returns an empty TaskInfo from the overridable
 * BuildTaskInfo factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.TaskList
{
    /// <summary>
    /// Lightweight task record carrying the id and HID directly, with every other value in
    /// FieldMap.
    /// </summary>
    public class TaskInfo : MOT.Sql.BaseClass, ITaskInfo, EvviRel.AppBase.Serialization.IFieldMap
    {
        ///<summary>Gets or sets value for Id.</summary>
        public int Id { get; set; }

        ///<summary>Gets or sets value for HID.</summary>
        public string HID { get; set; }
    }

    /// <summary>
    /// Has no members of its own beyond its base class.
    /// </summary>
    public class ContactInfo : MOT.Sql.BaseClass
    {
    }

    public class TaskInfoConverter
    {
        /// <summary>
        /// Keys are added in a fixed order and each key only once per call. Subclasses can override
        /// this to add more fields.
        /// </summary>
        public virtual ITaskInfo Convert(MTask task)
        {
            // Built first, so even a null task gets a non-null result.
            TaskInfo taskInfo = BuildTaskInfo();

            if (task == null)
            {
                return taskInfo;
            }

            taskInfo.Id = task.Id;
            taskInfo.HID = task.Hid;

            taskInfo.FieldMap.Add("Id", task.Id);
            taskInfo.FieldMap.Add("TaskAllocId", task.TaskAllocId);
            taskInfo.FieldMap.Add("Status", task.Status);
            taskInfo.FieldMap.Add("Priority", task.Priority);
            taskInfo.FieldMap.Add("TaskNode", task.TaskNode);
            // Null when the task has no TaskNode.
            taskInfo.FieldMap.Add("State", task.TaskNode?.State);
            taskInfo.FieldMap.Add("StateTranslated", task.TaskNode?.StateTranslated);
            taskInfo.FieldMap.Add("PartialTask", task.PartialTask);
            // Evaluated at conversion time, so the stored value does not follow later changes in
            // the task model.
            taskInfo.FieldMap.Add("FullSyncLocked", MLApplication.MLInstance.MOTModel.TaskModel.FullSyncLocked(task));
            taskInfo.FieldMap.Add("TaskTypeName", task.TaskType?.Name);
            taskInfo.FieldMap.Add("AppointmentBooked", task.AppointmentBooked);
            taskInfo.FieldMap.Add("AppointmentDone", task.AppointmentDone);
            taskInfo.FieldMap.Add("InternalId", task.InternalId);
            taskInfo.FieldMap.Add("ExternalId", task.ExternalId);
            taskInfo.FieldMap.Add("ExternalId1", task.ExternalId1);
            taskInfo.FieldMap.Add("ExternalId2", task.ExternalId2);
            taskInfo.FieldMap.Add("CommonKey", task.CommonKey);
            taskInfo.FieldMap.Add("PlanDt", task.PlanDt);
            taskInfo.FieldMap.Add("DeadlineDt", task.DeadlineDt);
            taskInfo.FieldMap.Add("Duration", task.Duration);
            taskInfo.FieldMap.Add("Description", task.Description);
            // Formatted values are joined with ", "; a null list gives an empty string.
            taskInfo.FieldMap.Add("InfoIdc", string.Join(", ", task?.InfoIdcFormatted ?? new List<string>()));
            taskInfo.FieldMap.Add("InfoSe", string.Join(", ", task?.InfoSeFormatted ?? new List<string>()));
            
            if (task.FieldMap != null)
            {
                object fieldValue = null;
                // Added only when the task has a field map. The value is null when ProjectId is
                // absent or null, and otherwise its ToString text.
                taskInfo.FieldMap.Add("ProjectId", task.FieldMap.TryGetValue("ProjectId", out fieldValue) ? fieldValue?.ToString() : null);
            }
            
            taskInfo.FieldMap.Add("TaskTemplateColor", task.TaskTemplateColor);
            taskInfo.FieldMap.Add("TaskCheckedOnMot", task.TaskCheckedOnMot);
            
            MExecutionLocation execLoc = task.ExecutionLocation;

            if (execLoc != null)
            {
                taskInfo.FieldMap.Add("ExecLocName", execLoc.LocationName);
                
                // Customer keys need both an execution location and customer information.
                if (execLoc.CustomerInformation != null)
                {
                    MContactInformation contactInfo = execLoc.CustomerInformation;
                    
                    taskInfo.FieldMap.Add("ExecLocCustInfoName", contactInfo.Name);
                    taskInfo.FieldMap.Add("ExecLocCustInfoFullName", contactInfo.FullName);
                    taskInfo.FieldMap.Add("ExecLocCustInfoPhone", contactInfo.Phone);
                    taskInfo.FieldMap.Add("ExecLocCustInfoStreet", contactInfo.Street);
                    taskInfo.FieldMap.Add("ExecLocCustInfoHouseNr", contactInfo.HouseNr);
                    taskInfo.FieldMap.Add("ExecLocCustInfoZipCode", contactInfo.Zipcode);
                    taskInfo.FieldMap.Add("ExecLocCustInfoCity", contactInfo.City);
                    taskInfo.FieldMap.Add("ExecLocCustInfoZipAndCity", contactInfo.ZipAndCity);
                }
            }

            // Both schedule keys are added together, and only when the scheduled interval exists.
            if (task.ScheduleInfo != null 
                && task.ScheduleInfo.ScheduledInterval != null)
            {
                taskInfo.FieldMap.Add("SchedStart", task.ScheduleInfo.ScheduledInterval.StartTime);
                taskInfo.FieldMap.Add("SchedEnd", task.ScheduleInfo.ScheduledInterval.EndTime);
            }

            // Both SLA keys are added together, and only when an SLA exists.
            if (task.Sla != null)
            {
                taskInfo.FieldMap.Add("SlaStartTime", task.Sla.StartTime);
                taskInfo.FieldMap.Add("SlaEndTime", task.Sla.EndTime);
            }
            taskInfo.FieldMap.Add("IsFather", task.IsFather);
            return taskInfo;
        }
        
        /// <summary>
        /// Factory hook so subclasses can return a derived TaskInfo that Convert then fills.
        /// </summary>
        protected virtual TaskInfo BuildTaskInfo()
        {
            return new TaskInfo();
        }

    }
}
