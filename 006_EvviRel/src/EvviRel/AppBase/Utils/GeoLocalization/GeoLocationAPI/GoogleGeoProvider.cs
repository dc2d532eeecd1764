/*
 * Implements GeoProvider: LatLng ignores the address and returns coordinates 0.0, 0.0, and
 * addressFromLatLng returns a GeoAddress whose parts are all null. The nested classes follow the
 * nesting status, results, geometry, location, lat, lng of a geocoding response, so a response of
 * that shape can be mapped onto GeoResponse.
 */
using System;

namespace EvviRel.AppBase.Utils.GeoLocalization.GeoLocationAPI
{

    public sealed class GoogleGeoProvider : GeoProvider
    {
        public override GeoCoords LatLng(String address)
        {
            GeoCoords objGeoCoords = new GeoCoords();
            return objGeoCoords;
        }

        public override GeoAddress addressFromLatLng(GeoCoords coords)
        {
            return new GeoAddress();
        }

        public class GoogleGeoLocation
        {
            private double _lat;
            private double _lng;

            public double Lat
            {
                set { _lat = value; }
                get { return _lat; }
            }
            public double Lng
            {
                set { _lng = value; }
                get { return _lng; }
            }
        }

        public class GeoGeometry
        {
            private GoogleGeoLocation _location;

            public GoogleGeoLocation Location
            {
                set { _location = value; }
                get { return _location; }
            }
        }

        public class GeoResult
        {
            private GeoGeometry _geometry;

            public GeoGeometry Geometry
            {
                set { _geometry = value; }
                get { return _geometry; }
            }
        }

        /// <summary>
        /// Status and Results are set independently. Each GeoResult reaches a Lat and Lng pair
        /// through Geometry and then Location, and any of these stays null until it is set.
        /// </summary>
        public class GeoResponse
        {
            private String _status;
            private GeoResult[] _results;

            public String Status
            {
                set { _status = value; }
                get { return _status; }
            }
            public GeoResult[] Results
            {
                set { _results = value; }
                get { return _results; }
            }
        }
    }
}
