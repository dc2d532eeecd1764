/*
 * Carries one alarm location as a bindable IBean. Every setter goes through SetProperty, so views
 * bound to it are notified, and getJavaEntityClassName gives the Java class name the bean is
 * paired with.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Resource;

namespace MOT.Communication.Datatypes.Alarming
{
    /// <summary>
    /// A location that alarms can be raised for, with its addresses; OrderSequence orders the list and
    /// Preferred marks the resource's preferred locations.
    /// </summary>
    public class MAlarmLocation : BindableBase, IBean
    {
        /// <summary>
        /// Returns a fixed, fully qualified Java class name, so renaming or moving the Java class
        /// means editing this string.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.alarming.MAlarmLocation";
        }

        private int _Id;

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        private string _Name;

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        private bool _Preferred;

        public bool Preferred
        {
            get => _Preferred;
            set => SetProperty(ref _Preferred, value);
        }

        private int _OrderSequence;

        /// <summary>
        /// This field only holds a number. The list is not sorted here, and nothing in the class
        /// keeps values unique.
        /// </summary>
        public int OrderSequence
        {
            get => _OrderSequence;
            set => SetProperty(ref _OrderSequence, value);
        }

        /// <summary>
        /// The list object itself is held. Adding to or removing from it raises no notification,
        /// and only assigning a new list does.
        /// </summary>
        private List<MLocationAddressInfo> _Addresses;

        public List<MLocationAddressInfo> Addresses
        {
            get => _Addresses;
            set => SetProperty(ref _Addresses, value);
        }
    }
}
