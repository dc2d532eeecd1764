/*
 * Holds single-line text with optional length bounds and, when the field's GroupType is "EMAIL",
 * an e-mail format check. InitData sets the bounds, the e-mail flag and the default. IsValidFormat
 * applies the e-mail regex first and then runs the base format and length checks on the same
 * value. The text is saved to a report, and reloaded from one, as a single entry.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Report;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MOT.ViewModel.Report.MetaReport
{
    class TextboxMetaReportField : MetaReportFieldBase
    {
        int? _minimum;
        int? _maximum;

        /// <summary>
        /// Set only when GroupType equals "EMAIL" exactly; the comparison is case-sensitive.
        /// </summary>
        bool _isEmail;

        private static readonly string EMAIL_PATTERN = @"(?:[a-zA-Z0-9_\.\-\+])+\@(?:(?:[a-zA-Z0-9\-])+\.)+(?:[a-zA-Z0-9]{2,4})";

        public static readonly Regex EmailRegex = new Regex(@"^" + EMAIL_PATTERN + "$");
        public static readonly Regex EmailsRegex = new Regex(@"^" + EMAIL_PATTERN + "(?:[;]" + EMAIL_PATTERN + ")*$");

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

            _isEmail = "EMAIL".Equals(MMetaReportField.GroupType);

            // IsNullOrEmpty is used here, so a whitespace-only default is still applied.
            if (!String.IsNullOrEmpty(MMetaReportField.DefaultValue))
            {
                Value = MMetaReportField.DefaultValue;
            }
        }

        /// <summary>
        /// Blank values skip the e-mail test. A non-blank value that fails the test returns false
        /// before the base and length checks run.
        /// </summary>
        public override bool IsValidFormat()
        {
            string value = GetFieldValue();

            if (_isEmail && !String.IsNullOrWhiteSpace(value))
            {
                if (!EmailRegex.IsMatch(value))
                {
                    return false;
                }
            }

            return base.IsValidFormat() && IsValidLength(value, _minimum, _maximum);
        }

        public override string GetFieldValue()
        {
            return Value;
        }

        public override bool IsEmpty()
        {
            return String.IsNullOrWhiteSpace(GetFieldValue());
        }

        /// <summary>
        /// "3,40" limits the length to between 3 and 40; a FormatException becomes an
        /// ArgumentException that names the field.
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
