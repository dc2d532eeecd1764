/*
 * Report view model on top of LordaTiaSAR_DEViewModel that reads its lists under "SAR_AT" and
 * reports country "AT". Fixed-price logic is on only when the AT_FIXEDPRICE_ACTIVE parameter
 * equals "1"; a missing parameter gives false.
 */
using MOT.ViewModel.Report;
using MOT.Storage;

namespace LordaTia.ViewModel.Report
{
    public class LordaTiaSAR_ATViewModel : LordaTiaSAR_DEViewModel
    {
        public override string MasterTypeLov
        {
            get
            {
                return "SAR_AT";
            }
        }

        public override string Country { get { return "AT"; } }
        public override bool IsFixPriceLogicEnabled
        {
            get
            {
                return "1".Equals(ParametersStorage.Instance.Get("AT_FIXEDPRICE_ACTIVE"));
            }
        }

        public LordaTiaSAR_ATViewModel(ReportContext context) : base(context)
        {
        }
    }
}
