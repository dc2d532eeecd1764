/*
 * Checkbox that switches a linked dialog on or off. Its value is either "true" or the "NO VALUE"
 * marker, and DialogActive follows it. Unchecking warns that hidden screen fields will not be sent
 * and returns to the screen's navigation marker.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
    public class LinkMetaReportField : BaseCheckBox
    {
        private string _checkedValue;
        private string _notsetValue;
        
        private const string NO_VALUE = "NO VALUE";
    
		
        protected override void InitData()
        {
            _checkedValue = bool.TrueString.ToLowerInvariant();
            _notsetValue = NO_VALUE;
            Value = _notsetValue;
            // "NO VALUE" maps to Undefined, so a new link shows as neither checked nor unchecked.
            VisualState = ConvertToGraphState(_notsetValue);
        }

        public void VisualStateToggle()
        {
            bool warn=false;
            if (Value == _checkedValue)
            {
                warn = true;
                DialogActive = false;
                Value = _notsetValue;
            }
            else
            {
                this.Value = _checkedValue;
                DialogActive = true;
            }
            VisualState = ConvertToGraphState(Value);
            // The warning and navigation run after the state update, so the screen is left with
            // the link already unset.
            if(warn)
            {
                MApplication.Instance.ShowMessage((MApplication.Translate("Warning", "Warning")),
                    MApplication.Translate("MetaReportLink_HiddenScreenFieldsWarning", "Hidden Screen fileds will be not sent to server"), MessageType.Warn);
                XApplication.Instance.BackToPreviousMarker(Screen.MMetaReportScreen.Name, true);
            }
            
        }

        public override string GetFieldValue()
        {
            return Value;
        }

        public override bool IsEmpty()
        {
            // The comparison ignores case, so "no value" also counts as empty.
            return Value == null || _notsetValue.ToLowerInvariant().Equals(Value.ToLowerInvariant());
        }

        public bool IsChecked()
        {
            // Uses the visual state, not Value, so the result can differ from Value while the
            // field is disabled, because the VisualState setter ignores changes then.
            return VisualState == (int)VisualStateStates.Checked;
        }
   

        public override void SaveReportEntries(MReport report)
        {
            report.Entries.Add(
                new MReportEntry
                {
                    Fieldname = MMetaReportField.InternalName,
                    Fieldvalue = GetFieldValue(),
                    FieldId = MMetaReportField.Id
                });
        }
        
        public override void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, Object> prefill)
        {
			object initialValue = GetInitialValue(reportDictionary, prefill);
			if (initialValue == null)
				return;
			bool tb;
			// Any text that bool.TryParse accepts, "False" included, restores the checked value;
			// anything else, such as "NO VALUE", restores the unset marker.
			SetValueFromReport(bool.TryParse(initialValue.ToString(),out tb) ? _checkedValue : _notsetValue);
			DialogActive = Value == _checkedValue;
		}
       
    }
}
