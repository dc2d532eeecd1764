/*
 * Holds one position of a resource calendar as a bindable bean. It stores an address split into
 * street, two house-number parts, zip code, city and sub-city, plus optional coordinates, a start
 * and end time, and the id of the calendar it belongs to. Every property stores through
 * SetProperty, and no value is derived or checked.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
    public class MResourceCalendarPosition : BindableBase, IBean
    {
        private string _City;

        private DateTime? _EndTime;

        private string _FullStreet;

        private string _HouseNum;

        private string _HouseNum2;

        /// <summary>
        /// Latitude and longitude are nullable doubles, so a position may carry an address without
        /// coordinates, and no range is enforced on either.
        /// </summary>
        private double? _Latitude;

        private double? _Longitude;

        /// <summary>
        /// Non-nullable, so an unset calendar id reads as 0.
        /// </summary>
        private int _ResourceCalendarId;

        private DateTime? _StartTime;

        private string _SubCityName;

        private string _Zipcode;

        public string City { get { return _City; } set { SetProperty(ref _City, value); } }

        public DateTime? EndTime { get { return _EndTime; } set { SetProperty(ref _EndTime, value); } }

        public string FullStreet { get { return _FullStreet; } set { SetProperty(ref _FullStreet, value); } }

        public string HouseNum { get { return _HouseNum; } set { SetProperty(ref _HouseNum, value); } }

        public string HouseNum2 { get { return _HouseNum2; } set { SetProperty(ref _HouseNum2, value); } }

        public double? Latitude { get { return _Latitude; } set { SetProperty(ref _Latitude, value); } }

        public double? Longitude { get { return _Longitude; } set { SetProperty(ref _Longitude, value); } }

        public int ResourceCalendarId { get { return _ResourceCalendarId; } set { SetProperty(ref _ResourceCalendarId, value); } }

        public DateTime? StartTime { get { return _StartTime; } set { SetProperty(ref _StartTime, value); } }

        public string SubCityName { get { return _SubCityName; } set { SetProperty(ref _SubCityName, value); } }

        public string Zipcode { get { return _Zipcode; } set { SetProperty(ref _Zipcode, value); } }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MResourceCalendarPosition";
        }
    }
}
