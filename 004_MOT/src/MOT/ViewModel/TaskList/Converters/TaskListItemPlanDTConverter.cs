/*
 * Converts a task into its plan date and time text for the task list, or null when there is no
 * task or no plan date. When a deadline exists, its time is appended directly after the plan time.
 */
using System;
using System.Globalization;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;

namespace MOT.ViewModel.TaskList.Converters
{
    public class TaskListItemPlanDTConverter : BaseValueConverter
    {
        public override Object Convert(Object value, Type targetType, Object parameter, CultureInfo language)
        {
            MTask task = (MTask)value;
            if (task == null)
            {
                return null;
            }

            if (!task.PlanDt.HasValue)
            {
                return null;
            }

            // Date and time of the plan value are formatted by DateTimeUtils and joined with one
            // space.
            var datetime = DateTimeUtils.ToDate(task.PlanDt.Value) + " " + DateTimeUtils.ToTime(task.PlanDt.Value);
            
            if (task.DeadlineDt.HasValue)
            {
                // Appended with no separator of its own, so any spacing comes from the formatted
                // time.
                datetime += DateTimeUtils.ToTime(task.DeadlineDt.Value);
            }

            return datetime;
        }
    }
}
