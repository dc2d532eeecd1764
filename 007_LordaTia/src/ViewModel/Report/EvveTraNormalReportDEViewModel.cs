/*
 * Normal report view model that adds planner info, a notice text and optional PDF sending by
 * e-mail. FillDefaultReportEntries prefills the notice and address, InitializeFromReport restores
 * these fields from stored entries, CheckReport rejects the report when mandatory values are
 * missing, and SaveReport appends them as entries. The e-mail option depends on a user grant read
 * on every access to ShowEmailingPDF.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace LordaTia.ViewModel.Report
{
    using MOT;
    using MOT.Communication.Datatypes.Lov;
    using MOT.Communication.Datatypes.Report;
    using MOT.Communication.Datatypes.Task;
    using EvveTra.Communication.Datatypes.Report;
    using EvveTra.Communication.Datatypes.Task;
    using LordaTia.Model;

    public class EvveTraNormalReportDEViewModel : EvveTraNormalReportViewModel
    {
        private bool _isValidEmail;
        private string _emailWhereToSend;

        public bool IsValidEmail
        {
            get => _isValidEmail;
            set => SetProperty(ref _isValidEmail, value, nameof(IsValidEmail));
        }

        /// <summary>
        /// Setting the address recomputes IsValidEmail: true only for non-empty text that wholly
        /// matches a local part, an @ and a domain of two or more dot-separated labels, ignoring
        /// case.
        /// </summary>
        public string EmailWhereToSend //visible also for backend as support for pdf-sending
        {
            get => _emailWhereToSend;
            set
            {
                _emailWhereToSend = value;
                IsValidEmail = !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
            }
        }

        private string _infoForPlanners;

        public string InfoForPlanners
        {
            get => _infoForPlanners;
            set => SetProperty(ref _infoForPlanners, value, nameof(InfoForPlanners));
        }

        protected override void OnSelectedReasonSelected(string _selectedReasonCode)
        {
            base.OnSelectedReasonSelected(_selectedReasonCode);
            // Copies the chosen reason's text into the planner info; an unknown code gives null,
            // which CheckReport treats as missing.
            InfoForPlanners = ReasonsList.FirstOrDefault(r => r.Code == _selectedReasonCode)?.Text;
        }


        public bool ShowEmailingPDF
        {
            get =>
                 LordaTia.Model.WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_SAR_PDF_VIA_EMAIL");
        }

        private bool _sendPdfViaEmail;

        public bool SendPdfViaEmail
        {
            get => _sendPdfViaEmail;
            set => SetProperty(ref _sendPdfViaEmail, value, nameof(SendPdfViaEmail));
        }

        public EvveTraNormalReportDEViewModel(ReportContext context, bool showCode = false, bool checkMandatoryNoticeParameter = false) : base(context, showCode, checkMandatoryNoticeParameter) { }

        public override void Initialize()
        {
            base.Initialize();
            SummaryView = "/task/report/NormalReportSummaryDE.html";
        }

        protected override List<MLOVEntry> RetrieveReportNotices()
        {
            return MLApplication.MLInstance.LOVManager.GetLov(Context.ReportTemplate.ReportName + "_DE", "REPORT_NOTICE");
        }
        protected override void FillDefaultReportEntries(MReport taskReport)
        {
            // The notice comes from a parameter keyed by the UI language in upper case, such as
            // "NormalReport_Notice_DE" for language "de".
            String noticetext = ParametersStorage.Instance.Get("NormalReport_Notice_" + MLApplication.MLInstance.Preferences.Language.ToUpper());
            NoticeText = noticetext;

            try
            {
                // Takes the e-mail of the first task contact with contact type 20. If there is
                // none or any step throws, the exception is swallowed and the address keeps its
                // current value.
                EmailWhereToSend = WCSeTask.Contacts.Where(tc => tc.ContactType == 20).ToList()[0].ContactInformation.Email;
            }
            catch (Exception) { }
            // PDF sending starts switched on exactly when the user holds the grant.
            SendPdfViaEmail = ShowEmailingPDF;
        }

        /// <summary>
        /// Calls in this class that pass all five arguments bind to this method, not the base one,
        /// so their entries set no Hidden value.
        /// </summary>
        protected void PushEntryValue(MTaskReport r, string category, string fieldname, string fieldvalue, int? sequence)
        {
            r.Entries.Add(new MReportEntry { Category = category, Fieldname = fieldname, Fieldvalue = fieldvalue, Sequence = sequence });
        }

        protected string PullEntryValue(MReport r, string category, string fieldname, int? sequence, string defaultValueIfMissing = "")
        {
            MReportEntry e = r.Entries.FirstOrDefault(re => re.Category == category && re.Fieldname == fieldname && re.Sequence == sequence);

            if (e == null || e.Fieldvalue == null)
            {
                return defaultValueIfMissing;
            }

            return e.Fieldvalue;
        }

        protected override bool CheckReport()
        {
            var ok = true;
            // Planner info and notice text are both mandatory; null and empty count alike.
            if (InfoForPlanners.IsNullOrEmpty() || NoticeText.IsNullOrEmpty())
            {
                ok = false;
            }

            // The address is checked only when sending is on and it is not empty, so sending with
            // a blank address still passes.
            if (SendPdfViaEmail && !EmailWhereToSend.IsNullOrEmpty() && !IsValidEmail)
            {
                ok = false;
            }

            if (!ok)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("NormalReport.CheckMandatoryValues", "Please check all mandatory fields!"));
                return false;
            }
            return true;
        }

        protected override void InitializeFromReport(MReport report)
        {
            base.InitializeFromReport(report);
            SelectedReasonCode = PullEntryValue(report, null, "CODE", null);
            InfoForPlanners = PullEntryValue(report, "-", "INFO_FOR_PLANNERS", null);
            NoticeText = PullEntryValue(report, null, "NOTICE", null);
            // Only a stored value equal to "True", ignoring case, turns sending on; a missing
            // entry reads as empty text and leaves it off.
            SendPdfViaEmail = String.Equals(PullEntryValue(report, "-", "SEND_PDF_VIA_EMAIL", null),
                    bool.TrueString,
                    StringComparison.CurrentCultureIgnoreCase);
            // Assigned through the property so IsValidEmail is recomputed for the stored address.
            EmailWhereToSend = PullEntryValue(report, "-", "EMAIL_PDF_ADDRESS", null);
        }

        protected override void SaveReport()
        {
            base.SaveReport();
            // Written as day.month.year hour.minute, with dots in both parts and a 24-hour clock.
            string signTime = Report.SignatureConfirmationTime.ToString("dd.MM.yyyy HH.mm");
            PushEntryValue(TaskReport, "-", "SIGNATURE_TIMESTAMP", signTime, null);
            PushEntryValue(TaskReport, "-", "MOT_VERSION", MApplication.Instance.Platform.ApplicationVersion, null);

            PushEntryValue(TaskReport, "-", "INFO_FOR_PLANNERS", InfoForPlanners, null);

            // Both branches write the same three entries, so every saved report carries them;
            // without the grant they record no sending and an empty address. The already-sent flag
            // is always saved as false.
            if (ShowEmailingPDF)
            {
                PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", SendPdfViaEmail.ToString(), null);
                PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", bool.FalseString, null);
                PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", EmailWhereToSend, null);
            }
            else
            {
                PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", bool.FalseString, null);
                PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", bool.FalseString, null);
                PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", "", null);
            }
        }
    }
}
