/*
 * Converts a task into multi-line execution location text: the location name, then the phone,
 * street, and zip and city lines when present. It returns "--" when there is no task or no
 * customer contact information.
 */
using System;
using System.Globalization;
using MOT.Communication.Datatypes.Task;
using Jint.Native;
using EvviRel.AppBase.Utils;
using System.Text;

namespace MOT.ViewModel.TaskList.Converters
{
    public class TaskExecutionLocationConverter : BaseValueConverter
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

            // Starts from the location name; later parts each go on a new line.
            StringBuilder sb = new StringBuilder(task.ExecutionLocation.LocationName);

            if (!string.IsNullOrEmpty(info.Phone))
            {
                sb.Append("\n").Append(info.Phone);
            }
            if (!string.IsNullOrEmpty(info.Street))
            {
                sb.Append("\n").Append(info.Street);
            }
            // Because the joined value always contains the space, it is never empty. The trimmed
            // zip-and-city line is therefore appended whenever contact information exists, even if
            // both parts are empty.
            string zipAndCity = info.Zipcode + " " + info.City;
            if (!string.IsNullOrEmpty(zipAndCity))
            {
                sb.Append("\n").Append(zipAndCity.Trim());
            }

            // Once contact information exists the builder already holds the appended lines, so the
            // built text is returned.
            if (sb.Length > 0)
            {
                return sb.ToString();
            }
            
            return defaultVal;
        }
    }
}
