/*
 * Orders task list groupings by their date key, ascending, and puts groupings whose key is null or
 * not a date after all dated ones. Two groupings without a date key compare as equal.
 */
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.TaskList
{
    public class CalendarGroupingComparer : Comparer<TaskListGrouping>
    {
        public override int Compare(TaskListGrouping gx, TaskListGrouping gy)
        {
            DateTime? dtx = gx.Key as DateTime?;
            DateTime? dty = gy.Key as DateTime?;
            
            if (dtx == null && dty == null)
            {
                return 0;
            }

            if (dtx == null)
            {
                return 1;
            }

            if (dty == null)
            {
                return -1;
            }
            
            return dtx.Value.CompareTo(dty.Value);
        }
    }
}
