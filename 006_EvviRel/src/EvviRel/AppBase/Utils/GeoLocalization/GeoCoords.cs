/*
 * Mutable latitude and longitude pair; the parameterless constructor leaves both at 0.0, the value
 * GoogleGeoProvider.LatLng returns for any address.
 */
namespace EvviRel.AppBase.Utils.GeoLocalization
{
    public class GeoCoords
    {
        private double _latitude;
        private double _longitude;

        public double latitude
        {
            set { _latitude = value; }
            get { return _latitude; }
        }
        public double longitude
        {
            set { _longitude = value; }
            get { return _longitude; }
        }

        public GeoCoords()
        {
        }

        public GeoCoords(double lat, double lng)
        {
            this.latitude = lat;
            this.longitude = lng;
        }
    }
}
