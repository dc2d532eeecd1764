/*
 * Converts between addresses and coordinates through a GeoProvider, and can run the forward lookup
 * as an event that hands its result and a caller's id to a callback. The provider choice is
 * stored, yet the base GeoLoc and GPSReverseGeoLoc create a GoogleGeoProvider whatever it is set
 * to.
 */
using System;

namespace EvviRel.AppBase.Utils.GeoLocalization
{
    public class GeoLocation
    {
        public GeoLocation(GPSProviderName provider)
        {
            // An undefined value is ignored and provider stays at its default, GPSInternal; for
            // example (GPSProviderName)9 is not stored.
            if (Enum.IsDefined(typeof(GPSProviderName), provider))
                this.provider = provider;
        }

        public enum GPSProviderName
        {
            GPSInternal,
            GPSGoogle,
            GPSOpenstreet,
            GPSYahoo,
            GPSMicrosoft
        }

        private GPSProviderName _provider;

        public GPSProviderName provider
        {
            set { _provider = value; }
            get { return _provider; }
        }

        public void GeoLocationPreThread(GeoAddress objAddress, int id, Action <int, GeoCoords> onPostGeoLocationEventHandler)
        {
            string address = objAddress.AddressComposer();
            MEventHandler myThreadEvent = new MEventHandler();
            myThreadEvent.OnEventBackground += delegate (MEvent myEvent, EventResult asyncResult)
            {
                // Calls GeoLoc on MApplication.Instance.GeoLocation, not on this object, so an
                // override on that instance decides the result.
                return EventResult.OK(MApplication.Instance.GeoLocation.GeoLoc(address));
            };
            myThreadEvent.OnEventPost += delegate (MEvent myEvent, EventResult finalResult)
            {
                // The as cast yields null if the result value is not a GeoCoords, and the callback
                // then receives the id with null.
                GeoCoords objGeoLoc = finalResult.ResultValue as GeoCoords;
                onPostGeoLocationEventHandler(id, objGeoLoc);
            };
            MApplication.Instance.Platform.ExecuteEvent(myThreadEvent, null);
        }

        public virtual GeoCoords GeoLoc(String a)
        {
            return new GeoLocationAPI.GoogleGeoProvider().LatLng(a);
        }

        public virtual GeoAddress GPSReverseGeoLoc(double lat, double lng)
        {
            GeoCoords objGeoCoords = new GeoCoords(lat, lng);
            return new GeoLocationAPI.GoogleGeoProvider().addressFromLatLng(objGeoCoords);
        }
    }

    public abstract class GeoProvider
    {
        public abstract GeoCoords LatLng(String address);
        public abstract GeoAddress addressFromLatLng(GeoCoords coords);
    }

}
