/*
 * Report list row that adds print flags to the base row. Printable comes from the template, and
 * PrintNeeded is what LordaTiaCheckReportsAction reads to choose which reports to print.
 */
using MOT.Communication.Datatypes.Report;
using MOT.ViewModel.Report;

namespace LordaTia.Bl
{
    public class LordaTiaReportInstanceRow: ReportListViewModel.ReportInstanceRow
    {
        public LordaTiaReportInstanceRow(ReportContext context): base(context)
        {
            // The initial value comes from the template but can be changed later through the
            // setter.
            Printable = context.ReportTemplate.Printable;
        }

        private bool _printNeeded;
        /// <summary>
        /// Both properties are set through SetProperty, which the base row provides.
        /// </summary>
        public bool PrintNeeded
        {
            get { return _printNeeded; }
            set { SetProperty(ref _printNeeded, value); }
        }

        private bool _printable;
        public bool Printable
        {
            get { return _printable; }
            set { SetProperty(ref _printable, value); }
        }
    }
}
