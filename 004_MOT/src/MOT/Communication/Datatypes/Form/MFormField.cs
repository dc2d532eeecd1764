/*
 * Holds the definition and current values of one form field as a bindable bean: layout position,
 * validation limits, scripts, visibility flags and the value pair DataValue and SubmitValue. Its
 * bindable properties store through the overridden SetProperty. After a successful store of
 * DefaultValue or FieldType, that override recomputes DateValue from the latest default. String
 * defaults become dates through two parsers, one for each date field type, and the Datetime parser
 * reads the logged-in user's language and country to pick a culture. IsDataChanged compares the
 * submitted value with the data value, and Type maps the FieldType text to a FormFieldType.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Xml;
using MOT.Managers.Form;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormField : BindableBase, IBean, IFormField
    {
        #region Constants
        /// <summary>
        /// Field type names, matched against FieldType by exact, case-sensitive text. Of these,
        /// only HQL_DATE and HQL_DATETIME are tested against FieldType in this class, where they
        /// select the date parser in TryInitDateValue.
        /// </summary>
        public const string HQL_ATTACHMENT = "Attachment";
        public const string HQL_TEXT = "Text";
        public const string HQL_NUMERIC = "Numeric";
        public const string HQL_DATE = "Date";
        public const string HQL_DATETIME = "Datetime";
        public const string HQL_COMBOBOX = "Combobox";
        public const string HQL_CHECKLIST = "Checklist";
        public const string HQL_CHECKLIST_AREA = "ChecklistArea";
        public const string HQL_TITLE = "Title";
        public const string HQL_TEXTBOX = "Textbox";
        public const string HQL_TITLEAREA = "TitleArea";
        public const string HQL_URL = "Url";
        public const string HQL_PHONE = "Phone";
        public const string HQL_BUTTON = "Button";
        public const string HQL_COMBOWTEXT = "ComboWithText";
        public const string HQL_CHECKBOX = "Checkbox";
        public const string HQL_TIMESPAN = "TimeSpan";
        public const string HQL_CUSTOM = "Custom";
        public const string HQL_RICH_TEXT_AREA = "RichTextArea";
        public const string HQL_LABEL = "Label";
        public const string HQL_PICTURE = "Picture";
        public const string HQL_PICTURES = "Pictures";
        public const string HQL_CASCADE_COMBO = "CascadeCombo";
        public const string HQL_ATTACHMENTS = "Attachments";
        public const string HQL_ENTITY_PICKER = "EntityPicker";
        public const string HQL_BARCODE = "Barcode";
        public const string HQL_STATIC_PICTURE = "StaticPicture";
        public const string HQL_LOCATION = "Location";
        public const string HQL_WORD_TEXT_AREA = "WordTextArea";
        public const string MARK_PROP_INTERNAL_SUMMARY = "InternalSummary";
        public const string MARK_PROP_EXTERNAL_SUMMARY = "ExternalSummary";
        #endregion

        #region Fields
        /// <summary>
        /// Backing stores for the bindable properties below. Each is written only through its
        /// property's SetProperty call, so change notification and the DateValue refresh both run.
        /// </summary>
        private bool _BoldInTrace;
        private string _Codetype;
        private int _Col;
        private int? _Colspan;
        private string _CustomControlType;
        /// <summary>
        /// _DataValue and _SubmitValue are the two sides that IsDataChanged compares, and
        /// _DefaultValue is the source of the DateValue derivation.
        /// </summary>
        private object _DataValue;
        private object _DefaultValue;
        private object _DefaultValue2;
        private string _Descriptor;
        private string _DictionaryKey;
        private string _FieldName;
        private string _FieldType;
        private string _HelpText;
        private bool _Hidden;
        private bool _HideEmpty;
        private bool _HideLabel;
        private int _Id;
        private string _Label;
        private string _Lovtype;
        private bool _Mandatory;
        private string _Mark;
        private string _Mastertype;
        private int? _MaxLength;
        private string _NewValueScript;
        private bool _Nullable;
        private decimal? _NumericMax;
        private decimal? _NumericMin;
        private string _OnChangeScript;
        private string _Parameters;
        private long? _PreloadFieldId;
        private string _Property;
        private bool _ReadOnly;
        private string _RegExp;
        private int _Row;
        private int? _Rowspan;
        private int _SortSeq;
        private string _SubmitRegExp;
        private object _SubmitValue;
        private string _TextColor;
        private bool _TransientValue;
        private bool _ValueChanged;
        private string _Watermark;
        private bool _Writable;
        #endregion

        #region Properties
        public bool BoldInTrace
        {
            get { return _BoldInTrace; }
            set
            {
                SetProperty(ref this._BoldInTrace, value);
            }
        }

        public string Codetype
        {
            get { return _Codetype; }
            set
            {
                SetProperty(ref this._Codetype, value);
            }
        }

        public int Col
        {
            get { return _Col; }
            set
            {
                SetProperty(ref this._Col, value);
            }
        }

        public int? Colspan
        {
            get { return _Colspan; }
            set
            {
                SetProperty(ref this._Colspan, value);
            }
        }

        public string CustomControlType
        {
            get { return _CustomControlType; }
            set
            {
                SetProperty(ref this._CustomControlType, value);
            }
        }

        public object DataValue
        {
            get { return _DataValue; }
            set
            {
                SetProperty(ref this._DataValue, value);
            }
        }

        /// <summary>
        /// Set only by TryInitDateValue, from DefaultValue and FieldType, and it raises no change
        /// notification. It keeps its previous value when the type is not a date type or the
        /// default is neither a string nor a DateTime.
        /// </summary>
        [Transient]
        public DateTime? DateValue { get; private set; }

        public object DefaultValue
        {
            get { return _DefaultValue; }
            set
            {
                SetProperty(ref this._DefaultValue, value);
            }
        }

        public object DefaultValue2
        {
            get { return _DefaultValue2; }
            set
            {
                SetProperty(ref this._DefaultValue2, value);
            }
        }

        public string Descriptor
        {
            get { return _Descriptor; }
            set
            {
                SetProperty(ref this._Descriptor, value);
            }
        }

        public string DictionaryKey
        {
            get { return _DictionaryKey; }
            set
            {
                SetProperty(ref this._DictionaryKey, value);
            }
        }

        public string FieldName
        {
            get { return _FieldName; }
            set
            {
                SetProperty(ref this._FieldName, value);
            }
        }

        public string FieldType
        {
            get { return _FieldType; }
            set
            {
                SetProperty(ref this._FieldType, value);
            }
        }

        public string HelpText
        {
            get { return _HelpText; }
            set
            {
                SetProperty(ref this._HelpText, value);
            }
        }

        public bool Hidden
        {
            get { return _Hidden; }
            set
            {
                SetProperty(ref this._Hidden, value);
            }
        }

        public bool HideEmpty
        {
            get { return _HideEmpty; }
            set
            {
                SetProperty(ref this._HideEmpty, value);
            }
        }

        public bool HideLabel
        {
            get { return _HideLabel; }
            set
            {
                SetProperty(ref this._HideLabel, value);
            }
        }

        public int Id
        {
            get { return _Id; }
            set
            {
                SetProperty(ref this._Id, value);
            }
        }

        public string Label
        {
            get { return _Label; }
            set
            {
                // HQL_LABEL holds "Label", the same text the caller member name would supply, so
                // this setter notifies under the same name as the others.
                SetProperty(ref this._Label, value, HQL_LABEL);
            }
        }

        public string Lovtype
        {
            get { return _Lovtype; }
            set
            {
                SetProperty(ref this._Lovtype, value);
            }
        }

        public bool Mandatory
        {
            get { return _Mandatory; }
            set
            {
                SetProperty(ref this._Mandatory, value);
            }
        }

        public string Mark
        {
            get { return _Mark; }
            set
            {
                SetProperty(ref this._Mark, value);
            }
        }

        public string Mastertype
        {
            get { return _Mastertype; }
            set
            {
                SetProperty(ref this._Mastertype, value);
            }
        }

        public int? MaxLength
        {
            get { return _MaxLength; }
            set
            {
                SetProperty(ref this._MaxLength, value);
            }
        }
        /// <summary>
        /// Unlike ValueChanged, this is a plain auto-property: setting it raises no change
        /// notification and does not pass through SetProperty.
        /// </summary>
        [Transient]
        public bool Changed { get; set; }
        public string NewValueScript
        {
            get { return _NewValueScript; }
            set
            {
                SetProperty(ref this._NewValueScript, value);
            }
        }

        public bool Nullable
        {
            get { return _Nullable; }
            set
            {
                SetProperty(ref this._Nullable, value);
            }
        }

        public decimal? NumericMax
        {
            get { return _NumericMax; }
            set
            {
                SetProperty(ref this._NumericMax, value);
            }
        }

        public decimal? NumericMin
        {
            get { return _NumericMin; }
            set
            {
                SetProperty(ref this._NumericMin, value);
            }
        }

        public string OnChangeScript
        {
            get { return _OnChangeScript; }
            set
            {
                SetProperty(ref this._OnChangeScript, value);
            }
        }

        public string Parameters
        {
            get { return _Parameters; }
            set
            {
                SetProperty(ref this._Parameters, value);
            }
        }

        public long? PreloadFieldId
        {
            get { return _PreloadFieldId; }
            set
            {
                SetProperty(ref this._PreloadFieldId, value);
            }
        }

        public string Property
        {
            get { return _Property; }
            set
            {
                SetProperty(ref this._Property, value);
            }
        }

        public bool ReadOnly
        {
            get { return _ReadOnly; }
            set
            {
                SetProperty(ref this._ReadOnly, value);
            }
        }

        public string RegExp
        {
            get { return _RegExp; }
            set
            {
                SetProperty(ref this._RegExp, value);
            }
        }

        public int Row
        {
            get { return _Row; }
            set
            {
                SetProperty(ref this._Row, value);
            }
        }

        public int? Rowspan
        {
            get { return _Rowspan; }
            set
            {
                SetProperty(ref this._Rowspan, value);
            }
        }

        public int SortSeq
        {
            get { return _SortSeq; }
            set
            {
                SetProperty(ref this._SortSeq, value);
            }
        }

        public string SubmitRegExp
        {
            get { return _SubmitRegExp; }
            set
            {
                SetProperty(ref this._SubmitRegExp, value);
            }
        }

        public object SubmitValue
        {
            get { return _SubmitValue; }
            set
            {
                SetProperty(ref this._SubmitValue, value);
            }
        }

        public string TextColor
        {
            get { return _TextColor; }
            set
            {
                SetProperty(ref this._TextColor, value);
            }
        }

        public bool TransientValue
        {
            get { return _TransientValue; }
            set
            {
                SetProperty(ref this._TransientValue, value);
            }
        }

        public bool ValueChanged
        {
            get { return _ValueChanged; }
            set
            {
                SetProperty(ref this._ValueChanged, value);
            }
        }

        public string Watermark
        {
            get { return _Watermark; }
            set
            {
                SetProperty(ref this._Watermark, value);
            }
        }

        public bool Writable
        {
            get
            {
                return _Writable;
            }
            set
            {
                SetProperty(ref this._Writable, value);
            }
        }

        #endregion
        /// <summary>
        /// Object.Equals treats two nulls as equal and otherwise calls the first value's Equals, so
        /// boxed values of different types differ: SubmitValue 5 as int against DataValue 5 as long
        /// counts as changed. After Reset, any non-null DataValue reports a change. The property is
        /// virtual so that MFormTable can answer from its rows instead.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public virtual bool IsDataChanged
        {
            get
            {
                return !Object.Equals(SubmitValue, DataValue);
            }
        }
        #region Constructors
        /// <summary>
        /// Reads Editable from the FormFieldType that Type resolves from the current FieldType text
        /// on each call; nothing is cached.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public bool IsEditable
        {
            get
            {
                return Type.Editable;
            }
        }
        public bool IsValid { get; set; }
        /// <summary>
        /// Resolved anew on every read through FormFieldType.ValueOf, so a change to FieldType
        /// shows here at once; it is left out of JSON.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public FormFieldType Type
        {
            get
            {
                return FormFieldType.ValueOf(FieldType);
            }
        }
        /// <summary>
        /// Leaves every field at its default, with bools false and references null, so DateValue
        /// stays null until DefaultValue or FieldType is set.
        /// </summary>
        public MFormField()
        {
        }

        /// <summary>
        /// Each assignment goes through its property setter, so notifications fire and the
        /// FieldType and DefaultValue setters already run TryInitDateValue. The explicit call at
        /// the end runs it once more after all values are in place, including when those setters
        /// stored nothing new. Col, Row, the spans, the scripts and the other layout values stay at
        /// their defaults.
        /// </summary>
        public MFormField(int fieldId, string name,
            string label, string type, string rexExp, string submitRegEx,
            string masterType, string codeType, object defaultValue,
            decimal? nMin, decimal? nMax, int? mLen, string mark, bool mandatory, bool hidden, bool readonlyy,
            bool transientValue, bool hideEmpty)
        {
            Id = fieldId;
            FieldName = name;
            FieldType = type;
            RegExp = rexExp;
            SubmitRegExp = submitRegEx;
            Mastertype = masterType;
            Codetype = codeType;
            DefaultValue = defaultValue;
            NumericMin = nMin;
            NumericMax = nMax;
            MaxLength = mLen;
            Mark = mark;
            Label = label;
            Mandatory = mandatory;
            ReadOnly = readonlyy;
            Hidden = hidden;
            HideEmpty = hideEmpty;
            TransientValue = transientValue;
            TryInitDateValue();
        }
        /// <summary>
        /// Chooses the parser by exact FieldType text: "Datetime" uses DateTimeFromString and
        /// "Date" uses DateFromString, and a DateTime default is taken as is for both. Any other
        /// type, or a default of another kind such as a boxed long, leaves DateValue untouched
        /// rather than clearing it.
        /// </summary>
        private void TryInitDateValue()
        {
            if (FieldType == HQL_DATETIME)
            {
                if (DefaultValue is string)
                {
                    DateValue = DateTimeFromString(DefaultValue as string);
                }
                else if (DefaultValue is DateTime)
                {
                    DateValue = (DateTime)DefaultValue;
                }
            }
            else if (FieldType == HQL_DATE)
            {
                if (DefaultValue is string)
                {
                    DateValue = DateFromString(DefaultValue as string);
                }
                else if (DefaultValue is DateTime)
                {
                    DateValue = (DateTime)DefaultValue;
                }
            }

        }
        /// <summary>
        /// Tries three readings in order. First the whole text as a long, handed to
        /// DateTimeUtils.FromJavaMillis. Then any text starting with "CurrentDate", which becomes
        /// the local time at the moment of the call. Last, the fixed pattern of day/month/year
        /// hours:minutes:seconds. Null returns null at once, and empty text fails every reading and
        /// also gives null.
        /// </summary>
        private DateTime? DateTimeFromString(string value)
        {
            DateTime? dateValue = null;
            if (value == null)
            {
                return null;
            }

            long longDate;
            // long.TryParse accepts a leading sign and surrounding whitespace, so " -5 " also
            // takes the numeric path.
            if (long.TryParse(value, out longDate))
            {
                dateValue = DateTimeUtils.FromJavaMillis(longDate);
            }
            else if (!string.IsNullOrEmpty(value) && value.StartsWith("CurrentDate"))
            {
                // Only the prefix is checked, so "CurrentDate" followed by any suffix still yields
                // the current local time and the suffix is ignored.
                dateValue = DateTime.Now;
            }
            else
            {
                CultureInfo provider = CultureInfo.InvariantCulture;
                // The culture name is the user's language and country joined by a hyphen, so "de"
                // and "CH" give "de-CH". string.Join turns a null part into empty text, so a
                // missing country gives "de-". This reads the application's shared user model on
                // every parse.
                string cultureCode = string.Join("-",
                    MLApplication.MLInstance.ResourceModel.User.ContactInformation.Language,
                    MLApplication.MLInstance.ResourceModel.User.ContactInformation.CountryCode);
                // A name the runtime does not know raises CultureNotFoundException, and parsing
                // then falls back to the thread's current culture instead of the invariant one set
                // above.
                try
                {
                    provider = new CultureInfo(cultureCode);
                }
                catch (CultureNotFoundException)
                {
                    provider = CultureInfo.CurrentCulture;
                }
                // Text that does not match the format leaves dateValue null. The separators are
                // quoted so they stay literal whatever the culture's separators are.
                DateTime parsed;
                // DateTimeStyles.None also rejects leading or trailing spaces around the text.
                if (DateTime.TryParseExact(value, "dd'/'MM'/'yyyy HH':'mm':'ss", provider, DateTimeStyles.None, out parsed))
                {
                    dateValue = parsed;
                }

            }
            return dateValue;
        }
        /// <summary>
        /// Unlike the Datetime variant, any text that is neither numeric nor "CurrentDate..."
        /// yields null, with no text format tried.
        /// </summary>
        private DateTime? DateFromString(string value)
        {
            DateTime? dateValue = null;
            long longDate;
            // Null text fails both long.TryParse and the IsNullOrEmpty check, so it falls through
            // to a null result without a separate guard.
            if (long.TryParse(value, out longDate))
            {
                dateValue = DateTimeUtils.FromJavaMillis(longDate);
            }
            else if (!string.IsNullOrEmpty(value) && value.StartsWith("CurrentDate"))
            {
                dateValue = DateTime.Now;
            }
            return dateValue;
        }
        /// <summary>
        /// Runs the base setter first and stops when that call returns false, so DateValue is
        /// re-derived only after a successful store. Each setter supplies its own name through
        /// CallerMemberName, so the nameof comparison matches exactly the DefaultValue and
        /// FieldType setters. An explicit name passed by a setter replaces the caller name, as in
        /// Label.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            var ok = base.SetProperty(ref storage, value, propertyName);
            if (!ok)
            {
                return false;
            }

            if (propertyName == nameof(DefaultValue) || propertyName == nameof(FieldType))
            {
                TryInitDateValue();
            }
            return true;
        }
        /// <summary>
        /// Clears only the submitted value, while DataValue, DefaultValue and DateValue keep
        /// theirs. Afterwards IsDataChanged is true exactly when DataValue is non-null.
        /// </summary>
        public void Reset()
        {
            SubmitValue = null;
        }
        /// <summary>
        /// Maps the exact, case-sensitive keys "OnChange" and "NewValue" to their script texts. Any
        /// other key, such as "onchange", returns null, and so does a known key whose script is
        /// unset.
        /// </summary>
        public string GetScript(string scriptType)
        {
            switch (scriptType)
            {
                case "OnChange":
                    return OnChangeScript;
                case "NewValue":
                    return NewValueScript;
                default:
                    return null;
            }
        }
        #endregion Constructors
        /// <summary>
        /// Returns a fixed fully qualified Java class name for this bean; it is virtual so that
        /// MFormTable can report its own name.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormField";
        }
    }
}
