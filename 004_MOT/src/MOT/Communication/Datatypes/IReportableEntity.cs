namespace MOT.ViewModel.Report
{
    /// <summary>
    /// An entity that reports are written for (a task or a resource calendar entry); the report
    /// screens know it by its id.
    /// </summary>
    public interface IReportableEntity
    {
        int Id { get; }
    }
}
