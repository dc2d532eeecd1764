/*
 * Converts a task into a "start - end" time text from its scheduled interval, or null when there
 * is no task or no schedule info.
 */
using System;
using System.Globalization;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;

namespace MOT.ViewModel.TaskList.Converters
{
    public class TaskListItemScheduleTimeConverter : BaseValueConverter
    {
        public override Object Convert(Object value, Type targetType, Object parameter, CultureInfo language)
        {
            MTask task = (MTask)value;
            if (task == null)
            {
                return null;
            }

            if (task.ScheduleInfo == null)
            {
                return null;
            }

            // Expects ScheduledInterval and both of its times to be set whenever ScheduleInfo
            // exists. Only the times are shown, not the dates.
            return DateTimeUtils.ToTime(task.ScheduleInfo.ScheduledInterval.StartTime.Value) +
                " - " +
                DateTimeUtils.ToTime(task.ScheduleInfo.ScheduledInterval.EndTime.Value);
        }
    }
}
