/*
 * A calendar item that also carries report templates and a count of filled reports.
 */
namespace MOT.Sql.calendar
{
    using System.Collections.Generic;
    using MOT.Communication.Datatypes.Report;

    public interface IReportableCalendarItem : ICalendarItem
    {
        List<MReportTemplate> Reports { get; set; }
        int FilledReportsCounter { get; set; }
    }
}
