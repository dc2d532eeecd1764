/*
 * Report display modes: report, internal summary, external summary, signed by customer, or signed
 * by SE.
 */
namespace MOT.ViewModel.Report
{
    public enum ReportViewMode
    {
        Report,
        InternalSummary,
        ExternalSummary,
        SignedCustomer,
        SignedSE
    }
}
