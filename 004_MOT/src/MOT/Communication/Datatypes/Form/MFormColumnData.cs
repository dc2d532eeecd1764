/*
 * Holds one table cell: the column it belongs to, its raw default and submitted values, typed
 * values built from them, and a validity flag. IsDataChanged compares the raw values and is
 * excluded from JSON.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form.Value;
using Newtonsoft.Json;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormColumnData : BindableBase, IBean
    {
        #region Bean Implementation
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormColumnData";
        }
        private string _ColumnName;

        public string ColumnName
        {
            get
            {
                return _ColumnName;
            }
            set
            {
                SetProperty(ref _ColumnName, value);
            }
        }

        private MFormFieldValue _Data;

        public MFormFieldValue Data
        {
            get
            {
                return _Data;
            }
            set
            {
                SetProperty(ref _Data, value);
            }
        }

        /// <summary>
        /// Raw value the cell started with; MForm.ToTableData converts it into Data using the
        /// column's declared type.
        /// </summary>
        private object _DefaultValue;

        public object DefaultValue
        {
            get
            {
                return _DefaultValue;
            }
            set
            {
                SetProperty(ref _DefaultValue, value);
            }
        }

        /// <summary>
        /// Raw edited value; MForm.ToTableData converts it into Value using the same column type.
        /// </summary>
        private object _SubmitValue;

        public object SubmitValue
        {
            get
            {
                return _SubmitValue;
            }
            set
            {
                SetProperty(ref _SubmitValue, value);
            }
        }

        /// <summary>
        /// Must be true for MForm.CanStoreColumn to store the cell and for MForm.Modified to count
        /// its difference.
        /// </summary>
        private bool _Valid;

        public bool Valid
        {
            get
            {
                return _Valid;
            }
            set
            {
                SetProperty(ref _Valid, value);
            }
        }

        private MFormFieldValue _Value;

        public MFormFieldValue Value
        {
            get
            {
                return _Value;
            }
            set
            {
                SetProperty(ref _Value, value);
            }
        }

        private bool _ValueChanged;

        public bool ValueChanged
        {
            get
            {
                return _ValueChanged;
            }
            set
            {
                SetProperty(ref _ValueChanged, value);
            }
        }

        #endregion Bean Implementation

        [JsonIgnore]
        [Transient]
        public bool IsDataChanged
        {
            get
            {
                // Uses the static object.Equals, so two nulls mean unchanged, and a boxed int 5
                // against a boxed long 5 counts as changed because the types differ.
                // MForm.Modified compares by text instead, so an int 5 against the string "5" is
                // changed here but not there.
                return !Equals(SubmitValue, DefaultValue);
            }
        }
    }
}
