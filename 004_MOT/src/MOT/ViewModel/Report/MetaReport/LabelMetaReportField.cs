/*
 * Display-only label field: it is marked validated as soon as its configuration is set, returns a
 * null value, and neither saves nor reads report entries.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Metareport.Configuration;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
    public class LabelMetaReportField : MetaReportFieldBase
    {
        public override void SetMMetaReportField(MMetaReportField value)
        {
            base.SetMMetaReportField(value);
            Validated = true;
        }

        public override string GetFieldValue()
        {
            return null;
        }

        public override void SaveReportEntries(MReport report)
        {
        }

        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, Object> prefill)
        {

        }
    }
}
