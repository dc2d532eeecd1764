/*
 * Keeps a checkbox field's text value and an integer visual state in step. The state is Checked
 * for "true", Unchecked for "false" and Undefined for anything else, compared case-insensitively
 * after trimming.
 */
using System;
using EvviRel.AppBase;

namespace MOT.ViewModel.Report.MetaReport
{
	public class BaseCheckBox : MetaReportFieldBase
	{
		protected enum VisualStateStates
		{
			Checked = 1,
			Unchecked = 0,
			Undefined = -1
		}

		private int _visualState;

		public int VisualState
		{
			get => _visualState;
			set
			{
				// Disabled fields ignore changes made through this property, while SetVisualState
				// still writes the field directly.
				if (Disabled)
					return;
				SetProperty(ref _visualState, value);
			}
		}

		/// <summary>
		/// Sets the visual state without raising the property changed event.
		/// </summary>
		public void SetVisualState(int value)
		{
			_visualState = value;
		}
		public void SetValueFromReport(string value)
		{
			string oldValue=value.ToString();
			// The "NO VALUE" marker is kept as it is and maps to Undefined; any other value is
			// lowercased first, so "True" becomes "true" and Checked.
			if(!"NO VALUE".Equals(oldValue))
			{
				oldValue= value.ToString().ToLowerInvariant();
			}
			SetValue(oldValue.ToString());
			SetVisualState(ConvertToGraphState(oldValue));
		}

		protected int ConvertToGraphState(string value)
		{
			if (value == null)
				return (int)VisualStateStates.Undefined;
			value = value.Trim().ToLowerInvariant();
			if (value == bool.TrueString.ToLowerInvariant())
				return (int)VisualStateStates.Checked;
			return value == bool.FalseString.ToLowerInvariant() ? (int)VisualStateStates.Unchecked : (int)VisualStateStates.Undefined;
		}
	}
}
