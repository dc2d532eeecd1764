/*
 * A bindable IBean pairing a table name with its column results. Both setters notify through
 * SetProperty.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form.Store
{
    /// <summary>
    /// The stored values of a table of a form, one result a column.
    /// </summary>
    public class MStoreFormDataTableResponse : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MStoreFormDataTableResponse";
        }

        private string _Name;

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        /// <summary>
        /// Null until assigned. Each element is one column's MStoreFormDataFieldResponse, and
        /// changes made inside the list raise no notification.
        /// </summary>
        private List<MStoreFormDataFieldResponse> _Columns;

        public List<MStoreFormDataFieldResponse> Columns
        {
            get => _Columns;
            set => SetProperty(ref _Columns, value);
        }
    }
}
