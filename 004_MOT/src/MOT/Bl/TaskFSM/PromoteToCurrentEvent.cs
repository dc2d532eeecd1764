namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Event that promotes a scheduled task to the current one. TRIP_STARTED_NAME identifies the
    /// variant that enters the trip-started state.
    /// </summary>
    public class PromoteToCurrentEvent : TaskFsmEvent
    {
        public const string NAME = "promoteToCurrent";
        public const string TRIP_STARTED_NAME = "promoteToCurrent_TRIPSTARTED";

        /// <summary>
        /// If true, a calendar activity is created a started providing this calendar-activity
        /// </summary>
        public bool CreateAndStartCalendar { get; set; }
        /// <summary>
        /// If CreateAndStartCalendar, this is the calendar activity external-id (period type) 
        /// </summary>
        public string CalendarActivityExternalId { get; set; }


        public PromoteToCurrentEvent() : base(NAME)
        {
        }
    }
}
