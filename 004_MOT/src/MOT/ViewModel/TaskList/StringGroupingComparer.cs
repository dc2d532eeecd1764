/*
 * Orders task list groupings by their string key using ordinal comparison, so case and character
 * codes decide the order. Groupings whose key is null or not a string sort after all others, and
 * two such groupings compare as equal.
 */
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.TaskList
{
    public class StringGroupingComparer : Comparer<TaskListGrouping>
    {
        public override int Compare(TaskListGrouping gx, TaskListGrouping gy)
        {
            string strgx = gx.Key as string;
            string strgy = gy.Key as string;
            
            if (strgx == null && strgy == null)
            {
                return 0;
            }

            if (strgx == null)
            {
                return 1;
            }

            if (strgy == null)
            {
                return -1;
            }
            
            return string.Compare(strgx, strgy, StringComparison.Ordinal);
        }
    }
}
