/*
 * Read-only information field that shows the configured default text. It always passes format
 * checks, never counts as empty, and neither writes nor reads report entries, so its text comes
 * only from the configuration.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
    internal class InfoBoxMetaReportField : MetaReportFieldBase
    {
        protected override void InitData()
        {
            Value = MMetaReportField.DefaultValue;
        }
        
        public override bool IsValidFormat()
        {
            return true;
        }

        public override string GetFieldValue()
        {
            return Value;
        }

		public override bool IsEmpty()
		{
			return false;
		}

		public override void SaveReportEntries(MReport report)
        {
        }

        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, Object> prefill)
        {
        }
    }
}
