/*
 * Backs a report where the user picks a reason code from a list of values tied to the report
 * template and may add a notice text. The constructor can read a PARAMETER entry that decides
 * whether the notice is required. Initialize loads the reasons and notice presets and sets a
 * default reason, and InitializeFromReport restores the code and notice from stored entries.
 * CheckReport enforces the reason and notice rules, SaveReport rewrites the entries, and every
 * change of SelectedReasonCode calls the OnSelectedReasonSelected hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;

using EvviRel.AppBase.Model;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;

namespace MOT.ViewModel.Report
{
    public class NormalReportViewModel : BaseTaskReportViewModel
    {
        public const string STACKMARK = "NORMALREPORT";

        private string _selectedReasonCode;
        private string _noticeText;

        public string Title
        {
            get { return ReportTemplate.ReportTitle; }
        }
        

        public List<MLOVEntry> ReasonsList { get; set; }

        public List<MLOVEntry> NoticeList { get; set; }

        public string SelectedReasonCode
        {
            get { return _selectedReasonCode; }
            set 
            { 
                SetProperty(ref _selectedReasonCode, value);
                // Called even when the value is unchanged or comes from a stored report, so
                // overrides must tolerate repeated calls.
                OnSelectedReasonSelected(_selectedReasonCode);
            }
        } 

        protected virtual void OnSelectedReasonSelected(string _selectedReasonCode)
        {

        }


        public string NoticeText
        {
            get { return _noticeText; }
            set { SetProperty(ref _noticeText, value); }
        }
        

        public bool ShowLOVCode { get; protected set; }
        public bool MandatoryNotice { get; set; }

        
        public NormalReportViewModel(ReportContext context, bool showCode = false, bool checkMandatoryNoticeParameter = false) : base(context)
        {
            ShowLOVCode = showCode;
            if (checkMandatoryNoticeParameter)
            {
                var mandatoryNotice = 
                    MLApplication.MLInstance.LOVManager.GetLov(Context.ReportTemplate.ReportName, "PARAMETER").FirstOrDefault(x => x.Code.Trim() == "NOTICE_MANDATORY");

                // A missing parameter makes the notice mandatory; otherwise only the exact texts
                // 1, ENABLED or TRUE do, so "true" or "0" leave it optional. Without the
                // constructor flag, MandatoryNotice stays false.
                MandatoryNotice = (mandatoryNotice == null ||
                (mandatoryNotice.Text == "1" || mandatoryNotice.Text == "ENABLED" || mandatoryNotice.Text == "TRUE"));
            }
            
        }

        public override void Initialize()
        {
            // Loaded before base.Initialize so the reasons exist for whatever that call does; a
            // default to the first reason follows only when no code was chosen, for example from a
            // stored report.
            ReasonsList = RetrieveReportCodes();
            base.Initialize();
            if (ReasonsList.Count > 0 && SelectedReasonCode.IsNullOrEmpty())
            {
                SelectedReasonCode = ReasonsList[0].Code;
            }
            NoticeList = RetrieveReportNotices();

            SummaryView = "/task/report/NormalReportSummary.html";

            var mandatoryNotice = MLApplication.MLInstance.LOVManager.GetLov(Context.ReportTemplate.ReportName, "PARAMETER").FirstOrDefault(x => x.Code.Trim() == "NOTICE_MANDATORY");

        }

        protected virtual List<MLOVEntry> RetrieveReportCodes()
        {
            // Sorted by ShowSequence, then by Code: entries (2, B), (1, C), (1, A) come out as A,
            // C, B.
            return MLApplication.MLInstance.LOVManager.GetLov(Context.ReportTemplate.ReportName, "REPORT_CODE")
                .OrderBy(l => l.ShowSequence)
                .ThenBy(l => l.Code)
                .ToList();
        }

        protected virtual List<MLOVEntry> RetrieveReportNotices()
        {
            return MLApplication.MLInstance.LOVManager.GetLov(Context.ReportTemplate.ReportName, "REPORT_NOTICE");
        }

        protected override void FillDefaultReportEntries(MReport taskReport)
        {

        }

        protected override void InitializeFromReport(MReport taskReport)
        {
            NoticeText = "";

            // Entries are matched by field name alone, and a later entry with the same name
            // overwrites an earlier one; NoticeText was reset first, so a missing NOTICE gives an
            // empty string.
            foreach (MReportEntry entry in taskReport.Entries)
            {
                switch (entry.Fieldname)
                {
                    case "CODE":
                        SelectedReasonCode = entry.Fieldvalue;
                        break;

                    case "NOTICE":
                        NoticeText = entry.Fieldvalue;
                        break;
                    
                }
            }
        }

        protected override void SaveReport()
        {
            TaskReport.Entries.Clear();

            // The code is written even when it is null or not found among the reasons; the text
            // entries below appear only for a known code.
            TaskReport.Entries.Add(new MReportEntry
            {
                Fieldname = "CODE",
                Fieldvalue = SelectedReasonCode,
            });

            if (ReasonsList != null)
            {
                var reasonEntry = ReasonsList.FirstOrDefault(x => x.Code == SelectedReasonCode);
                if (reasonEntry != null)
                {
                    // CODE_TEXT and TEXT carry the same reason text.
                    TaskReport.Entries.Add(new MReportEntry
                    {
                        Fieldname = "CODE_TEXT",
                        Fieldvalue = reasonEntry.Text
                    });

                    TaskReport.Entries.Add(new MReportEntry
                    {
                        Fieldname = "TEXT",
                        Fieldvalue = reasonEntry.Text
                    });
                }
            }

            TaskReport.Entries.Add(new MReportEntry
            {
                Fieldname = "NOTICE",
                Fieldvalue = NoticeText
            });
        }
        
        protected override bool CheckReport()
        {
            // A reason is required only when reasons exist; with an empty list the report passes
            // without one.
            if (ReasonsList != null && ReasonsList.Any() && SelectedReasonCode.IsNullOrEmpty()) 
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("NormalReport_SelectAReason",
                        "Select a valid reason"), MessageType.Error);
                
                return false;
            }

            // A notice of only whitespace passes this check.
            if (MandatoryNotice && string.IsNullOrEmpty(NoticeText))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("NormalReport_AddNotice",
                        "Insert a notice"), MessageType.Error);

                return false;
            }

            return true;
        }

        public override string GetStackmark()
        {
            return STACKMARK;
        }

    }
}
