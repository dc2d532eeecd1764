/*
 * Keeps a three-part code-map choice (logic name, Gruppe and Art) and two read-only flags as one
 * JSON string in the form field. Each of the three setters asks the application's CodeMapManager
 * for matching entries and refreshes ValuesField1 or ValuesField2 for the pickers. It then
 * rewrites the field value with the current JSON. SetField loads the starting text and hands it to
 * SetCustomValue, which parses it and replays the setters in a fixed order. Submit serializes the
 * current state back into the underlying field.
 */
namespace MOT.ViewModel.Forms.Components
{
    using MOT.Communication.Datatypes.Form;
    using MOT.Storage;
    using System.Collections.Generic;
    using EvviRel.AppBase.Utils;
    using Newtonsoft.Json;
    using System.Linq;

    [System.Obsolete("DT fields present here", true)]
    public class CodeMapLovUIField : MOT.ViewModel.Forms.Components.UIFieldBase
    {
        public List<CodeMapEntry> lov { get; protected set; }

        /// <summary>
        /// Stores the caller's list reference as is, so later changes to that list show through
        /// lov.
        /// </summary>
        protected void initWith(List<CodeMapEntry> values)
        {
            lov = values;
        }

        /// <summary>
        /// Starts as an empty list so bindings see no null before the first lookup; the LogicName
        /// and Art setters replace it with distinct field1 values.
        /// </summary>
        private List<CodeMapEntry> _ValuesField1 = new List<CodeMapEntry>();
        public List<CodeMapEntry> ValuesField1
        {
            get
            {
                return _ValuesField1;
            }
            set
            {
                SetProperty(ref _ValuesField1, value, nameof(ValuesField1));
            }
        }

        private List<CodeMapEntry> _ValuesField2 = new List<CodeMapEntry>();
        public List<CodeMapEntry> ValuesField2
        {
            get
            {
                return _ValuesField2;
            }
            set
            {
                SetProperty(ref _ValuesField2, value, nameof(ValuesField2));
            }
        }

        private List<CodeMapEntry> _ValuesField3 = new List<CodeMapEntry>();
        public List<CodeMapEntry> ValuesField3
        {
            get
            {
                return _ValuesField3;
            }
            set
            {
                SetProperty(ref _ValuesField3, value, nameof(ValuesField3));
            }
        }

        private bool _GruppeRo = false;
        /// <summary>
        /// The getter is true whenever the whole field is ReadOnly, but the setter stores only the
        /// own flag. convertToJSon saves the combined value, so a read-only field round-trips with
        /// gruppeRo true.
        /// </summary>
        public bool GruppeRo
        {
            get
            {
                return ReadOnly || _GruppeRo;
            }
            set
            {
                _GruppeRo = value;
            }
        }

        private bool _ArtRo = false;
        public bool ArtRo
        {
            get
            {
                return ReadOnly || _ArtRo;
            }
            set
            {
                _ArtRo = value;
            }
        }

        private string _logicName;
        public string LogicName
        {
            get
            {
                return _logicName;
            }
            set
            {
                // Reloads the group list for the new logic name, filtered by the current group as
                // it stands, then rewrites the stored JSON.
                SetProperty(ref _logicName, value, nameof(LogicName));
                SearchFilter searchFilter = new SearchFilter(_logicName, false);
                searchFilter.AddFilter("field1", _gruppe);
                ValuesField1 = MLApplication.MLInstance.CodeMapManager.GetDistinct("field1", searchFilter);
                SetValue(convertToJSon());
            }
        }

        private string _gruppe;
        public string Gruppe
        {
            get
            {
                return _gruppe;
            }
            set
            {
                SetProperty(ref _gruppe, value, nameof(Gruppe));
                SearchFilter searchFilter = new SearchFilter(_logicName, false);
                // Only a non-empty group narrows the query; with none, ValuesField2 gets every
                // entry of the logic name.
                if(!_gruppe.IsNullOrEmpty())
                {
                    searchFilter.AddFilter("field1", _gruppe);
                }
                ValuesField2 = MLApplication.MLInstance.CodeMapManager.Get(searchFilter);
                SetValue(convertToJSon());
            }
        }

        private string _art;
        public string Art
        {
            get
            {
                return _art;
            }
            set
            {
                SetProperty(ref _art, value, nameof(Art));
                SearchFilter searchFilter = new SearchFilter(_logicName, false);
                // Looks for the distinct groups of entries whose codevalue is this Art, so
                // ValuesField1 then lists only those groups.
                searchFilter.AddFilter("codevalue", _art);
                ValuesField1 = MLApplication.MLInstance.CodeMapManager.GetDistinct("field1", searchFilter);
                SetValue(convertToJSon());
                // When the Art belongs to exactly one group, that group is selected through the
                // Gruppe setter, which also reloads ValuesField2 and rewrites the JSON.
                if(ValuesField1.Count == 1)
                {
                    Gruppe = ValuesField1.FirstOrDefault()?.code;
                }
            }
        }

        private string _Field3;
        public string Field3
        {
            get
            {
                return _Field3;
            }
            set
            {
                SetProperty(ref _Field3, value, nameof(Field3));
            }
        }

        protected override void SetField(IFormField value)
        {
            base.SetField(value);

            //Init Field
            // falls ein suubmit value vorhanden ist, wird der setze ansonsten der default value (falls vorhanden, sonst leer)
            OriginalValue = Value = Field.SubmitValue != null ? (string)Field.SubmitValue : Field.DefaultValue;

            // OriginalValue and Value hold the same text at this point, so the field starts
            // unchanged while parsing fills the parts.
            SetCustomValue(Value);
        }

        public override void SetCustomValue(object value)
        {
            var val = value?.ToString();
            // Null or empty text leaves all parts as they were.
            if(string.IsNullOrEmpty(val))
            {
                return;
            }

            // Malformed JSON makes Json.NET throw and nothing here catches it; the literal null
            // gives a null object and an early return.
            CodeMapValue obj = JsonConvert.DeserializeObject<CodeMapValue>(val);
            if(obj == null)
            {
                return;
            }

            // LogicName goes first because the other setters filter by it. Art goes before Gruppe
            // so the stored group overrides any group Art selects on its own.
            LogicName = obj.logicname;
            Art = obj.art;
            Gruppe = obj.gruppe;

            // The flags are restored only after the setters, so the JSON those setters wrote still
            // carries the previous flags.
            GruppeRo = obj.gruppeRo;
            ArtRo = obj.artRo;

            // Stores the incoming text itself, replacing the interim JSON each setter wrote.
            SetValue(value);
        }

        private string convertToJSon()
        {
            // The flags come from the getters, so they already include ReadOnly.
            CodeMapValue obj = new CodeMapValue
            {
                gruppeRo = GruppeRo,
                artRo = ArtRo,
                logicname = LogicName,
                gruppe = Gruppe,
                art = Art
            };
            return JsonConvert.SerializeObject(obj);
        }

        public override void Submit()
        {
            // Serializes afresh instead of reusing Value, records it as both submit and original
            // value, and marks the field changed.
            var v = convertToJSon();
            Field.SubmitValue = v;
            this.OriginalValue = v;
            Field.Changed = true;
        }

        /// <summary>
        /// JSON shape of the field value; the lower-case property names are the keys written and
        /// read.
        /// </summary>
        public class CodeMapValue
        {
            public string logicname { get; set; }
            public string gruppe { get; set; }
            public string art { get; set; }
            public bool gruppeRo { get; set; }
            public bool artRo { get; set; }
        }
    }
}
