/*
 * Swiss PEX variant of the SAR report view model. It uses its own summary page and accepts future
 * purchase dates by always skipping the past-date check. Its default entries pick the zero-valued
 * picket, extra and measurement rates, leave the travel flat rate empty, and set report type "I".
 * Its page 5 check requires a purchase date, a serial number and a model number. Its page 5 save
 * writes only the three text entries.
 */
using System;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT;
using MOT.Communication.Datatypes.Report;
using MOT.Managers;
using MOT.ViewModel.Report;
using MOT.ViewModel.Utility;
using EvveTra;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;
using LordaTia.Manager;

namespace LordaTia.ViewModel.Report
{
    public class LordaTiaPEX_CHViewModel : LordaTiaSAR_CHViewModel
    {
        public new const string Stackmark = "LordaTiaPEX_CHViewModel";
        /// <summary>
        /// Any stored purchase date counts as valid; only a missing one fails.
        /// </summary>
        public override bool IsPurchaseDateValid
        {
            get { return WCSeTask.AppliancePurchaseDate.HasValue; }
        }

        #region construction/destruction
        public LordaTiaPEX_CHViewModel(ReportContext context)
            : base(context)
        {
            SummaryView = "task/report/PEX_CHReportSummary.html";
        }

        #endregion

        public override bool SetAppliancePurchaseDate(DateTime? purchaseDate, bool ignorePurchasDateInPastCheck)
        {
            // The caller's flag is replaced by true, so only the local update and the change
            // request remain.
            return base.SetAppliancePurchaseDate(purchaseDate, true);
        }

        #region init/load
        protected override void FillDefaultReportEntries(MReport report)
        {
            base.FillDefaultReportEntries(report);
            TravelTimeFlatRates.InitSelectedEntry(null); // hardcoded to be empty
            // Picks the first rate whose code parses to 0. First throws if no entry matches, and
            // int.Parse throws on a non-numeric code reached before a match.
            PicketRates.InitSelectedEntry(PicketRates.ListLOV.First(e => int.Parse(e.Code) == 0).Code);
            // Additionalinfo is parsed as a currency amount in the invariant culture, so an entry
            // such as "0.00" counts as the zero rate.
            ExtraRates.InitSelectedEntry(ExtraRates.ListLOV.First(e => decimal.Parse(e.Additionalinfo, NumberStyles.Currency, CultureInfo.InvariantCulture) == 0).Code);
            MeasurementRates.InitSelectedEntry(MeasurementRates.ListLOV.First(e => decimal.Parse(e.Additionalinfo, NumberStyles.Currency, CultureInfo.InvariantCulture) == 0).Code);
            ReportType.SelectedEntry = "I";
        }

        /// <summary>
        /// Empty override, so the base class's reaction to an invoice code change does nothing for
        /// this report.
        /// </summary>
        protected override void OnInvoiceCodeChanged(ComboInfo self)
        {
        }
        #endregion

        #region check functions

        protected override bool CheckPage5()
        {
            // Checks stop at the first missing field, so the user sees one message per attempt:
            // purchase date, then serial number, then model number.
            if (!IsPurchaseDateValid)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                                                  MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "Purchase date"),
                                                  EvviRel.AppBase.MessageType.Info);
                return false;
            }

            if (WCSeTask.ApplianceSerialNumber.IsNullOrEmpty())
            {
                MApplication.Instance.Platform.ShowMessage(MApplication.Translate("Error", "Error"),
                                                           MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "ApplianceSerialNumber"),
                                                           EvviRel.AppBase.MessageType.Info);
                return false;
            }

            if (WCSeTask.ApplianceModelNumber.IsNullOrEmpty())
            {
                MApplication.Instance.Platform.ShowMessage(MApplication.Translate("Error", "Error"),
                                                           MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "ApplianceModelNumber"),
                                                           EvviRel.AppBase.MessageType.Info);
                return false;
            }
            return true;
        }
        #endregion
        #region "Save Report"
        protected override void SaveReportPage5()
        {
            // Page 5 saves only these three text entries.
            PushEntryValue(TaskReport, "-", "EXTRA_TEXT", this.ExtraAdditionalText);
            PushEntryValue(TaskReport, "-", "WORK_REPORT", this.ExtraWorkReport);
            PushEntryValue(TaskReport, "-", "PROBLEM_DESC", this.ExtraSymptoms);
        }
        #endregion
    }
}
