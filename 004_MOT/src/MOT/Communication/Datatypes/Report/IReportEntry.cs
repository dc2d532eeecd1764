/*
 * Contract for one report field value, grouped by category and ordered by optional sequence and
 * subsequence numbers.
 */
using MOT.Communication.Datatypes.Task;
using MOT.Managers;

namespace MOT.Communication.Datatypes.Report
{
    public interface IReportEntry
    {
        string Category { get; set; }
        string Fieldname { get; set; }
        string Fieldvalue { get; set; }
        int? Sequence { get; set; }
        int? Subsequence { get; set; }
    }
}
