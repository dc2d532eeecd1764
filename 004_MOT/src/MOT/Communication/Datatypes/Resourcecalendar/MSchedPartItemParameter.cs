/*
 * Holds one named parameter of a scheduler partition item as three strings: name, type and value,
 * each stored through SetProperty. The value stays text whatever Type holds, and nothing here
 * converts or checks it.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
    public class MSchedPartItemParameter : BindableBase, IBean
    {
        private string _Name;

        private string _Type;

        private string _Value;

        public string Name { get { return _Name; } set { SetProperty(ref _Name, value); } }

        public string Type { get { return _Type; } set { SetProperty(ref _Type, value); } }

        public string Value { get { return _Value; } set { SetProperty(ref _Value, value); } }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MSchedPartItemParameter";
        }
    }
}
