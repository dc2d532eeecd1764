/*
 * Variant of the DE normal report that keeps all its behaviour and swaps only the summary page and
 * the report notice list for their "_AT" versions.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Lov;
using MOT.Model;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using System.Collections.Generic;

namespace LordaTia.ViewModel.Report
{
    using MOT;
    using MOT.Communication.Datatypes.Report;
    using MOT.Communication.Datatypes.Task;
    using EvveTra.Communication.Datatypes.Report;
    using EvveTra.Communication.Datatypes.Task;

    public class EvveTraNormalReportATViewModel : EvveTraNormalReportDEViewModel
    {
        public EvveTraNormalReportATViewModel(ReportContext context, bool showCode = false, bool checkMandatoryNoticeParameter = false) : base(context, showCode, checkMandatoryNoticeParameter) { }

        public override void Initialize()
        {
            // The base setup runs first and sets the DE summary page, so this assignment has to
            // follow it.
            base.Initialize();
            SummaryView = "/task/report/NormalReportSummaryAT.html";
        }

        protected override List<MLOVEntry> RetrieveReportNotices()
        {
            // Looks up the REPORT_NOTICE list named after the report template with "_AT" appended.
            return MLApplication.MLInstance.LOVManager.GetLov(Context.ReportTemplate.ReportName + "_AT", "REPORT_NOTICE");
        }
    }
}
