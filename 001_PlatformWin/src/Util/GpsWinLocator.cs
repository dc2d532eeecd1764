/*
 * Adapts the Windows geolocation API to the shared GPSLocator base by turning access results into
 * GpsPermission values, serving one-off fixes and running a continuous listener. Both the single
 * fix and the listener copy a Geocoordinate into the same Position shape and pass it to
 * FirePositionChangedEvent. The only shared state is _geolocatorListener, which StartListener
 * creates and StopListener clears. Both methods are guarded, so repeated calls change nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils.GPS;
using Windows.Devices.Geolocation;

namespace Platform_Win.Util
{
    class GpsWinLocator : GPSLocator
    {
        /// <summary>
        /// Non-null only between StartListener and StopListener.
        /// </summary>
        Geolocator _geolocatorListener;

        /// <summary>
        /// Reports whether a continuous listener is running, not whether the device or OS allows
        /// location.
        /// </summary>
        public override bool IsGeolocationEnabled
        {
            get { return _geolocatorListener != null; }
        }

        protected override async Task<GpsPermission> RequestPermissionAsync()
        {
            var requestResult = await Geolocator.RequestAccessAsync();
            GpsPermission gpsPermission;
            // Allowed maps to Granted, and Denied or Unspecified map to Denied. Any other status
            // throws, so an awaiting caller sees the exception.
            switch ( requestResult )
            {
                case GeolocationAccessStatus.Allowed:
                    gpsPermission = GpsPermission.Granted;
                    break;
				case GeolocationAccessStatus.Denied:
				case GeolocationAccessStatus.Unspecified:
					gpsPermission = GpsPermission.Denied;
                    break;
                default:
                    throw new SwitchExpressionException( requestResult );
            }
            return gpsPermission;
        }

        /// <summary>
        /// Runs as async void, so the caller gets no task, and failures end in a logged warning
        /// rather than an exception. The float accuracy is truncated to whole metres, so 12.7
        /// becomes 12.
        /// </summary>
        protected override async void RequestSinglePositionUpdate( float accuracy, CancellationToken ct, bool mandatory )
        {
            var geolocator = new Geolocator()
            {
                DesiredAccuracyInMeters = ( (uint)accuracy ),
            };

			// Access is checked again for each request, and a fix is attempted only when the
			// status is Allowed. Otherwise no event is raised.
			var s = await Geolocator.RequestAccessAsync();

			if ( s != GeolocationAccessStatus.Allowed )
			{
				Log.Logger.warn( "No access to GPS position" );
				return;
			}
			
			Geocoordinate coordinates;
			try
			{
				// Any failure from GetGeopositionAsync is logged and swallowed, so listeners get
				// no event for this request.
				coordinates = ( await geolocator.GetGeopositionAsync() ).Coordinate;
			}
			catch ( Exception e )
			{
				Log.Logger.warn( "Unable to get GPS position: " + e.Message );
				return;
			}

			// A missing altitude becomes -1 and a missing heading or speed becomes 0, so consumers
			// cannot tell a zero reading from an absent one.
			FirePositionChangedEvent( this, new( new Position
			{
				Accuracy = coordinates.Accuracy,
				Altitude = coordinates.Altitude ?? -1,
				AltitudeAccuracy = coordinates.Accuracy,
				Heading = ( coordinates.Heading ?? 0.0d ),
				Latitude = coordinates.Latitude,
				Longitude = coordinates.Longitude,
				Speed = coordinates.Speed ?? 0.0d,
				Timestamp = coordinates.Timestamp.LocalDateTime,
			} ) );
        }

        /// <summary>
        /// Does nothing if a listener already exists, so the first call's interval and threshold
        /// stay in force until StopListener. minTime is seconds converted to milliseconds (5
        /// becomes 5000), and minDistance is truncated to whole metres (2.9 becomes 2).
        /// </summary>
        protected override void StartListener( int minTime, double minDistance )
        {
            if ( _geolocatorListener != null )
                return;

            _geolocatorListener = new Geolocator
            {
                ReportInterval = (uint)TimeSpan.FromSeconds( minTime ).TotalMilliseconds,
                MovementThreshold = ( (uint)minDistance ),
            };

            // Attaching a PositionChanged handler is what starts Geolocator tracking; no separate
            // start call is made.
            _geolocatorListener.PositionChanged += OnPositionChanged;
        }

        protected override void StopListener()
        {
            if ( _geolocatorListener == null )
                return;
           
            // Unsubscribing before dropping the reference stops tracking and keeps the old
            // Geolocator from calling back into this locator.
            _geolocatorListener.PositionChanged -= OnPositionChanged;
            _geolocatorListener = null;
        }

        /// <summary>
        /// Uses the same field mapping as RequestSinglePositionUpdate, but converts the local
        /// timestamp to DateTimeOffset explicitly.
        /// </summary>
        void OnPositionChanged( Geolocator sender, PositionChangedEventArgs args )
        {
            var coordinates = args.Position.Coordinate;
            var eventArgs = new PositionEventArgs( new Position
            {
                Accuracy = coordinates.Accuracy,
                Altitude = (coordinates.Altitude ?? -1),
                AltitudeAccuracy = coordinates.Accuracy,
                Heading = ( coordinates.Heading ?? 0.0d ),
                Latitude = coordinates.Latitude,
                Longitude = coordinates.Longitude,
                Speed = coordinates.Speed ?? 0.0d,
                Timestamp = (DateTimeOffset)coordinates.Timestamp.LocalDateTime,
            } );
			
            FirePositionChangedEvent( this, eventArgs );
        }
    }
}
