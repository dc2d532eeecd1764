/*
 * Holds the five parts of a postal address and joins them into one line of text, which
 * GeoLocation.GeoLocationPreThread passes on for geocoding.
 */
using System;
namespace EvviRel.AppBase.Utils.GeoLocalization
{

    public class GeoAddress
    {
        private String _street;
        private String _civNr;
        private String _city;
        private String _zipCode;
        private String _country;

        public String street
        {
            set { _street = value; }
            get { return _street; }
        }
        public String civNr
        {
            set { _civNr = value; }
            get { return _civNr; }
        }
        public String city
        {
            set { _city = value; }
            get { return _city; }
        }
        public String zipCode
        {
            set { _zipCode = value; }
            get { return _zipCode; }
        }
        public String country
        {
            set { _country = value; }
            get { return _country; }
        }

        public GeoAddress()
        {
        }

        public GeoAddress(string street, string civNr, string city, string zipCode, string country)
        {
            this.street = street;
            this.civNr = civNr;
            this.city = city;
            this.zipCode = zipCode;
            this.country = country;
        }

        /// <summary>
        /// The order is street, civic number, city, zip code, country, separated by single spaces.
        /// string.Join treats null parts as empty, so street "Main St" and city "Rome" with the
        /// rest null give "Main St  Rome  ", with doubled and trailing spaces.
        /// </summary>
        public String AddressComposer()
        {
            string[] sAddress = new string[] { this.street, this.civNr, this.city, this.zipCode, this.country };
            return string.Join(" ", sAddress);
        }
    }
}
