namespace MOT.Communication.Datatypes.Resourcecalendar
{
    /// <summary>
    /// Codes of MCalendarWorkActivity.Status: work started, a pause begun, the pause finished (work
    /// goes on), work stopped at the end of the day.
    /// </summary>
    public static class EMCalendarWorkActivityStatus
    {
        public const int Started = 10;
        public const int InPause = 20;
        public const int Finished = 30;
        public const int Stopped = 40;
    }
}
