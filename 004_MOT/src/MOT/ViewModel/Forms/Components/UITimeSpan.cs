/*
 * Exposes the field value as an integer, reading null as 0 and unparsable text as 0 with a logged
 * warning; the setter stores the integer and raises TimeSpanValue.
 */
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Task;
using MOT.Sql;

namespace MOT.ViewModel.Forms.Components {
	public class UITimeSpan : UIFieldBase {
		public int TimeSpanValue {
			get {
				if (Value == null) {
					return 0;
				}

				if (int.TryParse(Value?.ToString() ?? "", out var val)) {
					return val;	
				}

				Logger.warn($"[UITimeSpan] {Field.FieldName}: unable to parse value: '{ValueStr}'");
				return 0;
			}

			set {
				Value = value;
				OnPropertyChanged("TimeSpanValue");
			}
		}
	}
}
