/*
 * Drives a checkbox with three states whose stored strings come from a "checked,unchecked,not set"
 * Range, or default to "true", "false" and "NO VALUE". VisualStateToggle steps Value through the
 * cycle and recomputes VisualState from it. IsEmpty reads VisualState rather than Value. Reports
 * hold one entry, which is restored through SetValueFromReport.
 */
using MOT.Communication.Datatypes.Report;
using System;
using System.Collections.Generic;
using EvviRel.AppBase;

namespace MOT.ViewModel.Report.MetaReport
{
    public class ThreeStateCheckboxMetaReportField : BaseCheckBox
    {
        #region attributes

        string _checkedValue, _uncheckedValue, _notsetValue;

        #endregion

        /// <summary>
        /// The order is not set, then unchecked, then checked, then back to not set. Any value that
        /// matches neither the checked nor the unchecked string counts as not set. The comparisons
        /// are exact and case-sensitive. While Dialog is active and FulFilled, a warning is shown
        /// and the state does not change.
        /// </summary>
        public void VisualStateToggle()
        {
            if (Dialog != null && DialogActive)
            {
                if (Dialog.FulFilled)
                {
                    MApplication.Instance.ShowMessage(
                        MApplication.Translate("Warning", "Warning"),
                        MApplication.Translate("MetaReportLink_DialogMustBeAborted", "Please, first abort the dialog!"));
                    return;
                }
            }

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
            // A custom Range must have exactly three comma-separated parts, each non-empty. The
            // parts are trimmed before use, so "Y, N, -" gives "Y", "N" and "-".
            if (String.IsNullOrEmpty(MMetaReportField.Range))
            {
                _checkedValue = true.ToString().ToLowerInvariant();
                _uncheckedValue = false.ToString().ToLowerInvariant();
                _notsetValue = "NO VALUE";
            }
            else
            {
                string[] values = MMetaReportField.Range.Split(',');
                if (values.Length != 3)
                {
                    throw new ArgumentException($"The range value does not have the expected format. FieldName: {MMetaReportField.Name}");
                }

                string c = values[0], u = values[1], n = values[2];
                if (String.IsNullOrEmpty(c) || String.IsNullOrEmpty(u) || String.IsNullOrEmpty(n))
                {
                    throw new ArgumentException($"One or more range values is missing. FieldName: {MMetaReportField.Name}");
                }

                _checkedValue = c.Trim();
                _uncheckedValue = u.Trim();
                _notsetValue = n.Trim();
            }

            // set current value here
            Value = MMetaReportField.DefaultValue ?? "NO VALUE";
            // VisualState is derived from the raw default, which may be null, while Value falls
            // back to "NO VALUE".
            VisualState = ConvertToGraphState(MMetaReportField.DefaultValue);
        }

        public override string GetFieldValue()
        {
            return this.Value;
        }

        /// <summary>
        /// Emptiness is decided by VisualState, not by the stored Value string.
        /// </summary>
        public override bool IsEmpty()
        {
            return VisualState == (int)VisualStateStates.Undefined;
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
        /// A null result from GetInitialValue keeps the default from InitData.
        /// </summary>
        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, object> prefill)
        {
            object value = GetInitialValue(reportDictionary, prefill);
            if (value != null)
            {
                SetValueFromReport(value.ToString());
            }
        }
    }
}
