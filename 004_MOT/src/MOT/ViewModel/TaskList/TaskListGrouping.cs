/*
 * Groups task list rows under one key, which is a date or a location depending on the grouping
 * mode, and keeps both the tasks and their TaskInfo rows. KeyString gives the display text for the
 * key. KeyStringValue adds the partition name and region to date keys and also accepts plain
 * string keys in other modes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.TaskList
{
    public class TaskListGrouping
    {
        /// <summary>
        /// Starts empty; callers add the grouped tasks.
        /// </summary>
        public List<MTask> Tasks;

        private GroupingBy groupingBy { get; set; }

        /// <summary>
        /// A DateTime for date grouping; for location grouping, its ToString text is shown.
        /// </summary>
        public object Key { get; private set;}

        public string KeyString
        {
            get
            {
                switch (groupingBy)
                {
                    case GroupingBy.Date:
                        DateTime? dt = Key as DateTime?;
                        if (dt != null)
                        {
                            // A zero-tick date (the default DateTime) shows as empty. Other dates
                            // use the long date pattern of a culture built from the preference
                            // language and country, for example "en" and "US" give "en-US".
                            return dt.Value.Ticks == 0 ? "" : dt.Value.ToString("D", new CultureInfo(MLApplication.MLInstance.Preferences.Language + "-" + MLApplication.MLInstance.Preferences.Country));
                            
                        }
                        break;
                    case GroupingBy.Location:
                        return Key.ToString();
                }

                // Reached for date grouping with a non-date key and for any other grouping mode.
                return "";
            }
        }

        public string KeyStringValue
        {
            get
            {
                string keyString = "";
                switch (groupingBy)
                {
                    case GroupingBy.Date:
                        DateTime? dt = Key as DateTime?;
                        if (dt != null)
                        {
                            if (Key == null
                                || dt.Value.Ticks == 0)
                            {
                                return "";
                            }
                            
                            // Date text from KeyString, then the partition name and region, each
                            // after a space when present.
                            keyString = KeyString;
                            
                            if (!string.IsNullOrEmpty(PartitionName))
                            {
                                keyString += " " + PartitionName;
                            }

                            if (!string.IsNullOrEmpty(Region))
                            {
                                keyString += " " + Region;
                            }
                            
                            return keyString;
                        }
                        break;
                    case GroupingBy.Location:
                        return Key.ToString();
                    default:
                        // Other modes use the key only when it is a string; otherwise the result
                        // is empty.
                        if (Key is string)
                        {
                            keyString = (string)Key;
                        }
                        break;
                }

                return keyString;                
            }
        }

        public List<ITaskInfo> TaskInfos { get; private set; }
        public string PartitionName { get; set; }
        public string Region { get; set; }

        /// <summary>
        /// Date grouping is the default mode.
        /// </summary>
        public TaskListGrouping(object key, GroupingBy groupingBy = GroupingBy.Date)
        {
            Key = key;
            this.groupingBy = groupingBy;
            Tasks = new List<MTask>();
            TaskInfos = new List<ITaskInfo>();
        }
    }
}
