/*
 * Builds a one-line subtitle for a task list item from the customer's street and zip and city,
 * joined with ", ". It returns "--" when there is no task or no customer contact information.
 */
using System;
using System.Globalization;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes;

namespace MOT.ViewModel.TaskList.Converters
{
    public class TaskListItemSubTitleConverter : BaseValueConverter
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

            string subtitle = "";

            if (!string.IsNullOrEmpty(info.Street))
            {
                subtitle += info.Street;
            }
            // Always contains the space, so this branch always runs and adds zip and city
            // untrimmed. For example, street S, zip Z and city C give "S, Z C".
            string zipAndCity = info.Zipcode + " " + info.City;
            if (!string.IsNullOrEmpty(zipAndCity))
            {
                if (!string.IsNullOrEmpty(subtitle))
                {
                    subtitle += ", ";
                }
                subtitle += zipAndCity;
            }

            // Only empty when no text was added; with contact information present the built text
            // is returned.
            if (!string.IsNullOrEmpty(subtitle))
            {
                return subtitle;
            }
            
            return defaultVal;
        }
    }
}
