/*
 * Report view model that keeps all the LordaTiaSAR_DEViewModel behaviour but reads its lists of
 * values under "SAR_AT". Stackmark holds the class name as a constant.
 */
using MOT.ViewModel.Report;

namespace LordaTia.ViewModel.Report
{
    public class LordaTiaSAR_AT2022ViewModel : LordaTiaSAR_DEViewModel
    {
        public const string Stackmark = "LordaTiaSAR_AT2022ViewModel";

        public override string MasterTypeLov
        {
            get
            {
                return "SAR_AT";
            }
        }

        public LordaTiaSAR_AT2022ViewModel(ReportContext context) : base(context)
        {
        }
    }
}
