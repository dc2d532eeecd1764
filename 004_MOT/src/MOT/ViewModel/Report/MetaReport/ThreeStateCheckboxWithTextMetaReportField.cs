/*
 * Combines a three-state checkbox with a free-text box, configured by a Range of three to five
 * comma-separated parts. InitData expands the Range into the three state strings and the length
 * bounds, then sets Value and VisualState from the default. Validation looks mainly at TextValue:
 * an unchecked state requires text, and non-blank text must pass the base check, the length bounds
 * and the field's regular expression. The checkbox value and the text are saved as two entries,
 * the text under the suffix "_TEXT", and read back using the same suffix.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Report;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Report.MetaReport
{
    public class ThreeStateCheckboxWithTextMetaReportField : BaseCheckBox
    {
        #region attributes

        string _checkedValue,
               _uncheckedValue,
               _notsetValue;
        
        /// <summary>
        /// Length bounds for TextValue, taken from the fourth and fifth parts of the Range.
        /// </summary>
        int? _minimum;
        int? _maximum;

        string _textValue;
        /// <summary>
        /// Each change schedules TriggerRevalidate through PostponeExecuteInUI, so validation runs
        /// again after the text changes, including when a report is loaded.
        /// </summary>
        public string TextValue
        {
            get 
            { 
                return _textValue;
            }
            set 
            { 
                this.SetProperty(ref _textValue, value);
                MApplication.Instance.PostponeExecuteInUI(TriggerRevalidate);
            }
        }
        #endregion

        /// <summary>
        /// Follows the same cycle as the plain three-state checkbox (not set, then unchecked, then
        /// checked), but without the dialog guard.
        /// </summary>
        public void VisualStateToggle()
        {
            if (Value == _checkedValue)
            {
                Value = _notsetValue;
            }
            else if (Value == _uncheckedValue)
            {
                Value = _checkedValue;
            }
            else
            {
                Value = _uncheckedValue;
            }

            VisualState = ConvertToGraphState(Value);
        }

        protected override void InitData()
        {
            string[] values = ExtractRangeValues(MMetaReportField.Range);

            if (values != null)
            {
                _checkedValue = values[0];
                _uncheckedValue = values[1];
                _notsetValue = values[2];

                // Both conversions share one try block, so a bad minimum also skips the maximum:
                // "Y,N,-,x,50" leaves both bounds null. A null fifth slot, as produced for three
                // or four parts, leaves the maximum unset.
                try
                {
                    if (values[3] != null) _minimum = Convert.ToInt32(values[3].Trim());
                    if (values[4] != null) _maximum = Convert.ToInt32(values[4].Trim());
                }
                catch (FormatException) { }
            }

            // set current value here
            Value = MMetaReportField.DefaultValue ?? "NO VALUE";
            // VisualState is set from the current value here.
            VisualState = ConvertToGraphState(Value);
        }

        public override string GetFieldValue()
        {
            return this.Value;
        }

        public override bool IsEmpty()
        {
            return VisualState == (int)VisualStateStates.Undefined;
        }

        /// <summary>
        /// Returns five slots in the order checked, unchecked, not set, minimum, maximum. A blank
        /// Range gives "true", "false", "NO VALUE", a minimum of "0" and no maximum. Three parts
        /// add the minimum "0", four parts supply the minimum, and five supply both, for example
        /// "Y,N,-,2,50". Any other count throws an ArgumentException that names the field.
        /// </summary>
        private string[] ExtractRangeValues(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return new string[] { "true", "false", "NO VALUE", "0", null };
            }

            string[] temp = s.Split(',');
            switch (temp.Length)
            {
                case 3:
                    if (temp[0] == null || temp[1] == null || temp[2] == null)
                        throw new ArgumentException("Range format error, expected three comma separated values, field: " + MMetaReportField.Name);
                    return new string[] { temp[0].Trim(), temp[1].Trim(), temp[2].Trim(), "0", null };
                case 4:
                    if (temp[0] == null || temp[1] == null || temp[2] == null || temp[3] == null)
                        throw new ArgumentException("Range format error, expected four comma separated values, field: " + MMetaReportField.Name);
                    return new string[] { temp[0].Trim(), temp[1].Trim(), temp[2].Trim(), temp[3].Trim(), null };
                case 5:
                    if (temp[0] == null || temp[1] == null || temp[2] == null || temp[3] == null || temp[4] == null)
                        throw new ArgumentException("Range format error, expected five comma separated values, field: " + MMetaReportField.Name);
                    return new string[] { temp[0].Trim(), temp[1].Trim(), temp[2].Trim(), temp[3].Trim(), temp[4].Trim() };
                default:
                    throw new ArgumentException("Range format error, expected 3,4 or 5 comma separated values, field: " + MMetaReportField.Name);
            }
        }

        /// <summary>
        /// An unchecked state with blank text is invalid, so text is required only in that state.
        /// Otherwise blank text is accepted, and non-blank text must pass the base check and fall
        /// within the length bounds.
        /// </summary>
        public override bool IsValidFormat()
        {
            if (VisualState == (int)VisualStateStates.Unchecked && String.IsNullOrWhiteSpace(TextValue))
            {
                return false;
            }

            // text box, if not filled in then it's okay here
            if (String.IsNullOrWhiteSpace(TextValue))
            {
                return true;
            }
            else
            {
                return base.IsValidFormat() && IsValidLength(TextValue, _minimum, _maximum);
            }
        }

        /// <summary>
        /// Tests the regular expression against TextValue, not against the checkbox value, and
        /// skips the test when either the pattern or the text is blank.
        /// </summary>
        public override bool IsValidRegularExpression()
        {
            string value = TextValue;
            if (String.IsNullOrWhiteSpace(MMetaReportField.RegularExpression) || String.IsNullOrWhiteSpace(value))
            {
                return true;
            }
            return ExactMatch(value, MMetaReportField.RegularExpression);
        }

        /// <summary>
        /// The second entry's name adds "_TEXT" to the internal name, the same suffix that
        /// InitializeFromReport reads back.
        /// </summary>
        public override void SaveReportEntries(MReport report)
        {
            report.Entries.Add(new MReportEntry()
            {
                Fieldname = MMetaReportField.InternalName,
                Fieldvalue = GetFieldValue(),
                FieldId = MMetaReportField.Id,
            });

            report.Entries.Add(new MReportEntry()
            {
                Fieldname = MMetaReportField.InternalName + "_TEXT",
                Fieldvalue = TextValue,
                FieldId = MMetaReportField.Id,
            });
        }

        /// <summary>
        /// The checkbox value is restored first and the text second. A null result for either part
        /// leaves that part at its default.
        /// </summary>
        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, object> prefill)
        {
            object value = GetInitialValue(reportDictionary, prefill);
            if (value != null)
            {
                SetValueFromReport(value.ToString());
            }

            object textValue = GetInitialValue(reportDictionary, prefill, "_TEXT");
            if (textValue != null)
            {
                TextValue = textValue.ToString();
            }
        }
    }
}
