/*
 * A timestamped work activity with status, info and an optional calendar activity id.
 */
namespace MOT.Sql.calendar
{
    using System;

    public interface IWorkActivity
    {
        string Activity { get; set; }

        int? CalendarActivityId { get; set; }

        string Info { get; set; }

        int Status { get; set; }

        DateTime Time { get; set; }
    }
}
