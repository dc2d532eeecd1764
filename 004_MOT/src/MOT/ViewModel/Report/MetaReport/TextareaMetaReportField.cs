/*
 * Holds free text whose allowed length comes from an optional "min,max" Range setting. InitData
 * parses those bounds and copies the default value. IsValidFormat checks the base format and then
 * the text length against the bounds. The text is saved to a report, and reloaded from one, as a
 * single entry under the field's internal name.
 */
using MOT.Communication.Datatypes.Report;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Report.MetaReport
{
    public class TextareaMetaReportField : MetaReportFieldBase
    {
        /// <summary>
        /// Length bounds for the text; null means this field sets no limit on that side.
        /// </summary>
        int? _minimum;
        int? _maximum;

        protected override void InitData()
        {
            int?[] range = ComputeRange(MMetaReportField.Range);
            if (range != null)
            {
                if (range[0].HasValue)
                {
                    _minimum = range[0];
                }
                if (range[1].HasValue)
                {
                    _maximum = range[1];
                }
            }

            // Assigned even when the default is null or blank, unlike in the numeric fields.
            Value = MMetaReportField.DefaultValue;
        }

        /// <summary>
        /// A blank range returns null, which InitData treats as no bounds; "10," gives a minimum of
        /// 10 and no maximum.
        /// </summary>
        int?[] ComputeRange(string range)
        {
            if (String.IsNullOrWhiteSpace(range))
            {
                return null;
            }

            try
            {
                string[] arr = range.Split(',');
                int?[] twoValues = new int?[2];

                if (arr.Length >= 1 && !String.IsNullOrWhiteSpace(arr[0]))
                {
                    twoValues[0] = Convert.ToInt32(arr[0].Trim());
                }

                if (arr.Length > 1 && !String.IsNullOrWhiteSpace(arr[1]))
                {
                    twoValues[1] = Convert.ToInt32(arr[1].Trim());
                }

                return twoValues;
            }
            catch (FormatException ex)
            {
                throw new ArgumentException($"One or more range values does not have the expected format! FieldName: {MMetaReportField.Name}", ex);
            }
        }

        public override bool IsValidFormat()
        {
            return base.IsValidFormat() && IsValidLength(GetFieldValue(), _minimum, _maximum);
        }

        public override string GetFieldValue()
        {
            return Value;
        }

        public override bool IsEmpty()
        {
            return String.IsNullOrWhiteSpace(GetFieldValue());
        }

        public override void SaveReportEntries(MReport report)
        {
            report.Entries.Add(new MReportEntry
            {
                Fieldname = MMetaReportField.InternalName,
                Fieldvalue = GetFieldValue(),
                FieldId = MMetaReportField.Id
            });
        }

        /// <summary>
        /// A null initial value keeps the default set by InitData.
        /// </summary>
        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, object> prefill)
        {
            object value = GetInitialValue(reportDictionary, prefill);
            if (value != null)
            {
                SetValue(value.ToString());
            }
        }
    }
}
