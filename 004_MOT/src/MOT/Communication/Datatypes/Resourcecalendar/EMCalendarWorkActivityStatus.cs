namespace MOT.Communication.Datatypes.Resourcecalendar
{
    /// <summary>
    /// Codes of MCalendarWorkActivity.Status: work started, work stopped at the end of the day, a
    /// pause begun, the pause finished (work goes on); the codes that CalendarInfos (a pause begun)
    /// and WorkTimeSummaryViewModel (start, end, pause) read.
    /// </summary>
    public static class EMCalendarWorkActivityStatus
    {
        public const int Started = 10;
        public const int Stopped = 20;
        public const int InPause = 30;
        public const int Finished = 40;
    }
}
