/*
 * Handles a signature step in a report: it picks a country-specific HTML page, rejects signatures
 * with too few drawn points, and confirms or skips through SignatureConfirm. For "CH" the
 * signature is not confirmed at once; it is stored in _signature and a confirm dialog is shown,
 * and only its OK handler calls SignatureConfirm. Every confirm or skip passes SignatureTimerstamp
 * as the confirmation time.
 */
using EvviRel.AppBase;
using MOT;
using MOT.Communication.Datatypes.Report;
using MOT.ViewModel.Report;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;


namespace LordaTia.ViewModel.Report
{
    public class EvveTraSignatureReportViewModel : ReportSignatureViewModel
    {
        /// <summary>
        /// Set only on the "CH" path, so onOkBtnPre can pass the signature on after the dialog.
        /// </summary>
        MSignature _signature;

        public DateTime SignatureTimerstamp { get; set; }

        public EvveTraSignatureReportViewModel(int signatureSubject, ReportContext ctx,
            MSignature signature, MReportTemplate reportTemplate,
            bool? signatureMandatory = null,
            bool canSkipWithReason = true) :
            base(signatureSubject, ctx, signature, reportTemplate, signatureMandatory: signatureMandatory, canSkipWithReason: canSkipWithReason)
        {
            // Set once at construction, so the time sent with each confirm or skip is when this
            // view model was created, not when the user confirms.
            SignatureTimerstamp = DateTime.Now;
        }

        public override string GetHtml
        {
            get
            {
                string country = MLApplication.MLInstance.Preferences.Country;
                // "DE" and "AT" share one page; any other value, null included, gets the default
                // page.
                if (country == "DE" || country == "AT")
                    return "/task/report/Signature_DE.html";
                else
                    return "/task/report/Signature.html";
            }
        }

        protected override bool ValidateSignature(MSignature signature)
        {
            // If the base check fails, false is returned without the empty-signature message.
            if (!base.ValidateSignature(signature))
                return false;
            
            // Only non-negative coordinates are counted. The signature is rejected only when both
            // counts are at most 15 and their sum is below 20: 15 and 4 gives 19 and is rejected,
            // 15 and 5 passes, and 16 and 0 passes.
            int numberOfHorizonalPoints = signature.X.Where(x => x >= 0).Count();
            int numberOfVerticalPoints = signature.Y.Where(y => y >= 0).Count();

            // No signature present -> show message
            if (numberOfHorizonalPoints <= 15 && numberOfVerticalPoints <= 15 && numberOfHorizonalPoints + numberOfVerticalPoints < 20)
            { 
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("EmptySignature", "Please enter the signature"),
                    EvviRel.AppBase.MessageType.Info);
                return false;
            }
            return true;
        }

        protected override void SignatureConfirmed(MSignature signature)
        {
            if (MLApplication.MLInstance.Preferences.Country == "CH")
            {
                _signature = signature;
                MLApplication.MLInstance.Platform.ShowConfirmMessage(
                    MApplication.Translate("EvveTraSignatureReportViewModel_ConfirmTitle", "Confirm signature"),
                    MApplication.Translate("EvveTraSignatureReportViewModel_ConfirmMessage", "Please confirm the signature is entered correctly"),
                    new MEventHandler(new MEventHandler.EventDelegatePre(onOkBtnPre)),
                    new MEventHandler(new MEventHandler.EventDelegatePre(onCancelBtnPre)),
                    null);
            }
            else
                SignatureConfirm(new ReportSignatureConfirmEventArgs { Signature = signature, Signer = SignatorName, SignatureConfirmationTime = SignatureTimerstamp });
        }

        /// <summary>
        /// A skip sends no signature or signer and passes the reason code, text and comments
        /// through unchanged.
        /// </summary>
        protected override void SkipConfirmed(string reasonCode = null, string reasonText = null, string comments = null)
        {
            SignatureConfirm(new ReportSignatureConfirmEventArgs { Signature = null, Signer = null, SkipComments = comments, SkipReasonCode = reasonCode, SkipReasonValue = reasonText, Skip = true, SignatureConfirmationTime = SignatureTimerstamp });
        }

        private EventResult onOkBtnPre(MEvent ev)
        {
            // The Swiss path passes SignatureTimerstamp as SignatureConfirmationTime, like the
            // other confirm calls.
            SignatureConfirm(new ReportSignatureConfirmEventArgs { Signature = _signature, Signer = SignatorName, SignatureConfirmationTime = SignatureTimerstamp });
            return EventResult.OK(null);
        }
        /// <summary>
        /// Returns without calling SignatureConfirm, so nothing is confirmed and _signature keeps
        /// its value.
        /// </summary>
        private EventResult onCancelBtnPre(MEvent ev)
        {
            return EventResult.OK(null);
        }
    }
}
