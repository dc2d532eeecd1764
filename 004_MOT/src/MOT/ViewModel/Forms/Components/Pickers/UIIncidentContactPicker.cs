/*
 * Lets the user pick one of a task's incident contacts and stores it in this field as a JSON
 * string. OnPick clones the task's contacts and builds an in-memory form with one grid screen per
 * contact. It opens that form in a web view and registers IncidentContactSelected as the confirm
 * callback. The callback reads the screens back by index, serializes the first checked clone with
 * ISO dates in UTC and navigates back. SetDefaultValue uses the same serializer settings, so a
 * default and a picked contact give JSON of the same shape.
 */
using System.Linq;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task.sync.incident;
using MOT.ViewModel.Forms;
using Newtonsoft.Json;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Forms.Components.Pickers {
	public class UIIncidentContactPicker : UIEntityPicker {
		public const string Descriptior = "TaskContactDescriptor";

		/// <summary>
		/// The readable text is the field's label, not the picked contact, and each call also hides
		/// that label.
		/// </summary>
		protected override string _toReadableStr() {
			Field.HideLabel = true;
			return Label;
		}

		protected override void SetField(IFormField value) {
			base.SetField(value);
			Field.TransientValue = true;
		}

		/// <summary>
		/// Clones of the task's contacts, in the same order as the screens of ContactsForm;
		/// IncidentContactSelected relies on screen i belonging to clone i.
		/// </summary>
		System.Collections.Generic.List<Sql.BaseClass> IncidentContactCopy;
		UIForm ContactsForm;
		
		/// <summary>
		/// Does nothing when the context object is not an MTask. Each use of versionID takes the
		/// next lower number: the form gets -1, the first contact's ten fields get -2 to -11, and
		/// the second contact's fields get -12 to -21.
		/// </summary>
		protected override void OnPick() {
			MTask tsk = _context.Object as MTask;
			if (tsk == null) {
				return;
			}

			int versionID = -1;

			MForm contacts = new MForm();
			contacts.VersionId = versionID--;
			contacts.FormName = "Task contacts";
			contacts.FormLabel = MLApplication.Translate("TaskContact.Title", "Task contacts");
			contacts.Screens = new System.Collections.Generic.List<IFormScreen>();

			// Working on clones keeps the Selected flag set below off the task's own contact
			// objects.
			IncidentContactCopy = tsk.IncidentContacts.Select(x => x.Clone()).ToList();

			var ctypeConv = new Converters.ContactTypeToStringConverter();

			int ScreenIdx = 0;
			foreach (var ic in  IncidentContactCopy) {
				ic.SetField("Selected", false);
				MFormScreen scr = new MFormScreen();
				scr.LayoutType = "GRID";
				scr.Name = "EntityPickerScreenName_" + ScreenIdx;
				int type = -1;
				// TryParse leaves type at 0 when the text is not a number, and the converter then
				// gets the raw field value instead; "3" passes 3, while a non-numeric text passes
				// the text itself.
				int.TryParse(ic.GetField("Type")?.ToString(), out type);
				var typeTxt = ctypeConv.Convert(type > 0 ? type : ic.GetField("Type"));
				scr.Title = "";
				scr.Fields = new System.Collections.Generic.List<IFormField>();
				contacts.Screens.Add(scr);
				// Field names carry the screen index as a prefix, as in 0:Selected and 1:Selected,
				// and the checkbox script finds the other checkboxes by that name. When one box is
				// checked, the script unchecks every other screen's box, so at most one stays
				// selected. The contact count is fixed into the script when the form is built, and
				// doubled braces are literal braces in the interpolated string.
				scr.Fields = new System.Collections.Generic.List<IFormField>(

					new MFormField[] {
						new MFormField {Id = versionID--, Row = 1, Col = 1, Label =MLApplication.Translate("TaskContactForm.Select", "Select"), HideLabel = true, FieldName = ScreenIdx.ToString() + ":Selected", Property = "selected", FieldType = "Checkbox", DefaultValue = "", TextColor = "black", Writable = true, OnChangeScript=$@" 
                           var sel = Field.getValue();
                           if (sel){{
                             for(var i=0;i<{IncidentContactCopy.Count};i++) {{
                               if(i=={ScreenIdx}) continue;
                               var otherCheck = Form.find(i+':Selected');
                               otherCheck.setValue(false);
                             }}
                           }}
                        "},
						new MFormField {Id = versionID--, Row = 2, Col = 1, Label =MLApplication.Translate("TaskContactForm.Name", "Name"), FieldName = ScreenIdx.ToString() + ":Name", Property = "name", FieldType = "Text", DefaultValue = ic.GetField("FirstName") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 2, Col = 2, Label =MLApplication.Translate("TaskContactForm.LastName", "LastName"), FieldName = ScreenIdx.ToString() + ":LastName", Property = "lastName", FieldType = "Text", DefaultValue = ic.GetField("LastName") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 3, Col = 1, Label =MLApplication.Translate("TaskContactForm.Street", "Street"), FieldName = ScreenIdx.ToString() + ":Street", Property = "street", FieldType = "Text", DefaultValue = ic.GetField("Street") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 3, Col = 2, Label =MLApplication.Translate("TaskContactForm.HouseNr", "HouseNr"), FieldName = ScreenIdx.ToString() + ":HouseNr", Property = "houseNr", FieldType = "Text", DefaultValue = ic.GetField("HouseNr") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 4, Col = 1, Label =MLApplication.Translate("TaskContactForm.ZipCode", "ZipCode"), FieldName = ScreenIdx.ToString() + ":ZipCode", Property = "zipCode", FieldType = "Text", DefaultValue = ic.GetField("ZipCode") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 4, Col = 2, Label =MLApplication.Translate("TaskContactForm.City", "City"), FieldName = ScreenIdx.ToString() + ":City", Property = "city", FieldType = "Text", DefaultValue = ic.GetField("City") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 5, Col = 1, Label = MLApplication.Translate("TaskContactForm.Phone", "Phone"), FieldName = ScreenIdx.ToString() + ":Phone", Property = "phone", FieldType = "Text", DefaultValue = ic.GetField("Phone") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 5, Col = 2, Label = MLApplication.Translate("TaskContactForm.Email", "Email"), FieldName = ScreenIdx.ToString() + ":Email", Property = "email", FieldType = "Text", DefaultValue = ic.GetField("Email") as string, TextColor = "black", ReadOnly = true, Nullable = true},
						new MFormField {Id = versionID--, Row = 6, Colspan=2, Label =MLApplication.Translate("TaskContactForm.ContactType", "Contact Type"), FieldName = ScreenIdx.ToString() + ":Type", Property = "type", FieldType = "Text", DefaultValue = typeTxt, TextColor = "black", ReadOnly = true, Nullable = true }
					}
				);
				ScreenIdx++;
			}

			var uiModel = new UIFormModel(tsk);
			ContactsForm = new UIForm(FormContext.New(tsk), contacts, null);
			uiModel.SetUIForm(ContactsForm);
			uiModel.ConfirmedCallback = IncidentContactSelected;
			var stepXCS = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/forms/Form.html", uiModel);
			// When the field's form has a view model, the screen stack is first unwound to it, and
			// the contact form is then pushed on top.
			if (Form.FormHandler != null && Form.FormHandler.ViewModel != null) {
				EvviRel.AppBase.X.XApplication.Instance.BackToFirstScreenModel(Form.FormHandler.ViewModel);
			}
			EvviRel.AppBase.X.XApplication.Instance.NavigateTo(stepXCS, EvviRel.AppBase.Gui.NavigationType.Back);
		}

		/// <summary>
		/// A null contact leaves the current value unchanged.
		/// </summary>
		public void SetDefaultValue(QrIncidentContact ic) {
			if(ic == null) {
				return;
			}
			var serizSetting = new JsonSerializerSettings {
				 DateFormatHandling = DateFormatHandling.IsoDateFormat,
				 DateParseHandling = DateParseHandling.DateTime,
				 DateTimeZoneHandling = DateTimeZoneHandling.Utc
			};
			var ctStr = JsonConvert.SerializeObject(ic, serizSetting);
			SetValue(ctStr);
		}

		/// <summary>
		/// Walks the screens in order and takes the first whose selected checkbox is checked;
		/// screens without such a checkbox are skipped, and if none is checked the value stays as
		/// it was.
		/// </summary>
		private void IncidentContactSelected(){
			for (int i = 0; i < IncidentContactCopy.Count; i++) {
				var chk = ContactsForm.Screens[i].Fields.FirstOrDefault(x => x.Field.Property == "selected") as UICheckboxField;
				if (chk != null) {
					if (chk.Checked) {
						var serizSetting = new JsonSerializerSettings {
							DateFormatHandling = DateFormatHandling.IsoDateFormat,
							DateParseHandling = DateParseHandling.DateTime,
							DateTimeZoneHandling = DateTimeZoneHandling.Utc
						};
						var ctStr = JsonConvert.SerializeObject(IncidentContactCopy[i], serizSetting);
						SetValue(ctStr);
						break;
					}
				}
			}
			// Returns to the form's own view model when there is one; otherwise it goes back a
			// single screen.
			if (Form.FormHandler != null && Form.FormHandler.ViewModel != null) {
				EvviRel.AppBase.X.XApplication.Instance.BackToFirstScreenModel(Form.FormHandler.ViewModel);
				return;
			}
			EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
		}
	}
}
