using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Lov
{
    /// <summary>
    /// A list of values under its key, e.g. the custom values of a task.
    /// </summary>
    public class MLOVGroup : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.lov.MLOVGroup";
        }

        private string _Key;

        public string Key
        {
            get => _Key;
            set => SetProperty(ref _Key, value);
        }

        private List<MLOVEntry> _LovEntries;

        public List<MLOVEntry> LovEntries
        {
            get => _LovEntries;
            set => SetProperty(ref _LovEntries, value);
        }
    }
}
