/*
 * Keeps a process-wide set of report type numbers, registered through Add, which IsCommonReport
 * then looks up.
 */
using EvviRel.AppBase.Utilities;

namespace MOT.ViewModel.Report
{
    public class PackageCommonReportConfiguration
    {
        private static Set<int> CommonReports = new Set<int>();

        public static bool IsCommonReport(int reportType)
        {
            return CommonReports.Contains(reportType);
        }

        public static void Add(int value)
        {
            CommonReports.Add(value);
        }
    }
}
