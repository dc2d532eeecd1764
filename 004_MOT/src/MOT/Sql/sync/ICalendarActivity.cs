/*
 * Calendar activity definition with absence settings, default duration and minimum interval. It
 * also has optional fixed start and end times and flags for scheduling, pay, office hours, absence
 * requests and display on MOT.
 */
namespace MOT.Sql.sync
{
    public interface ICalendarActivity
    {
        bool Absence { get; set; }

        int AbsenceType { get; set; }

        string Activity { get; set; }

        string AdditionalInfo { get; set; }

        bool CreateOnMot { get; set; }

        int DefaultDuration { get; set; }

        string ExternalId { get; set; }

        string ExternalId2 { get; set; }

        /// <summary>
        /// The four fixed hour and minute members are separate nullables, so an hour can be set
        /// while its minute stays empty.
        /// </summary>
        int? FixedEndHour { get; set; }

        int? FixedEndMinute { get; set; }

        int? FixedStartHour { get; set; }

        int? FixedStartMinute { get; set; }

        int Id { get; set; }

        bool IsAbsenceRequest { get; set; }

        int master_id { get; set; }

        int MinInterval { get; set; }

        bool Scheduling { get; set; }

        bool Paid { get; set; }

        bool OfficeHour { get; set; }

        bool ShowOnMot { get; set; }
    }
}
