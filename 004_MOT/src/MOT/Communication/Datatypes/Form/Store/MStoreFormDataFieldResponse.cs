using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form.Value;

namespace MOT.Communication.Datatypes.Form.Store
{
    /// <summary>
    /// The stored value of one form field as the server returns it. For a column of a table, RowValues
    /// holds the value of each row.
    /// </summary>
    public class MStoreFormDataFieldResponse : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MStoreFormDataFieldResponse";
        }

        private string _Name;

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        private MFormFieldValue _Value;

        public MFormFieldValue Value
        {
            get => _Value;
            set => SetProperty(ref _Value, value);
        }

        private List<MFormFieldValue> _RowValues;

        public List<MFormFieldValue> RowValues
        {
            get => _RowValues;
            set => SetProperty(ref _RowValues, value);
        }

        /// <summary>
        /// The result of this column for the table row at index; its Value is null when the server
        /// returned no value for that row.
        /// </summary>
        public MStoreFormDataFieldResponse ResultForTableField(int index)
        {
            return new MStoreFormDataFieldResponse
            {
                Name = Name,
                Value = RowValues != null && index >= 0 && index < RowValues.Count ? RowValues[index] : null
            };
        }
    }
}
