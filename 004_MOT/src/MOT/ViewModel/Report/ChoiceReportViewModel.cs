/*
 * Backs a report where the user picks entries from a list of values loaded for a given master and
 * group type, and adds a free-text notice. InitializeFromReport reads the stored NOTICE and CODE
 * entries of category CHOICE into Notice and SelectedCodes. SetSelectedCodes replaces the
 * selection from a comma-separated string, and CheckReport rejects an empty selection. SaveReport
 * rewrites the report entries from the current state.
 */
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.Utils;

using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report
{
    public class ChoiceReportViewModel : BaseTaskReportViewModel
    {
        public const string Stackmark = "CHOICE_REPORT_VIEW";

        /// <summary>
        /// Selectable entries, fetched once in the constructor; SaveReport uses them to turn the
        /// selected codes into code and text pairs.
        /// </summary>
        private List<MLOVEntry> _choices;
        private string _notice;
        private string _reportTitle;

        public List<MLOVEntry> Choices
        {
            get { return _choices; }
            set { SetProperty(ref _choices, value); }
        }

        public List<string> SelectedCodes { get; set; }


        public string Notice
        {
            get { return _notice; }
            set { SetProperty(ref _notice, value); }
        }

        public string ReportTitle
        {
            get { return _reportTitle; }
            set { SetProperty(ref _reportTitle, value); }
        }

        public ChoiceReportViewModel(ReportContext context, string LOVMasterType, string LOVGroupType) : base(context)
        {
            _choices = MLApplication.MLInstance.LOVManager.GetLov(LOVMasterType, LOVGroupType);
            _reportTitle = context.ReportTemplate.ReportTitle;
            SelectedCodes = new List<string>();
        }

        protected override void FillDefaultReportEntries(MReport taskReport)
        {
        }

        protected override void InitializeFromReport(MReport taskReport)
        {
            var notice = taskReport.GetEntryValue("CHOICE", "NOTICE");
            // A report without a stored notice yields an empty string rather than null.
            Notice = notice == null ? string.Empty : notice.Fieldvalue;

            // Every CODE entry of category CHOICE is taken in stored order; the TEXT entries
            // written next to them are not read back.
            var choiceCodes = taskReport.Entries.Where(e => e.Category == "CHOICE" && e.Fieldname == "CODE").Select(e => e.Fieldvalue);
            SelectedCodes = new List<string>(choiceCodes);
        }

        protected override void SaveReport()
        {
            TaskReport.Entries.Clear();

            TaskReport.Entries.Add(new MReportEntry
            {
                Category = "CHOICE",
                Fieldname = "NOTICE",
                Fieldvalue = Notice
            });

            // Keeps the order of SelectedCodes and drops codes with no matching entry; for
            // example, codes B, X, A against entries A and B give B, then A.
            var selectedChoices = SelectedCodes.Join(_choices, c => c, e => e.Code, (c, entry) => entry);

            int index = 0;
            if (!selectedChoices.IsNullOrEmpty())
            {
                foreach (var selectedChoice in selectedChoices)
                {
                    // Each selected entry writes a CODE and a TEXT entry that share one Sequence,
                    // and only the second one increments it, so two selections give sequences 0,
                    // 0, 1, 1.
                    TaskReport.Entries.Add(new MReportEntry
                    {
                        Category = "CHOICE",
                        Fieldname = "CODE",
                        Fieldvalue = selectedChoice.Code,
                        Sequence = index
                    });
                    
                    TaskReport.Entries.Add(new MReportEntry
                    {
                        Category = "CHOICE",
                        Fieldname = "TEXT",
                        Fieldvalue = selectedChoice.Text,
                        Sequence = index++
                    });
                }
            }
        }

        protected override bool CheckReport()
        {
            if (SelectedCodes == null || SelectedCodes.Count == 0)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ChoiceReportViewModel.PleaseCheckList",
                        "Please check List!"), MessageType.Error);
  
                return false;
            }
            return true;
        }

        public void SetSelectedCodes(string codes)
        {
            // Clears the existing list in place rather than replacing it, so a null or empty
            // string leaves nothing selected.
            SelectedCodes.Clear();
            if (!codes.IsNullOrEmpty())
            {
                // Parts are not trimmed and empty parts are kept, so "A,,B" yields A, an empty
                // code and B.
                SelectedCodes.AddRange(codes.Split(','));
            }
        }

        public override string GetStackmark()
        {
            return Stackmark;
        }
    }
}
