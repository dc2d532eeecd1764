using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Form;
using MOT.Managers.Form;
using MOT.Sql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// View model of one form field (a screen field, a table cell or a whole table). It wraps the
    /// field definition (IFormField), holds the edited value apart from the submitted one, and
    /// validates it: Validated is what the page shows, CheckValid asks without changing it.
    /// Submit writes the value back to the definition and to the form handler; Abort and Reset
    /// undo the edit. The MlFormFactory picks the subclass from the field type; a plain
    /// UIFieldBase shows a label or an unknown type.
    /// </summary>
    public class UIFieldBase : BindableBase, MOT.ViewModel.Report.IReportField
    {
        protected object _value;
        protected FormContext _context;
        /// <summary>Hides the field whatever its definition says (set by report summaries).</summary>
        public bool _forceHidden;

        private IFormField _field;
        private bool _readOnly;
        private bool _dirty;
        private bool _validated = true;
        private bool _forceInvalid;

        #region Definition

        /// <summary>
        /// The field definition; setting it takes its submitted (else default) value.
        /// </summary>
        public IFormField Field
        {
            get { return _field; }
            set { SetField(value); }
        }

        protected virtual void SetField(IFormField value)
        {
            _field = value;
            _value = value?.SubmitValue ?? value?.DefaultValue;
            OriginalValue = _value;
            OnPropertyChanged(nameof(Field));
            OnPropertyChanged(nameof(Value));
        }

        [JsonIgnore]
        public UIScreen Screen { get; set; }

        [JsonIgnore]
        public UITable Table { get; set; }

        /// <summary>The row of the table whose cell this field is.</summary>
        [JsonIgnore]
        public UITableRow UiRow { get; set; }

        [JsonIgnore]
        public UIForm Form
        {
            get { return _form; }
            set { SetForm(value); }
        }
        private UIForm _form;

        protected virtual void SetForm(UIForm f)
        {
            _form = f;
            OnPropertyChanged(nameof(FormReadOnly));
        }

        [JsonIgnore]
        public FormHandler FormHandler { get; private set; }

        /// <summary>
        /// The handler maps the field to the object the form edits; it is told of the field once.
        /// </summary>
        public virtual void SetHandler(FormHandler hnd)
        {
            FormHandler = hnd;
            hnd?.InitField(this);
        }

        public virtual void Init(FormContext ctx)
        {
            _context = ctx;
        }

        public string Name => Field?.FieldName;
        public string DictionaryKey => Field?.DictionaryKey;
        public string Label => Field?.Label;
        public string HelpText => Field?.HelpText;
        public string FieldType => Field?.FieldType;
        public int SortSeq => Field?.SortSeq ?? 0;
        /// <summary>The definition's JSON parameters, parsed; null when absent or not JSON.</summary>
        [JsonIgnore]
        public JToken Parameters
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Field?.Parameters))
                    return null;
                try { return JToken.Parse(Field.Parameters); }
                catch (JsonException) { return null; }
            }
        }
        public virtual bool IsTable => false;

        public string GetScript(string scriptType) => Field?.GetScript(scriptType);

        public string Codetype
        {
            get { return Field?.Codetype; }
            set { SetCodeType(value); }
        }

        protected virtual void SetCodeType(string value)
        {
            if (Field != null) Field.Codetype = value;
            OnPropertyChanged(nameof(Codetype));
        }

        public string Mastertype
        {
            get { return Field?.Mastertype; }
            set { SetMastertype(value); }
        }

        protected virtual void SetMastertype(string value)
        {
            if (Field != null) Field.Mastertype = value;
            OnPropertyChanged(nameof(Mastertype));
        }

        public string TextColor
        {
            get { return Field?.TextColor; }
            set
            {
                if (Field != null) Field.TextColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        public bool Hidden
        {
            get { return _forceHidden || (Field?.Hidden ?? false); }
            set
            {
                if (Field != null) Field.Hidden = value;
                OnPropertyChanged(nameof(Hidden));
                Screen?.Validate();
            }
        }

        public bool Mandatory
        {
            get { return Field?.Mandatory ?? false; }
            set
            {
                if (Field != null) Field.Mandatory = value;
                OnPropertyChanged(nameof(Mandatory));
                ValidateInUI();
            }
        }

        public bool ReadOnly
        {
            get { return Field?.ReadOnly ?? false; }
            set
            {
                if (Field != null) Field.ReadOnly = value;
                OnPropertyChanged(nameof(ReadOnly));
                OnPropertyChanged(nameof(FormReadOnly));
            }
        }

        /// <summary>
        /// Read only for the page: made read only, defined read only, or the whole form is.
        /// </summary>
        public bool FormReadOnly => _readOnly || ReadOnly || (Form?.IsFormReadOnly() ?? false);

        public virtual void MakeReadOnly(bool readOnly = true)
        {
            _readOnly = readOnly;
            OnPropertyChanged(nameof(FormReadOnly));
        }

        public virtual string GetCaption() => ValueStr;

        #endregion

        #region Value

        public virtual object Value
        {
            get { return _value; }
            set { SetValue(value); }
        }

        public string ValueStr => _value?.ToString();

        /// <summary>The value as the page's scripts see it.</summary>
        public virtual object JSValue => Value;

        /// <summary>The value last taken from the definition or submitted.</summary>
        [JsonIgnore]
        public object OriginalValue { get; protected set; }

        public virtual bool IsNullOrEmpty => _value == null || (_value is string s && s.Length == 0);

        /// <summary>
        /// Sets the edited value; the field is dirty while it differs from the original one.
        /// </summary>
        protected virtual void SetValue(object value)
        {
            if (Equals(_value, value))
                return;
            _value = value;
            Dirty = !Equals(_value, OriginalValue);
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(ValueStr));
            ValidateInUI();
        }

        /// <summary>A value set by a script or a picker.</summary>
        public virtual void SetCustomValue(object value)
        {
            SetValue(value);
        }

        public bool Dirty
        {
            get { return _dirty; }
            set { SetProperty(ref _dirty, value); }
        }

        public virtual bool IsDirty() => Dirty;

        /// <summary>Takes the value of the definition's property from the object the form edits.</summary>
        public virtual void InitWithObject(BaseClass obj, bool partiallyInitialized)
        {
            var property = Field?.Property;
            if (obj == null || string.IsNullOrEmpty(property) || !obj.FieldMap.ContainsKey(property))
                return;
            _value = CastValueForInitWithObjF(obj.GetField(property));
            OriginalValue = partiallyInitialized ? null : _value;
            Dirty = partiallyInitialized && _value != null;
            OnPropertyChanged(nameof(Value));
            ValidateInUI();
        }

        protected virtual object CastValueForInitWithObjF(object val) => val;

        protected virtual object CastValueForWriteBackToObjF() => _value;

        /// <summary>Writes the value to the definition's property of the object the form edits.</summary>
        public virtual void WriteBackToObject(BaseClass obj)
        {
            var property = Field?.Property;
            if (obj == null || string.IsNullOrEmpty(property))
                return;
            obj.SetField(property, CastValueForWriteBackToObjF());
        }

        /// <summary>Prefills the field from the values by field name (e.g. a network's file).</summary>
        public virtual void InitializeFromDictionary(Dictionary<string, object> prefill)
        {
            if (prefill == null || Field?.FieldName == null || !prefill.TryGetValue(Field.FieldName, out var val))
                return;
            SetValue(val);
        }

        /// <summary>Writes the edited value to the definition and hands the field to the handler.</summary>
        public virtual void Submit()
        {
            if (Field != null)
            {
                Field.SubmitValue = CastValueForWriteBackToObjF();
                Field.Changed = true;
            }
            FormHandler?.SubmitField(this);
            OriginalValue = _value;
            Dirty = false;
        }

        /// <summary>Drops the edit and shows the original value again.</summary>
        public virtual void Abort()
        {
            _value = OriginalValue;
            Dirty = false;
            OnPropertyChanged(nameof(Value));
            ValidateInUI();
        }

        /// <summary>Clears the submitted value: the field shows its default again.</summary>
        public virtual void Reset()
        {
            Field?.Reset();
            _value = Field?.DefaultValue;
            OriginalValue = _value;
            Dirty = false;
            OnPropertyChanged(nameof(Value));
            ValidateInUI();
        }

        /// <summary>Hook for fields that take values back from the store response.</summary>
        public virtual void PostStoreForm(MOT.Communication.Datatypes.Form.Store.MStoreFormDataFieldResponse res)
        {
        }

        #endregion

        #region Validation

        public bool ForceInvalid
        {
            get { return _forceInvalid; }
            set
            {
                SetProperty(ref _forceInvalid, value);
                ValidateInUI();
            }
        }

        public bool Validated
        {
            get { return _validated; }
            protected set { SetProperty(ref _validated, value); }
        }

        /// <summary>
        /// A mandatory field needs a value; the value may not be longer than the defined length.
        /// </summary>
        public virtual bool IsValid()
        {
            if (ForceInvalid)
                return false;
            if (Mandatory && IsNullOrEmpty)
                return false;
            return CheckLen();
        }

        public bool CheckLen()
        {
            var max = Field?.MaxLength;
            return max == null || ValueStr == null || ValueStr.Length <= max.Value;
        }

        /// <summary>Validates and keeps the result in Validated and in the field's IsValid (a form stores valid fields only); returns it.</summary>
        public bool Validate()
        {
            Validated = IsValid();
            if (Field != null)
                Field.IsValid = Validated;
            return Validated;
        }

        /// <summary>Validates without changing what the page shows.</summary>
        public bool CheckValid() => IsValid();

        /// <summary>Validates and lets the page update its marking.</summary>
        public void ValidateInUI()
        {
            Validate();
            OnPropertyChanged(nameof(Validated));
        }

        #endregion
    }
}
