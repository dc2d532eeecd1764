// Stand-in for Windows.Devices.Geolocation (the Windows location device, not available here).
// This machine has no location device: access is denied, no position is ever reported, and a
// position request fails.
using System;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Devices.Geolocation
{
    public enum GeolocationAccessStatus
    {
        Unspecified = 0,
        Allowed = 1,
        Denied = 2
    }

    public class Geocoordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
        public double? Altitude { get; set; }
        public double? Heading { get; set; }
        public double? Speed { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class Geoposition
    {
        public Geocoordinate Coordinate { get; set; }
    }

    public class PositionChangedEventArgs
    {
        public Geoposition Position { get; set; }
    }

    public class Geolocator
    {
        public uint? DesiredAccuracyInMeters { get; set; }
        public uint ReportInterval { get; set; }
        public double MovementThreshold { get; set; }

        /// <summary>Raised for each new position; the absent device raises none.</summary>
        public event Windows.Foundation.TypedEventHandler<Geolocator, PositionChangedEventArgs> PositionChanged;

        public static Task<GeolocationAccessStatus> RequestAccessAsync()
        {
            return Task.FromResult(GeolocationAccessStatus.Denied);
        }

        public Task<Geoposition> GetGeopositionAsync()
        {
            var tcs = new TaskCompletionSource<Geoposition>();
            tcs.SetException(new InvalidOperationException("No location device"));
            return tcs.Task;
        }
    }
}
