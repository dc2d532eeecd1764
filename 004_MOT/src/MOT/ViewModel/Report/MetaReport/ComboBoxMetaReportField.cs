/*
 * Drop-down field backed by a list of values, loaded by report name and list name taken from the
 * field's Range. Choosing a code looks up its entry, and the code and the entry's text are saved
 * as two report entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Helpers;

namespace MOT.ViewModel.Report.MetaReport
{
    internal class ComboBoxMetaReportField : MetaReportFieldBase
    {
        protected MLOVEntry SelectedValue;

        public List<MLOVEntry> Values { get; set; }

        public string ReportName { get; set; }

        public string  SelectedText => LovHelper.GetSelectedLanguageText(Values, SelectedCode, Screen.mrVM.Language);

        public virtual string SelectedCode
        {
            get => SelectedValue?.Code;

            set
            {
                // Value takes the code even when no entry matches. SelectedValue is then null, so
                // IsEmpty returns true and saving writes empty strings.
                SelectedValue = (from r in Values where r.Code == value select r).FirstOrDefault();
                Value = value;
                OnPropertyChanged(nameof(SelectedText));
            }
        }


        public override bool IsEmpty()
		{
			return SelectedValue == null;
		}

		public override string GetFieldValue()
        {
            return SelectedCode;
        }

        protected override void InitData()
        {
            string reportName = ReportName;

            string lovName = null;
            // Only the part before the first comma is used. "ORDER.STATUS,x" gives report ORDER
            // and list STATUS, while "STATUS" alone keeps ReportName as the report.
            string[] parts = MMetaReportField.Range.Split(',')[0].Split('.');
            if (parts.Length == 2)
            {
                reportName = parts[0];
                lovName = parts[1];
            }
            else
            {
                lovName = parts[0];
            }

            Values = MLApplication.MLInstance.LOVManager.GetLov(reportName, lovName, true);

        }
        public override void SaveReportEntries(MReport report)
        {
            string code = SelectedValue != null ? SelectedValue.Code : string.Empty;
            string text = SelectedValue != null ? SelectedValue.Text : string.Empty;

            report.Entries.Add(
            new MReportEntry
            {
				Fieldname = MMetaReportField.InternalName,
                Fieldvalue = code,
                FieldId=MMetaReportField.Id
            });
            // A second entry, with a "_CODETEXT" suffix and the same field id, keeps the visible
            // text next to the code.
            report.Entries.Add(
            new MReportEntry
            {
				Fieldname = MMetaReportField.InternalName  + "_CODETEXT",
                Fieldvalue = text,
                FieldId = MMetaReportField.Id
            });
        }

        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, Object> prefill)
        {
			object initialValue = GetInitialValue(reportDictionary, prefill);
			// With no stored or prefilled value, the current selection is left unchanged.
			if (initialValue == null)
				return;
			SelectedCode = initialValue.ToString();
        }
    }
}
