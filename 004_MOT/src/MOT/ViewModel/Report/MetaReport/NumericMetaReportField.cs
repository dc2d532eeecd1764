/*
 * Holds an integer report field as text and normalises that text through a double parse before it
 * is validated or saved. InitData reads the optional "min,max" Range into Minimum and Maximum and
 * then applies the default value. IsValidFormat, IsEmpty and SaveReportEntries all read through
 * GetFieldValue, so the normalised text is both what is checked and what is stored.
 * InitializeFromReport overwrites the default only when GetInitialValue returns a value.
 */
using MOT.Communication.Datatypes.Report;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Report.MetaReport
{
    class NumericMetaReportField : MetaReportFieldBase
    {        
        #region Private variables

        /// <summary>
        /// Bounds taken from the Range setting; a side left blank in the Range keeps its bound
        /// null.
        /// </summary>
        int? Minimum { get; set; }
        int? Maximum { get; set; }

        #endregion

        /// <summary>
        /// The range is read before the default is applied, and a blank default leaves Value
        /// untouched.
        /// </summary>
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
        /// Blank input counts as well formed here, so whether the field is required is left to
        /// other checks. Non-blank text must parse as an int after normalisation, and the base and
        /// range checks must pass too: "5.0" normalises to "5" and passes, while "5.5" stays "5.5"
        /// and fails the int parse.
        /// </summary>
        public override bool IsValidFormat()
        {
            bool try_result = false;

            if (String.IsNullOrWhiteSpace(GetFieldValue()))
            {
                try_result = true;
            }
            else
            {
                // Attention: Is overflow save!
                int try_int;
                if (int.TryParse(GetFieldValue(), out try_int))
                {
                    try_result = true;
                }
            }            

            return try_result 
                && base.IsValidFormat() 
                && IsValidRange(GetFieldValue(), Minimum, Maximum);
        }

        /// <summary>
        /// Trims Value, parses it as a double and returns that double's default string form, so "
        /// 007 " becomes "7". If parsing throws, including when Value is null, the raw Value is
        /// returned unchanged.
        /// </summary>
        public override string GetFieldValue()
        {
            try
            {
                double numeric = double.Parse(Value?.Trim());
                return numeric.ToString() ?? "";
            }
            catch
            {
            }

            return Value;
        }

        public override bool IsEmpty()
        {
            return String.IsNullOrWhiteSpace(GetFieldValue());
        }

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
        /// Splits "min,max" on commas: "5,10" gives [5,10], ",10" gives [null,10] and "5" gives
        /// [5,null]; any parts after the second are ignored. A FormatException is rethrown as an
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

        /// <summary>
        /// When GetInitialValue returns null, whatever InitData set, such as the default, stays in
        /// place.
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
