/*
 * Holds an integer report field whose text is validated and saved exactly as entered, without the
 * double normalisation that NumericMetaReportField applies. InitData loads the optional "min,max"
 * bounds before it applies the default. IsValidFormat combines an int conversion check with the
 * base format check and with IsValidRange against those bounds. The value is written to a report,
 * and read back from one, as a single entry under the field's internal name.
 */
using MOT.Communication.Datatypes.Report;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Report.MetaReport
{
    public class NumericRefMetaReportField : MetaReportFieldBase
    {
        #region Private variables

        int? Minimum { get; set; }
        int? Maximum { get; set; }

        #endregion

        protected override void InitData()
        {
            // Range
            InitRangeValues();

            // Default value
            if (!String.IsNullOrWhiteSpace(MMetaReportField.DefaultValue))
            {
                Value = MMetaReportField.DefaultValue;
            }
        }

        /// <summary>
        /// Blank text is accepted here and left to other checks. Non-blank text must convert to
        /// int, so "5.0" and "abc" both fail. The conditions are joined with &amp;&amp;, so the
        /// base and range checks run only after the conversion has succeeded.
        /// </summary>
        public override bool IsValidFormat()
        {
            bool valid = false;

            if (!String.IsNullOrWhiteSpace(GetFieldValue()))
            {
                try
                {
                    // Convert.ToInt32 throws OverflowException for values beyond int, which
                    // counts as invalid.
                    Convert.ToInt32(GetFieldValue());
                    valid = true;
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
            }
            else
            {
                valid = true;
            }

            return valid
                && base.IsValidFormat()
                && IsValidRange(GetFieldValue(), Minimum, Maximum);
        }

        /// <summary>
        /// Returns the raw Value without trimming, so saved entries carry exactly what was typed.
        /// </summary>
        public override string GetFieldValue()
        {
            return Value;
        }

        public override bool IsEmpty()
        {
            return String.IsNullOrWhiteSpace(GetFieldValue());
        }

        /// <summary>
        /// This is only called with a non-blank Range, so ComputeRange never returns null here; a
        /// side left blank keeps its bound null.
        /// </summary>
        protected void InitRangeValues()
        {
            if (!String.IsNullOrWhiteSpace(MMetaReportField.Range))
            {
                int?[] range = ComputeRange(MMetaReportField.Range);

                if (range[0].HasValue)
                {
                    Minimum = range[0];
                }
                if (range[1].HasValue)
                {
                    Maximum = range[1];
                }
            }
        }

        /// <summary>
        /// Example: " 3 , 12" gives Minimum 3 and Maximum 12 after trimming. A FormatException from
        /// either side becomes an ArgumentException that carries the field name, and it propagates
        /// out of InitData.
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

        public override void SaveReportEntries(MReport report)
        {
            report.Entries.Add(new MReportEntry()
            {
                Fieldname = MMetaReportField.InternalName,
                Fieldvalue = GetFieldValue(),
                FieldId = MMetaReportField.Id
            });
        }

        /// <summary>
        /// A null result from GetInitialValue leaves the default in place; otherwise the value's
        /// string form is passed to SetValue.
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
