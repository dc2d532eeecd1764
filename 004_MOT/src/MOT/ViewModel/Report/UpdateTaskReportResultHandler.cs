namespace MOT.ViewModel.Report
{
    /// <summary>
    /// Reply to sending a changed task report: a failure is logged and shown.
    /// </summary>
    public class UpdateTaskReportResultHandler : NullResultHandler
    {
    }
}
