/*
 * A calendar item extended with a division and a resource, each given as id and name, plus its own
 * Name.
 */
namespace MOT.Sql.gantt
{
    using MOT.Sql.calendar;

    public interface IGanttCalendarItem : ICalendarItem
    {
        int DivisionId { get; set; }
        string DivisionName { get; set; }
        int ResourceId { get; set; }
        string ResourceName { get; set; }
        string Name { get; set; }
    }
}
