/*
 * Read-only pairing of an MReportTemplate with a sequence of IReportField.
 */
using System.Collections.Generic;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report
{
    public interface IReportFieldCollection
    {
        MReportTemplate ReportTemplate { get; }

        IEnumerable<IReportField> ReportFields { get; }
    }
}
