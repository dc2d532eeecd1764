using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form.Value
{
    /// <summary>
    /// An attachment referred to by a blob field of a form: its id and hid on the server and its name.
    /// Deleted marks it for removal when the form is stored.
    /// </summary>
    public class MAttachTo : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MAttachTo";
        }

        private long _Id;

        public long Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        private string _Hid;

        public string Hid
        {
            get => _Hid;
            set => SetProperty(ref _Hid, value);
        }

        private string _Name;

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        private bool _Deleted;

        public bool Deleted
        {
            get => _Deleted;
            set => SetProperty(ref _Deleted, value);
        }

        private string _AttTypeName;

        public string AttTypeName
        {
            get => _AttTypeName;
            set => SetProperty(ref _AttTypeName, value);
        }
    }
}
