namespace MOT.ViewModel.Report
{
    /// <summary>
    /// Reply to sending the reports of a resource calendar: a failure is logged and shown.
    /// </summary>
    public class SendCalendarReportResultHandler : NullResultHandler
    {
    }
}
