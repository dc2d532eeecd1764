/*
 * A calendar item linked to a task through TaskId, THID and a description.
 */
namespace MOT.Sql.calendar
{
    public interface ITaskCalendarItem : ICalendarItem
    {
        int TaskId { get; set; }
        string THID { get; set; }
        string TaskDescription { get; set; }
    }
}
