/*
 * Models a form as a list of screens, each holding fields and tables whose rows carry per-cell
 * data, and turns its edited state into a store request. GetStoreFormDataRequest is the main path:
 * fields pass through CanStoreField, ToData and ToFieldValue, and tables pass through ToTableData,
 * CanStoreColumn and ToFieldValue, so only editable, valid, changed, non-transient values are
 * sent. IsChanged and Modified each report whether anything was edited, using different tests.
 * FilterForSubmit trims read-only parts in place, and FilterOnlyModified trims a clone. Properties
 * keep their values in backing fields set through SetProperty.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form.Ctx;
using MOT.Communication.Datatypes.Form.Store;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Communication.Datatypes.Form.Value;
using MOT.Managers.Form;
using MOT.Managers.Form.Factory;
using MOT.ViewModel.Forms.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MOT.Communication.Datatypes.Form
{
    /// <summary>
    /// Screens is the root of all content: the members below walk Screens, then each screen's
    /// Fields and Tables, then each table's RowsData and each row's Data.
    /// </summary>
    public class MForm : BindableBase, IBean, IForm
    {
        public MForm() { }
        /// <summary>
        /// Values go through the property setters and so pass through SetProperty; the screens list
        /// reference is kept as given, not copied.
        /// </summary>
        public MForm(string formName, string formLabel, string description, List<IFormScreen> screens) : this()
        {
            FormName = formName;
            FormLabel = formLabel;
            Description = description;
            Screens = screens;
        }

        /// <summary>
        /// Chooses the store path. When true, GetStoreFormDataRequest asks the factory for Type to
        /// build the instance, and GetNewFormContext returns a context. When false, FormInstance is
        /// sent and the context is null.
        /// </summary>
        public bool IsFromTemplate { get; set; }
        // get fields from multiple screens
        public IEnumerable<IFormField> Fields()
        {
            // Lazily flattens every screen's fields in screen order. Unlike IsChanged there is no
            // null guard, so Screens and each screen's Fields must be non-null when enumerated.
            return this.Screens.SelectMany(s => s.Fields);
        }

        public IEnumerable<MFormTable> Tables()
        {
            return this.Screens.SelectMany(s => s.Tables);
        }

        [Transient]
        public bool Validated { get; set; }

        /// <summary>The whole form is shown read only (UIForm.IsFormReadOnly).</summary>
        [Transient]
        public bool Readonly { get; set; }

        /// <summary>
        /// Returns true at the first hit among a field with Changed set, a table with Changed set,
        /// or a table row with NewRow set. For example, a screen whose fields and tables are all
        /// unchanged but whose table holds one NewRow row yields true. Each collection is passed
        /// through OrEmptyIfNull before it is walked.
        /// </summary>
        public bool IsChanged()
        {
            foreach (IFormScreen screen in this.Screens.OrEmptyIfNull())
            {
                foreach (IFormField field in screen.Fields.OrEmptyIfNull())
                {
                    if (field.Changed)
                    {
                        return true;
                    }
                }

                foreach (MFormTable table in screen.Tables.OrEmptyIfNull())
                {
                    if (table.Changed)
                    {
                        return true;
                    }

                    foreach (MFormTableRowData row in table.RowsData.OrEmptyIfNull())
                    {
                        if (row.NewRow)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

		[Transient]
        public string Indicator
        {
            get {
                StringBuilder s = new StringBuilder();
                if (Screens != null)
                {
                    foreach (var screen in Screens)
                    {
                        if (screen.Tables != null)
                        {
                            foreach (var table in screen.Tables)
                            {
                                s.Append("(").Append(table.RowsData == null ? 0 : table.RowsData.Count).Append(")");
                            }
                        }
                    }
                }
                return s.ToString();
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive text "FormInit", the value of
        /// MFormConstants.SCRIPT_TYPE_FORM_INIT, returns InitScript; every other script type,
        /// including the other MFormConstants names, yields null.
        /// </summary>
        public string GetScript(string scriptType)
        {
            if ("FormInit" == scriptType)
            {
                return InitScript;
            }
            return null;
        }

        [Transient]
        public string UniqueName => this.FormName;

        /// <summary>
        /// Builds the save request. Data holds only fields accepted by CanStoreField that ToData
        /// gives a value, with nulls from unmapped types dropped; TableData comes from ToTableData.
        /// ForceSubmit is always true, and both lists are filled with ToList here, so Screens must
        /// be non-null.
        /// </summary>
        public MStoreFormDataRequest GetStoreFormDataRequest()
        {
            // dependent from where is requested to store and if it is from a 
            // template it should get the two fields
            // - FormObjectId
            // - FormTemplateId = TemplateObjectId
            //
            // or FormIns Object id too if it is not a template.
            //
            var r = new MStoreFormDataRequest
            {
                NewFormContext = this.GetNewFormContext(),

                FormIns = this.IsFromTemplate ? FormFactory.GetFactory(this.Type).GetMFormIns(this) : this.FormInstance,
                DataVersion = this.DataVersion,
                ForceSubmit = true,
                Data = Fields()
                .Where(f => CanStoreField(f))
                .Select(f => ToData(f))
                .Where(d => d != null).ToList(),
                TableData = this.ToTableData(Tables())
            };
            return r;
        }

        /// <summary>
        /// Returns null for non-template forms. For template forms, VersionId is taken from
        /// FinalVersionId, not from VersionId. EntityMap's entries are copied into a new dictionary
        /// so the request does not share the context's map, which means FormContext and its
        /// EntityMap must be non-null.
        /// </summary>
        private MNewFormContext GetNewFormContext()
        {
            if (!this.IsFromTemplate)
            {
                return null;
            }
            return new MNewFormContext
            {
                VersionId = this.FinalVersionId,
                ContextObjectIds = new Dictionary<string, long?>(this.FormContext.EntityMap)
            };
        }

        /// <summary>
        /// Keeps tables whose IsToStore is true, rows accepted by IsToStore(t), and then cells
        /// passing CanStoreColumn. Each kept cell is converted twice with its column's declared
        /// type: DefaultValue becomes Data and SubmitValue becomes Value. DeletedRowIds is always
        /// an empty array, so no deletions are sent. RowsData and each row's Data must be non-null
        /// here.
        /// </summary>
        private List<MFormTableData> ToTableData(IEnumerable<MFormTable> tables)
        {
            return tables.Where(t => t.IsToStore).Select(t => new MFormTableData
            {
                TableName = t.FieldName,
                DeletedRowIds = new long[0],
                RowsData = t.RowsData.Where(d => d.IsToStore(t)).Select(d => new MFormTableRowData()
                {
                    Seq = d.Seq,
                    NewRow = d.NewRow,
                    ReadOnly = d.ReadOnly,
                    DataVersion = d.DataVersion,
                    Favorite = d.Favorite,
                    Data = d.Data.Where(cd => MForm.CanStoreColumn(t, cd)).Select(cd => new MFormColumnData()
                    {
                        ColumnName = cd.ColumnName,
                        Data = this.ToFieldValue(t.Column(cd.ColumnName).Type, cd.DefaultValue),
                        Value = this.ToFieldValue(t.Column(cd.ColumnName).Type, cd.SubmitValue),
                        Valid = cd.Valid
                    }).ToList()
                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// All four conditions must hold; for example, an editable, valid, changed field with
        /// TransientValue set is left out of the request.
        /// </summary>
        public bool CanStoreField(IFormField field)
        {
            // the field can be set by code and so not submuit value
            // we don't want to touch this field
            return field.IsEditable && !field.TransientValue && field.IsDataChanged && field.IsValid;
        }

        /// <summary>
        /// Returns null when ToFieldValue has no mapping for the field's type, and
        /// GetStoreFormDataRequest drops those. Valid is set to true because in this file ToData
        /// only runs on fields that already passed CanStoreField, which requires IsValid.
        /// </summary>
        public MFormFieldData ToData(IFormField field)
        {
            MFormFieldValue fieldValue = ToFieldValue(field.Type, field.SubmitValue);
            if (fieldValue != null)
            {
                return new MFormFieldData()
                {
                    FieldName = field.FieldName,
                    Value = fieldValue,
                    Valid = true
                };
            }
            return null;
        }
        /// <summary>
        /// Picks the value wrapper from the declared type, and the first match wins.
        /// IsAssignableFrom is true when type.Type is the tested type or one of its bases or
        /// interfaces, so order matters. String lists and single strings both have Type string and
        /// only List tells them apart, so the list test must come first. Picture and blob
        /// collections are cast rather than wrapped: a value of another type throws
        /// InvalidCastException, and a null value returns null, which ToData treats as nothing to
        /// store. Unmatched types return null.
        /// </summary>
        public MFormFieldValue ToFieldValue(FormFieldType type, object value)
        {
            if (type.Type.IsAssignableFrom(typeof(bool)))
                return new MFormFieldBooleanValue(value);
            if (type.Type.IsAssignableFrom(typeof(string)) && type.List)
                return new MFormFieldStringsValue(value);
            if (type.Type.IsAssignableFrom(typeof(string)))
                return new MFormFieldStringValue(value);
            if (type.Type.IsAssignableFrom(typeof(DateTime)))
                return new MFormFieldDateValue(value);
            if (type.Type.IsAssignableFrom(typeof(Decimal)))
                return new MFormFieldNumericValue(value);
            if (type.Type.IsAssignableFrom(typeof(MFormFieldPicturesValue)))
                return (MFormFieldPicturesValue)value;
            if (type.Type.IsAssignableFrom(typeof(MFormFieldBlobsValue)))
                return (MFormFieldBlobsValue)value;
            if (type.Type.IsAssignableFrom(typeof(MBlobTo)))
                return new MFormFieldBlobValue()
                {
                    Value = (MBlobTo)value
                };
            return null;
        }

        #region Bean Implementation
        /// <summary>
        /// Returns a fixed class-name string; it is virtual so subclasses can report their own.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MForm";
        }
        private long _Crc;

        public long Crc
        {
            get
            {
                return _Crc;
            }
            set
            {
                SetProperty(ref _Crc, value);
            }
        }

        private string _DataVersion;

        public string DataVersion
        {
            get
            {
                return _DataVersion;
            }
            set
            {
                SetProperty(ref _DataVersion, value);
            }
        }

        private string _Description;

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                SetProperty(ref _Description, value);
            }
        }

        private string _ErrorMessage;

        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                SetProperty(ref _ErrorMessage, value);
            }
        }

        /// <summary>
        /// Sent as the VersionId of the new form context for template forms; the VersionId property
        /// below is not used there.
        /// </summary>
        private long _FinalVersionId;

        public long FinalVersionId
        {
            get
            {
                return _FinalVersionId;
            }
            set
            {
                SetProperty(ref _FinalVersionId, value);
            }
        }

        /// <summary>
        /// GetNewFormContext copies its EntityMap into the new form context.
        /// </summary>
        private MFormContext _FormContext;
        public MFormContext FormContext
        {
            get
            {
                return _FormContext;
            }
            set
            {
                SetProperty(ref _FormContext, value);
            }
        }

        /// <summary>
        /// Sent as FormIns when IsFromTemplate is false.
        /// </summary>
        private MFormIns _FormInstance;

        public MFormIns FormInstance
        {
            get
            {
                return _FormInstance;
            }
            set
            {
                SetProperty(ref _FormInstance, value);
            }
        }

        private string _FormLabel;

        public string FormLabel
        {
            get
            {
                return _FormLabel;
            }
            set
            {
                SetProperty(ref _FormLabel, value);
            }
        }

        private string _FormName;

        public string FormName
        {
            get
            {
                return _FormName;
            }
            set
            {
                SetProperty(ref _FormName, value);
            }
        }

        private int? _FormObjectId;

        [Obsolete]
        public int? FormObjectId
        {
            get
            {
                return _FormObjectId;
            }
            set
            {
                SetProperty(ref _FormObjectId, value);
            }
        }

        private long _FormTemplateId;

        public long FormTemplateId
        {
            get
            {
                return _FormTemplateId;
            }
            set
            {
                SetProperty(ref _FormTemplateId, value);
            }
        }

        /// <summary>
        /// Returned by GetScript for the FormInit script type.
        /// </summary>
        private string _InitScript;

        public string InitScript
        {
            get
            {
                return _InitScript;
            }
            set
            {
                SetProperty(ref _InitScript, value);
            }
        }

        private Dictionary<string, MFormLocalization> _Localizations;

        public Dictionary<string, MFormLocalization> Localizations
        {
            get
            {
                return _Localizations;
            }
            set
            {
                SetProperty(ref _Localizations, value);
            }
        }

        private MMonoFormTemplate _MonoFormTemplate;
        public MMonoFormTemplate MonoFormTemplate
        {
            get
            {
                return _MonoFormTemplate;
            }
            set
            {
                SetProperty(ref _MonoFormTemplate, value);
            }
        }

        private string _ObjectType;

        public string ObjectType
        {
            get
            {
                return _ObjectType;
            }
            set
            {
                SetProperty(ref _ObjectType, value);
            }
        }

        private string _SaveScript;

        public string SaveScript
        {
            get
            {
                return _SaveScript;
            }
            set
            {
                SetProperty(ref _SaveScript, value);
            }
        }

        /// <summary>
        /// The parameterless constructor leaves this null. Indicator and ToString check for null,
        /// while Fields, Tables, Reset, FilterOnlyModified, FilterForSubmit and
        /// GetStoreFormDataRequest need a list.
        /// </summary>
        private List<IFormScreen> _Screens;

        public List<IFormScreen> Screens
        {
            get
            {
                return _Screens;
            }
            set
            {
                SetProperty(ref _Screens, value);
            }
        }

        private int _SequenceNr;

        public int SequenceNr
        {
            get
            {
                return _SequenceNr;
            }
            set
            {
                SetProperty(ref _SequenceNr, value);
            }
        }

        private string _SubType;

        public string SubType
        {
            get
            {
                return _SubType;
            }
            set
            {
                SetProperty(ref _SubType, value);
            }
        }

        /// <summary>
        /// Selects the factory in GetStoreFormDataRequest for template forms and is copied into
        /// GetFormType.
        /// </summary>
        private string _Type;

        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                SetProperty(ref _Type, value);
            }
        }

        private long _VersionId;

        public long VersionId
        {
            get
            {
                return _VersionId;
            }
            set
            {
                SetProperty(ref _VersionId, value);
            }
        }

        /// <summary>
        /// Builds a new FormType from Type and ObjectType on every call.
        /// </summary>
        public FormType GetFormType()
        {
            return new FormType
            {
                Type = this.Type,
                ObjectType = this.ObjectType
            };
        }


        #endregion Bean Implementation

        /// <summary>
        /// Resets each field of every screen and leaves tables and rows as they are. There are no
        /// null checks, so Screens and every Fields list must be set.
        /// </summary>
        internal void Reset()
        {
            foreach (IFormScreen formScreen in this.Screens)
            {
                foreach (IFormField field in formScreen.Fields)
                    field.Reset();
            }
        }

        /// <summary>
        /// Compares by ToString text, so values of different runtime types with the same text count
        /// as equal; for example, the int 5 and the string "5" match. Two nulls are equal.
        /// </summary>
        private bool StringEquals(object o1, object o2)
        {
            string o2str = o2 == null ? null : o2.ToString();
            string o1str = o1 == null ? null : o1.ToString();
            return o1str == o2str;
        }

        /// <summary>
        /// Returns true at the first modified item, screen by screen. With onlySubmitted false, a
        /// field counts when its submit and default text differ, or, for a UIFieldBase, also when
        /// Dirty is set. With onlySubmitted true, the field must also have Changed set. Table rows
        /// count when NewRow is set or when any valid cell's submit and default text differ, the
        /// same in both modes. Any exception is logged, shown to the user, and reported as false.
        /// </summary>
        public bool Modified(bool onlySubmitted = false)
        {
            bool changed = false;

            try
            {
                foreach (IFormScreen screen in this.Screens.OrEmptyIfNull())
                {
                    bool modified_fields = screen.Fields.OrEmptyIfNull().Any(x =>
                    {
                        if (!onlySubmitted)
                        {
                            // in the past it was enough to test x.Changed but x.Changed does not work for fields, which are not supported by UIFieldBase
                            if (x is UIFieldBase fb)
                            {
                                return (fb.Dirty || (!StringEquals(x.SubmitValue, x.DefaultValue)));
                            }
                            else
                            {
                                return !StringEquals(x.SubmitValue, x.DefaultValue);
                            }
                        }
                        else
                            return x.Changed && (!StringEquals(x.SubmitValue, x.DefaultValue));

                    });
                    bool modified_tables = false;

                    if (modified_fields)
                    {
                        return true;
                    }
                    else
                    {
                        // A screen's tables are examined only when none of its fields matched,
                        // since a field match has already returned.
                        foreach (MFormTable table in screen.Tables.OrEmptyIfNull())
                        {
                            modified_tables = table.RowsData.OrEmptyIfNull().Any(x => x.NewRow ||
                            x.Data.OrEmptyIfNull().Any(xx => xx.Valid && (!StringEquals(xx.SubmitValue, xx.DefaultValue))));
                            if (modified_tables)
                            {
                                return true;
                            }
                        }
                    }
                }
                return changed;
            }
            catch (Exception e)
            {
                Logger.error(e.Message);
                // After the error message the method falls through to return false, so a failed
                // check reads as no modification.
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error", new object[0]), MApplication.Translate("ErrorHasOccuredCheckingModifiedForm", "An Error Has Occured Checking Modified Form, Please contact EvviRel", new object[0]), MessageType.Error);
            }

            return false;
        }

        /**
         * Returns a copy of the form without read-only tables.
         */
        public MForm FilterOnlyModified()
        {
            // Read-only tables are removed from the clone's screens, and each Tables list there
            // must be non-null.
            MForm result = Cloner.Clone<MForm>(this);
            foreach (IFormScreen formScreen in result.Screens)
            {
                formScreen.Tables.RemoveAll(x => x.ReadOnly);
            }
            return result;
        }

        /// <summary>
        /// Builds a multi-line text of the form. For each field it writes the name, type, submit
        /// value type and text, and default. For each table it writes each column's name and type,
        /// then, for every cell, its row's NewRow flag and default. Null Screens, Fields or Tables
        /// produce a short marker instead, but a table with null Columns or RowsData throws.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("Form ");
            builder.Append(FormName).Append("\n");
            builder.Append("Screens:");
            if (Screens != null)
            {
                foreach (IFormScreen screen in Screens)
                {
                    builder.Append("\tScreen ").Append(screen.Title);
                    if (screen.Fields != null)
                    {
                        foreach (IFormField field in screen.Fields)
                        {
                            builder.Append("\t\tName: ").Append(StringUtils.StrValue(field.FieldName)).Append("\n");
                            builder.Append("\t\tType: ").Append(StringUtils.StrValue(field.FieldType)).Append("\n");
                            if (field.SubmitValue == null)
                            {
                                builder.Append("\t\tSubmitValue: ").Append("null").Append("\n");
                            }
                            else
                            {
                                builder.Append("\t\tSubmitValueType: ").Append(field.SubmitValue.GetType()).Append("\n");
                                builder.Append("\t\tSubmitValueStr: ").Append(field.SubmitValue.ToString()).Append("\n");
                            }
                            if (field.DefaultValue == null)
                            {
                                builder.Append("\t\tDefaultValue: ").Append("null").Append("\n");
                            }
                            else
                            {
                                builder.Append("\t\tDefaultValue: ").Append(StringUtils.StrValue(field.DefaultValue)).Append("\n");
                            }
                            builder.Append("\t\tDefaultValue: ").Append(StringUtils.StrValue(field.DefaultValue)).Append("\n");
                        }
                    }
                    else
                    {
                        builder.Append("\t\tNo fields");
                    }
                    if (screen.Tables != null)
                    {
                        foreach (MFormTable table in screen.Tables)
                        {
                            foreach (MFormColumn column in table.Columns)
                            {
                                builder.Append("\t\tName: ").Append(StringUtils.StrValue(column.FieldName)).Append("\n");
                                builder.Append("\t\tType: ").Append(StringUtils.StrValue(column.FieldType)).Append("\n");
                            }
                            foreach (MFormTableRowData row in table.RowsData)
                            {
                                foreach (MFormColumnData data in row.Data)
                                {
                                    builder.Append("\t\tNewRow: ").Append(row.NewRow).Append(", DefaultValue: ").Append(StringUtils.StrValue(data.DefaultValue)).Append("\n");
                                }
                            }
                        }
                    }
                    else
                    {
                        builder.Append("\t\tNo tables");
                    }
                }
            }
            else
            {
                builder.Append("\tNo screen");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Trims this form in place and returns the same instance, whereas FilterOnlyModified works
        /// on a clone. Read-only fields and tables are removed first; then every row that is not
        /// NewRow is removed from each remaining table, so a table with one existing row and one
        /// new row keeps only the new one. Every screen's Fields and Tables must be non-null.
        /// </summary>
        public MForm FilterForSubmit()
        {
            foreach (IFormScreen formScreen in Screens)
            {
                formScreen.Fields.RemoveAll(x => x.ReadOnly);
                formScreen.Tables.RemoveAll(x => x.ReadOnly);
                foreach (MFormTable table in formScreen.Tables)
                {
                    table.RowsData.RemoveAll(x => !x.NewRow);
                }
            }
            return this;
        }

        /// <summary>
        /// Column counterpart of CanStoreField: validity and the change test come from the cell,
        /// while editability and TransientValue come from the column definition found by name in t.
        /// For example, a valid, changed cell in a column marked TransientValue is not stored.
        /// </summary>
        internal static bool CanStoreColumn(MFormTable t, MFormColumnData cd)
        {
            return cd.Valid && cd.IsDataChanged && t.Column(cd.ColumnName).IsEditable && !t.Column(cd.ColumnName).TransientValue;
        }
    }
}
