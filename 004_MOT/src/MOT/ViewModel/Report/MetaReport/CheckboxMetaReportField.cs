/*
 * Checkbox field whose checked and unchecked texts come from the field's Range. The user toggles
 * it, and it is saved as one report entry holding the current text.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
	internal class CheckboxMetaReportField : BaseCheckBox
	{
		private string _trueValue;
		private string _falseValue;

		public void VisualStateToggle()
		{
			// The first condition guards the second. With no dialog the toggle always proceeds;
			// with an active, fulfilled dialog it is refused with a warning.
			if(this.Dialog != null)
			if (DialogActive && this.Dialog.FulFilled)
			{
				MApplication.Instance.ShowMessage((MApplication.Translate("Warning", "Warning")),
					MApplication.Translate("MetaReportLink_DialogMustBeAborted", "Please, first abort the dialog!"), MessageType.Warn);
				return;
			}
				
			// Any value other than the true value, "NO VALUE" included, switches to the true
			// value.
			if (Value == _trueValue)
			{
				Value = _falseValue;
			}
			else
			{
				Value = _trueValue;
			}
			VisualState = ConvertToGraphState(Value);
		}

		protected override void InitData()
		{
			if (string.IsNullOrEmpty(MMetaReportField.Range))
			{
				_trueValue = bool.TrueString.ToLowerInvariant();
				_falseValue = bool.FalseString.ToLowerInvariant();
			}
			else
			{
				// Range must have exactly two non-empty parts: "yes,no" gives the true value "yes"
				// and the false value "no". Any other shape throws an ArgumentException naming the
				// field.
				string[] parts = MMetaReportField.Range.Split(',');
				if (parts.Length != 2)
					throw new ArgumentException("The range value does not have the expected format. FieldName: " + MMetaReportField.Name);
				string leftSide = parts[0];
				string rightSide = parts[1];
				if (string.IsNullOrEmpty(leftSide) || string.IsNullOrEmpty(rightSide))
					throw new ArgumentException("One or more range values is missing. FieldName: " + MMetaReportField.Name);
				_trueValue = leftSide.Trim();
				_falseValue = rightSide.Trim();
			}
			Value = MMetaReportField.DefaultValue ?? "NO VALUE";
			// ConvertToGraphState recognises only "true" and "false", so a null default gives
			// Undefined.
			VisualState = ConvertToGraphState(MMetaReportField.DefaultValue);
		}

		public override string GetFieldValue()
		{
			return Value;
		}

		public override void SaveReportEntries(MReport report)
		{
			report.Entries.Add(
				new MReportEntry
				{
					Fieldname = MMetaReportField.InternalName,
					Fieldvalue = GetFieldValue(),
					FieldId=MMetaReportField.Id
				});
		}

		public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, Object> prefill)
		{
			object initialValue = GetInitialValue(reportDictionary, prefill);
			if (initialValue == null)
				return;
			
			string value = initialValue.ToString();
			SetValue(value);
			// Only an exact match of the true value counts as checked; any other stored text, "NO
			// VALUE" included, shows as unchecked.
			if (_trueValue == value)
			{
				SetVisualState((int)VisualStateStates.Checked);
			}
			else
			{
				SetVisualState((int)VisualStateStates.Unchecked);
			}
		}
	}
}
