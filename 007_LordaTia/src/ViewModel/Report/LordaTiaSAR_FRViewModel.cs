/*
 * Specialises the German report view model for France by overriding its country, master type and
 * fixed-price switch, and by writing a French language entry before page 1 is saved.
 */
using MOT.ViewModel.Report;
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using MOT.Storage;

namespace LordaTia.ViewModel.Report
{
    public class LordaTiaSAR_FRViewModel : LordaTiaSAR_DEViewModel
    {
        /// <summary>
        /// Hides the base constant; only GetStackmark below returns this value.
        /// </summary>
        public new const string Stackmark = "LordaTiaSAR_FRViewModel";


        public override string Country { get { return "FR"; } }

        public override string MasterTypeLov { get { return "SAR_FR"; } }

        public override bool IsFixPriceLogicEnabled
        {
            // Enabled only when the parameter is exactly "1"; calling Equals on the literal means
            // a null parameter gives false rather than throwing.
            get { return "1".Equals(ParametersStorage.Instance.Get("FR_FIXEDPRICE_ACTIVE")); }
        }


        public LordaTiaSAR_FRViewModel(ReportContext context) : base(context)
        {
        }

        public override string GetStackmark()
        {
            return LordaTiaSAR_FRViewModel.Stackmark;
        }

        protected override void SaveReportPage1()
        {
            // Pushed before the base save runs, so the language entry is already set when page 1
            // is stored.
            PushEntryValue(this.TaskReport, "-", "SAR_LANG", "fr", null, false);
            base.SaveReportPage1();
        }
    }
}
