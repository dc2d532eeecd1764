/*
 * Specializes the exchange report view model for one report variant: the constructor only passes
 * the context to the base class.
 */
using MOT.ViewModel.Report;
using Newtonsoft.Json;
using MOT.Communication.Datatypes.Lov;
using LordaTia.Model;

namespace LordaTia.ViewModel.Report
{
    public class LordaTiaPEX_FR_EXCHANGEViewModel : LordaTiaPEX_EXCHANGEViewModel
    {
        public const string PEX_FR_NAME = "PEX_FR_EXCHANGE_REPORT";
        public const string PEX_FR_MAKE_FIRST12NC_MANDATORY = "114";

        public LordaTiaPEX_FR_EXCHANGEViewModel(ReportContext context) : base(context) { }

        /// <summary>
        /// The override returns the fixed PEX_FR_EXCHANGE_REPORT name instead of deriving it from a
        /// country.
        /// </summary>
        override protected string GetMasterTypeByCountry()
        {
            return PEX_FR_NAME;
        }
    }
}
