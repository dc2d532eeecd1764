/*
 * Row type for the tbcalendar table, with the calendar item kept as a serialized blob in Value.
 * The MotId and Value setters keep the item's own MotId equal to the row's, whichever of the two
 * is assigned first.
 */
using System;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Calendar;

namespace MOT.Storage
{
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class CalendarStorageEntry
    {
        private MCalendarItem _value;
        private string _motId;
        public const string TableName = "tbcalendar";

        public int Id { get; set; }

        public string MotId
        {
            get => _motId;
            set
            {
                _motId = value;
                if (_value == null) return;
                _value.MotId = _motId;
            }
        }

        public int ServerId { get; set; }

        public int Type { get; set; }

        public DateTime? Begin { get; set; }

        public DateTime? End { get; set; }

        [BlobSerialized]
        public MCalendarItem Value
        {
            get => _value;
            // Assigning an item copies the row's current MotId into it, overwriting the item's own
            // value; null is stored without that step.
            set
            {
                _value = value;
                if (_value == null) return;
                _value.MotId = _motId;
            }
        }
    }
}
