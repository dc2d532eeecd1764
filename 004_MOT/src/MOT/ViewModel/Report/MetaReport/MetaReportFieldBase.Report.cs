using System.Collections.Generic;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
    /// <summary>
    /// How a meta report field reads its value, stores it as a report entry and is filled again
    /// from a stored report (or the network's prefill). Field types with other values override.
    /// </summary>
    public partial class MetaReportFieldBase
    {
        public virtual string GetFieldValue()
        {
            return Value;
        }

        public virtual void SaveReportEntries(MReport report)
        {
            report.Entries.Add(new MReportEntry()
            {
                Fieldname = MMetaReportField.InternalName,
                Fieldvalue = GetFieldValue(),
                FieldId = MMetaReportField.Id
            });
        }

        public virtual void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, object> prefill)
        {
            object value = GetInitialValue(reportDictionary, prefill);
            if (value != null)
            {
                SetValue(value.ToString());
            }
        }
    }
}
