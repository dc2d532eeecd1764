using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;

namespace MOT.Communication.Datatypes.Calendar
{
    /// <summary>
    /// An entry of the resource calendar. Id is the server id and Cid the class id of the entry's kind
    /// (task work, absence request, ...); MotId is the device's id, "-1" until the device gives one.
    /// </summary>
    public class MCalendarItem : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.calendar.MCalendarItem";
        }

        private int _Id = -1;

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        /// <summary>
        /// The kind of the entry, as stored in the calendar table's type column.
        /// </summary>
        [Transient]
        public int Type => Cid;

        private int _Cid;

        public int Cid
        {
            get => _Cid;
            set => SetProperty(ref _Cid, value);
        }

        private string _MotId = "-1";

        public string MotId
        {
            get => _MotId;
            set => SetProperty(ref _MotId, value);
        }

        private DateTime? _Begin;

        public DateTime? Begin
        {
            get => _Begin;
            set => SetProperty(ref _Begin, value);
        }

        private DateTime? _End;

        public DateTime? End
        {
            get => _End;
            set => SetProperty(ref _End, value);
        }
    }
}
