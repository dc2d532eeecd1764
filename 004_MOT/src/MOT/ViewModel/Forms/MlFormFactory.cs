/*
 * Turns one form-field definition into the UI component that edits or shows it, choosing the
 * component class from the definition's FieldType string. CreateUiField is the single entry point:
 * it picks a component per type, attaches the definition to it and validates it before returning.
 * Some choices go through protected helpers: entity and code pickers are chosen by the
 * definition's Descriptor. Checklist and custom fields go through virtual hooks that a subclass
 * can override. Plain text fields become combo boxes with text when a list of values exists for
 * the field's master or code type. GetUserList separately loads the users offered by the user
 * picker.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using MOT.Managers.Form;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Forms.Components.Pickers;
using MOT.ViewModel.Forms.Pickers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Sql.entitypickers;
using MOT.Storage;
using MOT.ViewModel.Forms;
using Log = EvviRel.AppBase.Log;


namespace MOT.ViewModel.Forms
{
    public class MlFormFactory
    {
        /// <summary>
        /// Each case's `when` guard is tested in order and the first match wins, so a type matched
        /// by an earlier case never reaches a later one. A null FieldType matches no `String _`
        /// pattern and falls to the default plain UIFieldBase.
        /// </summary>
        public virtual UIFieldBase CreateUiField(IFormField ff)
        {
            UIFieldBase field;
            switch (ff.FieldType)
            {
                // Both the plain combo and the HQL radio group are shown with the same combo box
                // component.
                case String _ when ff.FieldType == FormFieldType.COMBOBOX.Name ||
                                   ff.FieldType == FormFieldType.HQL_LOV_RADIOGROUP.Name:
                    field = new UIComboBox();
                    break;
                case String _ when ff.FieldType == FormFieldType.CASCADE_COMBO.Name:
                {
                    // Parameters is parsed as JSON and its "parent" token names the field this
                    // combo depends on; for example {"parent":"country"} gives ParentFieldName
                    // "country". With no Parameters, or no "parent" token, ParentFieldName is
                    // null. Parameters that do not parse to a JSON object or array leave `as
                    // JContainer` null before SelectToken is called.
                    var parentField = ff.Parameters != null
                        ? (((JsonConvert.DeserializeObject(ff.Parameters)) as JContainer).SelectToken("parent"))
                        ?.ToString()
                        : null;
                    field = new UICascadeComboBox() {ParentFieldName = parentField};
                    break;
                }
                case String _ when ff.FieldType == FormFieldType.CHECKLIST.Name ||
                                ff.FieldType == FormFieldType.CHECKLIST_AREA.Name:
                    field = CreateCheckListField();
                    break;
                case String _ when ff.FieldType == FormFieldType.DATE.Name:
                    field = new UIDateField();
                    break;
                case String _ when ff.FieldType == FormFieldType.DATETIME.Name:
                    field = new UIDateTimeField();
                    break;
                case String _ when ff.FieldType == FormFieldType.NUMERIC.Name:
                    field = new UINumericField();
                    break;
                // Titles are display-only, so they are made read-only as soon as they are created.
                case String _ when ff.FieldType == FormFieldType.TITLEAREA.Name ||
                                ff.FieldType == FormFieldType.TITLE.Name:
                    field = new UITitleField();
                    field.MakeReadOnly(true);
                    break;
                case String _ when ff.FieldType == FormFieldType.TEXT.Name || ff.FieldType == FormFieldType.TEXTBOX.Name:
                {
                    // The object initializer runs after the constructor, so the values set below
                    // are the ones the lookup uses, whatever the constructor arguments were.
                    var filterDepartment = new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null)
                    {
                        //defaultFirstValue - whether to automatically assign the first value in a combo box to this field
                        defaultFirstValue = false,
                        //defaultFirstText - default text for first value in combo box
                        defaultFirstText = "",
                        //count - Maximum number of records per proxy request
                        count = int.MaxValue,
                        //subLovs - list all values from a list, also ones which are below the root level
                        subLovs = false,
                        //filter - a text to filter the resulting list with
                        filter = null,
                        //searchCode - whether HQL queries should match the search string with the code column
                        searchCode = false,
                        //searchText - whether HQL queries should match the search string with the text column
                        searchText = false,
                        //onlyRoot - list only values which are on the root level
                        onlyRoot = true,
                        //fromCache - list values from cache if not null
                        fromCache = false
                    };
                    List<MLOVEntry> lovs = null;
                    // The value list is looked up only when the definition names a master or a
                    // code type; otherwise lovs stays null and the field stays plain text.
                    if (!ff.Mastertype.IsNullOrEmpty() ||
                        !ff.Codetype.IsNullOrEmpty())
                    {
                        // `??` falls back to Codetype only when Mastertype is null; an empty
                        // Mastertype is passed as it is.
                        lovs = MLApplication.MLInstance.LOVManager.GetLov(ff.Mastertype ?? ff.Codetype, ff.Codetype,
                            filterDepartment);
                    }

                    // A null or empty list means there are no values to offer, so the user gets a
                    // free text field.
                    if (lovs.IsNullOrEmpty())
                    {
                        field = new UITextField();
                    }
                    else
                    {
                        field = new UIComboBoxWithText();
                        // This rewrites FieldType on the definition that was passed in. Anything
                        // that reads ff.FieldType afterwards sees "ComboWithText" instead of the
                        // original text type. That includes the component through its Field
                        // property and any later CreateUiField call on the same definition.
                        ff.FieldType = "ComboWithText";
                    }

                    break;
                }
                case String _ when ff.FieldType == FormFieldType.MONEY.Name:
                    field = new UIMoneyField();
                    break;
                case String _ when ff.FieldType == FormFieldType.CHECKBOX.Name:
                    field = new UICheckboxField();
                    break;
                // A checkbox with text uses the same component as a plain checkbox.
                case String _ when ff.FieldType == FormFieldType.CHECKBOX_TEXT.Name:
                    field = new UICheckboxField();
                    break;
                case String _ when ff.FieldType == FormFieldType.BARCODE.Name:
                    field = new UIBarcodeField();
                    break;
                case String _ when ff.FieldType == FormFieldType.BUTTON.Name:
                    field = new UIButton();
                    // A button starts with the value "none" rather than an empty value.
                    field.Value = "none";
                    break;
                case String _ when ff.FieldType == FormFieldType.COMBOWITHTEXT.Name:
                    field = new UIComboBoxWithText();
                    break;
                case String _ when ff.FieldType == FormFieldType.CUSTOM.Name:
                    field = CreateCustomUIField(ff);
                    break;
                case String _ when ff.FieldType == FormFieldType.TIMESPAN.Name:
                    field = new UITimeSpan();
                    break;
                case String _ when ff.FieldType == FormFieldType.URL.Name:
                    field = new UiUrl();
                    field.MakeReadOnly(true);
                    break;
                case String _ when ff.FieldType == FormFieldType.LABEL.Name:
                    // A label has no dedicated component: a plain base field is made read-only.
                    field = new UIFieldBase();
                    field.MakeReadOnly(true);
                    break;
                case String _ when ff.FieldType == FormFieldType.PICTURE.Name:
                    field = new UIPicture();
                    break;
                case String _ when ff.FieldType == FormFieldType.PICTURES.Name:
                    field = new UIPictures();
                    break;
                case String _ when ff.FieldType == FormFieldType.ATTACHMENTS.Name:
                    field = new UIAttachments();
                    break;
                case String _ when ff.FieldType == FormFieldType.STATIC_PICTURE.Name:
                    field = new UIStaticPicture();
                    break;
                case String _ when ff.FieldType == FormFieldType.ENTITY_PICKER.Name:
                    field = BuildEntityPickerComponent(ff);
                    break;
                case String _ when ff.FieldType == FormFieldType.CODE_PICKER.Name:
                    field = BuildCodePickerComponent(ff);
                    break;
                case String _ when ff.FieldType == FormFieldType.LOCATION.Name:
                    field = new UILocation();
                    break;
                case String _ when ff.FieldType == FormFieldType.PLUGIN.Name:
                    field = new UIPlugin();
                    break;
                default:
                    field = new UIFieldBase();
                    break;
            }

            // Every branch above assigns a component, so the definition is attached and validated
            // for each created field, including fallbacks and hook results.
            field.Field = ff;
            field.Validate();

            return field;
        }

        /// <summary>
        /// Chooses the entity picker component by the definition's Descriptor. An unknown
        /// descriptor is logged as a warning and still gets the default picker, so creation never
        /// fails here. Subclasses can override this to add descriptors.
        /// </summary>
        protected virtual UIFieldBase BuildEntityPickerComponent(IFormField ff)
        {
            UIFieldBase field = null;
            switch (ff.Descriptor)
            {
                case "TaskContactDescriptor":
                    field = new UIIncidentContactPicker();
                    break;
                case "UserIdByNameDescriptor":
                    field = new UIUserPicker();
                    break;
                default:
                    Log.Logger.warn($"{this}.BuildEntityPickerComponent: Unknown entity picker for descriptor: '{ff.Descriptor}' - [{ff.FieldName}]");
                    field = new UIDefaultPicker();
                    break;
            }

            return field;
        }

        /// <summary>
        /// Like the entity picker choice, but not virtual. Unknown descriptors fall back to the
        /// default picker without any log entry.
        /// </summary>
        protected UIFieldBase BuildCodePickerComponent(IFormField ff)
        {
            UIFieldBase field = null;
            switch (ff.Descriptor)
            {
                case "AllocationsUnitDescriptor":
                    field = new UIAllocationsCodePicker();
                    break;
                default:
                    field = new UIDefaultPicker();
                    break;
            }

            return field;
        }

        /// <summary>
        /// Hook for checklist and checklist-area fields; subclasses may return their own checklist
        /// component.
        /// </summary>
        protected virtual UIFieldBase CreateCheckListField()
        {
            return new UICheckListField();
        }

        /// <summary>
        /// Hook for CUSTOM fields; by default the definition is ignored and a plain base field is
        /// returned.
        /// </summary>
        protected virtual UIFieldBase CreateCustomUIField(IFormField fieldDefinition)
        {
            return new UIFieldBase();
        }

        /// <summary>
        /// Get list of all available users
        /// </summary>
        public List<UIUserPicker.IQrNttPickerUser> GetUserList()
        {
            // ConvertAll copies the loaded users into a new list typed by the picker interface,
            // because a List of the concrete type cannot be returned as a List of the interface.
            return QrNttPickerUsers.GetListSynchrounous<QrNttPickerUsers>(
                null,
                null,
                null,
                10000,
                false).ConvertAll<UIUserPicker.IQrNttPickerUser>(x => x);
        }
    }
}
