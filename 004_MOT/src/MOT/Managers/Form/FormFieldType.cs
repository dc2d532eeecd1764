/*
 * Defines a closed set of form field kinds as shared static instances. Each instance pairs a name
 * with whether a user can edit it, whether it holds several values, and the CLR type of its value.
 * The name-keyed _VALUES table is built from those instances and backs ValueOf and both implicit
 * conversions, so a field kind can travel as its name string and come back as the same shared
 * instance. Equality is by reference, which works because lookups return the stored instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using MOT.Communication.Datatypes.Form.Value;

namespace MOT.Managers.Form
{
    public class FormFieldType
    {
        public readonly string Name;
        /// <summary>
        /// CLR type of the stored value, or null for the kinds whose Editable is false; in the
        /// table below those are all display-only kinds with no value.
        /// </summary>
        public readonly Type Type;
        public readonly bool Editable;
        /// <summary>
        /// True only for CHECKLIST, CHECKLIST_AREA, PICTURES and ATTACHMENTS; the first two have
        /// Type string, so Type alone does not tell whether a field is multi-valued.
        /// </summary>
        public readonly bool List;

        /// <summary>
        /// Leaves Name and Type null and both flags false; an instance made here is never the same
        /// reference as a table entry, so == against any constant is false.
        /// </summary>
        public FormFieldType()
        {
        }

        private FormFieldType(string name, bool editable, bool list, Type type)
        {
            this.Name = name;
            this.Editable = editable;
            this.List = list;
            this.Type = type;
        }

        /// <summary>
        /// These initializers run in text order before _VALUES, which is declared after them;
        /// moving _VALUES above would feed nulls into the list and make f.Name throw during type
        /// initialization.
        /// </summary>
        public static readonly FormFieldType LABEL = new FormFieldType("Label", false, false, null);
        public static readonly FormFieldType TITLE = new FormFieldType("Title", false, false, null);
        public static readonly FormFieldType TITLEAREA = new FormFieldType("TitleArea", false, false, null);
        public static readonly FormFieldType TEXT = new FormFieldType("Text", true, false, typeof(string));
        public static readonly FormFieldType TEXTBOX = new FormFieldType("Textbox", true, false, typeof(string));
        public static readonly FormFieldType NUMERIC = new FormFieldType("Numeric", true, false, typeof(decimal));
        public static readonly FormFieldType DATE = new FormFieldType("Date", true, false, typeof(DateTime));
        public static readonly FormFieldType DATETIME = new FormFieldType("Datetime", true, false, typeof(DateTime));
        public static readonly FormFieldType COMBOBOX = new FormFieldType("Combobox", true, false, typeof(string));
        public static readonly FormFieldType COMBOWITHTEXT = new FormFieldType("ComboWithText", true, false, typeof(string));
        public static readonly FormFieldType CHECKBOX = new FormFieldType("Checkbox", true, false, typeof(bool));
        public static readonly FormFieldType CHECKBOX_TEXT = new FormFieldType("CheckboxText", true, false, typeof(bool));
        public static readonly FormFieldType CHECKLIST = new FormFieldType("Checklist", true, true, typeof(string));
        public static readonly FormFieldType CHECKLIST_AREA = new FormFieldType("ChecklistArea", true, true, typeof(string));
        public static readonly FormFieldType ENTITY_PICKER = new FormFieldType("EntityPicker", true, false, typeof(decimal));
        public static readonly FormFieldType CODE_PICKER = new FormFieldType("CodePicker", true, false, typeof(string));
        public static readonly FormFieldType URL = new FormFieldType("Url", true, false, typeof(string));
        public static readonly FormFieldType PHONE = new FormFieldType("Phone", true, false, typeof(string));
        public static readonly FormFieldType PICTURE = new FormFieldType("Picture", true, false, typeof(MBlobTo));
        public static readonly FormFieldType PICTURES = new FormFieldType("Pictures", true, true, typeof(MFormFieldPicturesValue));
        public static readonly FormFieldType ATTACHMENTS = new FormFieldType("Attachments", true, true, typeof(MFormFieldBlobsValue));
        public static readonly FormFieldType BUTTON = new FormFieldType("Button", false, false, null);
        public static readonly FormFieldType INCIDENT_REL = new FormFieldType("IncidentRel", true, false, typeof(string));
        public static readonly FormFieldType MONEY = new FormFieldType("Money", true, false, typeof(string));
        public static readonly FormFieldType RICH_TEXT_AREA = new FormFieldType("RichTextArea", true, false, typeof(string));
        public static readonly FormFieldType WORD_TEXT_AREA = new FormFieldType("WordTextArea", true, false, typeof(string));
        public static readonly FormFieldType TIMESPAN = new FormFieldType("TimeSpan", true, false, typeof(decimal));
        public static readonly FormFieldType CASCADE_COMBO = new FormFieldType("CascadeCombo", true, false, typeof(string));
        public static readonly FormFieldType BARCODE = new FormFieldType("Barcode", true, false, typeof(string));
        public static readonly FormFieldType CUSTOM = new FormFieldType("Custom", true, false, typeof(string));
        public static readonly FormFieldType STATIC_PICTURE = new FormFieldType("StaticPicture", false, false, null);
        public static readonly FormFieldType LOCATION = new FormFieldType("Location", true, false, typeof(string));
        public static readonly FormFieldType COLUMN_BREAK = new FormFieldType("ColumnBreak", false, false, null);
        public static readonly FormFieldType PLUGIN = new FormFieldType("Plugin", false, false, null);
        public static readonly FormFieldType HQL_LOV_RADIOGROUP = new FormFieldType("LovRadioGroup", true, false, typeof(string));

        /// <summary>
        /// Keyed by Name with the default case-sensitive ordinal comparer; ToDictionary throws on a
        /// repeated Name, so a new kind needs a unique name. Only instances listed here can be
        /// found by ValueOf.
        /// </summary>
        public static readonly ReadOnlyDictionary<string, FormFieldType> _VALUES = new ReadOnlyDictionary<string, FormFieldType>(
            (new List<FormFieldType>()
            {
                LABEL,
                TITLE,
                TITLEAREA,
                TEXT,
                TEXTBOX,
                NUMERIC,
                DATE,
                DATETIME,
                COMBOBOX,
                COMBOWITHTEXT,
                CHECKBOX,
                CHECKBOX_TEXT,
                CHECKLIST,
                CHECKLIST_AREA,
                ENTITY_PICKER,
                CODE_PICKER,
                URL,
                PHONE,
                PICTURE,
                PICTURES,
                ATTACHMENTS,
                BUTTON,
                INCIDENT_REL,
                MONEY,
                RICH_TEXT_AREA,
                WORD_TEXT_AREA,
                TIMESPAN,
                CASCADE_COMBO,
                BARCODE,
                CUSTOM,
                STATIC_PICTURE,
                LOCATION,
                HQL_LOV_RADIOGROUP
            }).ToDictionary(f => f.Name));

        /// <summary>
        /// Returns the shared instance for an exact name, e.g. "Numeric" gives NUMERIC; "numeric"
        /// throws KeyNotFoundException, and null throws ArgumentNullException.
        /// </summary>
        public static FormFieldType ValueOf(string name)
        {
            return _VALUES[name];
        }

        /// <summary>
        /// Lets a plain string be assigned where a FormFieldType is expected, with the same
        /// exceptions as ValueOf for unknown or null names.
        /// </summary>
        public static implicit operator FormFieldType(String s)
        {
            return ValueOf(s);
        }

        /// <summary>
        /// Converts back to the Name string; a null FormFieldType throws NullReferenceException
        /// here.
        /// </summary>
        public static implicit operator String(FormFieldType f)
        {
            return f.Name;
        }
    }
}
