/*
 * A plain pair of non-nullable Start and End DateTime values.
 */
namespace MOT.Sql.sync
{
    using System;

    public interface ICalendarRange
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
    }
}
