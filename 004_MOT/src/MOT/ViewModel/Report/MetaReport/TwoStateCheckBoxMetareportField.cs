/*
 * Backs a checkbox whose checked and unset values come from the field's Range as "checked,unset",
 * or default to "true" and "NO VALUE". Toggling switches Value between the two and updates
 * VisualState. The value is saved as a single report entry. Emptiness means a null value or the
 * "NO VALUE" text in any case.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Report.MetaReport
{
    /// <summary>
    /// This is a checkbox that supports a checked state and an unchecked state.
    /// The semantic values can be configured.
    /// </summary>
    public class TwoStateCheckBoxMetareportField : BaseCheckBox
    {
        private string _checkedValue;
        private string _notsetValue;

        private const string NO_VALUE = "NO VALUE";
        public TwoStateCheckBoxMetareportField()
        { }

        /// <summary>
        /// The VisualState is toggeld between its two states.
        /// </summary>
        public void VisualStateToggle()
        {
            // Toggling is refused with a warning while the field's active dialog is fulfilled.
            if (Dialog != null && DialogActive && Dialog.FulFilled)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("MetaReportLink_DialogMustBeAborted", "Please, first abort the dialog!"));
                return;
            }
            // Any value other than the checked value, including null, toggles to checked.
            if (Value == _checkedValue)
            {
                Value = _notsetValue;
            }
            else
            {
                Value = _checkedValue;
            }

            VisualState = ConvertToGraphState(Value);
        }

        protected override void InitData()
        {
            if (string.IsNullOrEmpty(this.MMetaReportField.Range) == true)
            {
                _checkedValue = bool.TrueString.ToLowerInvariant();
                _notsetValue = NO_VALUE;
            }
            else
            {
                // Example: Range "yes,no" makes "yes" the checked value and "no" the unset value;
                // any split other than exactly two parts throws.
                var strings = this.MMetaReportField.Range.Split(',');

                if (strings.Length != 2)
                {
                    throw new ArgumentException("The range value does not have the expected format. FieldName: " + this.MMetaReportField.Name);
                }

                _checkedValue = strings[0].Trim();
                _notsetValue = strings[1].Trim();
            }

            // Set value initially
            Value = this.MMetaReportField.DefaultValue ?? _notsetValue;

            // Set the visual state
            VisualState = ConvertToGraphState(MMetaReportField.DefaultValue);
        }

        public override string GetFieldValue()
        {
            return Value;
        }

        public override bool IsEmpty()
        {
            // Compares only against "NO VALUE" ignoring case, not against an unset value
            // configured in Range.
            return Value == null || Value.ToLowerInvariant() == NO_VALUE.ToLowerInvariant();
        }

        public override void SaveReportEntries(MReport report)
        {
            report.Entries.Add(new MReportEntry { Fieldname = MMetaReportField.InternalName, Fieldvalue = GetFieldValue(), FieldId = MMetaReportField.Id });
        }

        /// <summary>
        /// A missing entry keeps the value that InitData set.
        /// </summary>
        public override void InitializeFromReport(System.Collections.Generic.Dictionary<string, MReportEntry> reportDictionary, System.Collections.Generic.Dictionary<string, object> prefill)
        {
            var entryValue = GetInitialValue(reportDictionary, prefill);
            if (entryValue == null) 
                return;

            SetValueFromReport(entryValue.ToString());
        }

    }
}
