using System;
using System.Collections.Generic;
using MOT.Sql.calendar;

namespace MOT.ViewModel.AbsenceRequest
{
    /// <summary>
    /// The absences of one month (Date is the month's first day), as the absence list groups them.
    /// </summary>
    public class GroupedCalendarItem
    {
        public DateTime Date { get; set; }
        public List<ICalendarItem> Items { get; set; }
    }
}
