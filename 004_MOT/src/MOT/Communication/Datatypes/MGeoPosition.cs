/*
 * Holds one GPS fix as a bean: latitude, longitude, accuracy in metres and an optional timestamp.
 * It is either filled property by property after the parameterless constructor, or copied in one
 * step from a Position.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Utils.GPS;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// A GPS position sent with status changes and calendar actions.
    /// </summary>
    public class MGeoPosition : BindableBase, IBean
    {
        public MGeoPosition()
        {
        }

        public MGeoPosition(Position pos)
        {
            _Latitude = pos.Latitude;
            _Longitude = pos.Longitude;
            _Accuracy = pos.Accuracy;
            // The time is taken as LocalDateTime, so the stored value is in device-local time. An
            // instance made with the parameterless constructor keeps Timestamp null until it is
            // set.
            _Timestamp = pos.Timestamp.LocalDateTime;
        }

        public override string ToString()
        {
            // For example, 47.5, 8.7 and 12 with no timestamp give "47.5/8.7 (+-12m, )", because a
            // null Timestamp prints as empty; the numbers are formatted in the current culture.
            return $"{Latitude}/{Longitude} (+-{Accuracy}m, {Timestamp})";
        }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MGeoPosition";
        }

        private double _Latitude;

        public double Latitude
        {
            get => _Latitude;
            set => SetProperty(ref _Latitude, value);
        }

        private double _Longitude;

        public double Longitude
        {
            get => _Longitude;
            set => SetProperty(ref _Longitude, value);
        }

        private double _Accuracy;

        public double Accuracy
        {
            get => _Accuracy;
            set => SetProperty(ref _Accuracy, value);
        }

        private DateTime? _Timestamp;

        public DateTime? Timestamp
        {
            get => _Timestamp;
            set => SetProperty(ref _Timestamp, value);
        }
    }
}
