/*
 * Report field exposed read-only as a dictionary key and a name.
 */
namespace MOT.ViewModel.Report
{
    public interface IReportField
    {
        string DictionaryKey { get; }

        string Name { get; }
    }
}
