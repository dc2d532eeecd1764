/*
 * A title form field that is always valid and marks its field definition read-only before the base
 * class receives it.
 */
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Task;
using MOT.Sql;

namespace MOT.ViewModel.Forms.Components {
	public class UITitleField : UIFieldBase {
		protected override void SetField(IFormField value) {
			value.ReadOnly = true;
			base.SetField(value);
		}

		public override bool IsValid() {
			return true;
		}
	}
}
