/*
 * Text form field, validated by a mandatory flag, an optional regular expression and a length
 * check, whose line endings are normalised when loaded.
 */
using System;
using System.Text.RegularExpressions;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Task;
using MOT.Sql;
using Newtonsoft.Json;

namespace MOT.ViewModel.Forms.Components {
	public class UITextField : UIFieldBase {
		public override bool IsValid() {
			if (ForceInvalid) {
				return false;
			}
			
			if (Field == null) {
				return false;
			}

			// An empty optional field is valid without any pattern or length check; a mandatory
			// field holding only spaces fails the check below.
			if (string.IsNullOrEmpty(ValueStr) && !Mandatory) {
				return true;
			}

			var isValid = true;

			if (Value != null && !string.IsNullOrWhiteSpace(Field.RegExp)) {
				isValid &= Regex.IsMatch(ValueStr, Field.RegExp);
			}
			
			isValid &= (!Field.Mandatory || !string.IsNullOrWhiteSpace(ValueStr));
			isValid &= CheckLen();
			return isValid;
		}

		public override object JSValue => base.JSValue;

		public override void InitWithObject(BaseClass obj, bool partiallyInitialized) {
			base.InitWithObject(obj, partiallyInitialized);
			if (Value != null) {
				// \r\n is replaced before a lone \r, because the other order would leave an extra
				// \n after each converted pair.
				Value = ValueStr.Replace("\r\n", Environment.NewLine).Replace("\r", Environment.NewLine);
				// Marked dirty only for a partial load with a non-empty value.
				Dirty = partiallyInitialized && !string.IsNullOrEmpty(ValueStr);
			}
		}

		public override object Value {
			get => base.Value;
			set {
				base.Value = value;
			}
		}
	}
}
