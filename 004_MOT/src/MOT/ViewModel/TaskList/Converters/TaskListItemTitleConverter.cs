/*
 * Builds the task list item title from the execution location name and the customer phone, joined
 * by a space and trimmed. It returns "--" when there is no task, no contact information, or
 * neither value.
 */
using System;
using System.Globalization;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.TaskList.Converters
{
    public class TaskListItemTitleConverter : EvviRel.AppBase.Utils.BaseValueConverter
    {
        public override Object Convert(Object value, Type targetType, Object parameter, CultureInfo language)
        {
            MTask task = (MTask)value;
            string defaultVal = "--";

            if (task == null)
            {
                return defaultVal;
            }

            // Contact Information
            MContactInformation info = task.ExecutionLocation?.CustomerInformation;
            if (info == null)
            {
                return defaultVal;
            }

            // Title   (locationName + customerInfo.phone)
            string title = task.ExecutionLocation.LocationName + " " + info.Phone;
            // Trimming drops the joining space when one part is missing. For example, name N with
            // a null phone gives "N".
            title = title.Trim();
            if (!string.IsNullOrEmpty(title))
            {
                return title;
            }
            
            return defaultVal;
        }
    }
}
