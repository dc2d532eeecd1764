/*
 * Calendar entry with id, cid, title, nullable begin and end, and colour, which can be turned into
 * CalendarInfos through ToCalendarInfos.
 */
using System;
using MOT.ViewModel.ResourceStatus;

namespace MOT.Sql.calendar
{
    public interface ICalendarItem
    {
        int Id { get; set; }
        int Cid { get; set; }
        string Title { get; set; }
        DateTime? Begin { get; set; }
        DateTime? End { get; set; }
        string Color { get; set; }

        CalendarInfos ToCalendarInfos();
    }
}
