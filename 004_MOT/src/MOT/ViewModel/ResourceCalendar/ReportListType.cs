/*
 * Lists two kinds of report list: the default one and one limited to PDF.
 */
namespace MOT.ViewModel.ResourceCalendar
{
    public enum ReportListType
    {
        Default,
        OnlyPDF
    }
}
