/*
 * Carries an instrument's id with two independent flags, CanReserve and CanReturn, each written
 * through SetProperty of the base class. Both flags default to false, so a new instance reports
 * neither action as possible until they are set.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// An instrument (measuring or test device) that a resource can reserve and return.
    /// </summary>
    public class MInstrument : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MInstrument";
        }

        /// <summary>
        /// Zero until set; the type itself does not check that an id was given.
        /// </summary>
        private long _InstrumentId;

        public long InstrumentId
        {
            get => _InstrumentId;
            set => SetProperty(ref _InstrumentId, value);
        }

        private bool _CanReserve;

        public bool CanReserve
        {
            get => _CanReserve;
            set => SetProperty(ref _CanReserve, value);
        }

        private bool _CanReturn;

        public bool CanReturn
        {
            get => _CanReturn;
            set => SetProperty(ref _CanReturn, value);
        }
    }
}
