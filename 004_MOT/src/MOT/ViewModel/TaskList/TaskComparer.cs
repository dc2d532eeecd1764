/*
 * Orders tasks by an effective date, earliest first, and puts tasks with no date after all dated
 * ones. For each task the date is the first one present among the leave-field time, the scheduled
 * interval end, the deadline and the SLA end. Two tasks without any date compare as equal.
 */
using System;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.TaskList
{

    public class TaskComparer : Comparer<MTask>
    {
        public override int Compare(MTask tx, MTask ty)
        {
            DateTime? dtx = null, dty = null;
            if (tx.TimeInfo != null)
            {
                dtx = tx.TimeInfo.LeaveField;
            }
            if (ty.TimeInfo != null)
            {
                dty = ty.TimeInfo.LeaveField;
            }
            
            // First fallback: the scheduled interval end, used only when there is no leave-field
            // time.
            if (dtx == null 
                && tx.ScheduleInfo != null 
                && tx.ScheduleInfo.ScheduledInterval != null)
            {
                dtx = tx.ScheduleInfo.ScheduledInterval.EndTime;
            }
            
            if (dty == null 
                && ty.ScheduleInfo != null 
                && ty.ScheduleInfo.ScheduledInterval != null)
            {
                dty = ty.ScheduleInfo.ScheduledInterval.EndTime;
            }
            
            // The deadline is tried before the SLA end.
            if (dtx == null)
            {
                dtx = tx.DeadlineDt;
            }
            if (dty == null)
            {
                dty = ty.DeadlineDt;
            }
            
            // Second fallback to SLA.
            if (dtx == null && tx.Sla != null)
            {
                dtx = tx.Sla.EndTime;
            }
            if (dty == null && ty.Sla != null)
            {
                dty = ty.Sla.EndTime;
            }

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
