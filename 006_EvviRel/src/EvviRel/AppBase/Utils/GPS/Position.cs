using System;

namespace EvviRel.AppBase.Utils.GPS
{
	/// <summary>
	/// One location fix: coordinates in degrees, altitude in metres, accuracies in metres (radius),
	/// heading in degrees, speed in metres per second, and when it was taken.
	/// </summary>
	public class Position
	{
		private const double EarthRadiusMeters = 6371000;

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public double Altitude { get; set; }

		public double Accuracy { get; set; }

		public double AltitudeAccuracy { get; set; }

		public double Heading { get; set; }

		public double Speed { get; set; }

		public DateTimeOffset Timestamp { get; set; }

		/// <summary>
		/// Great-circle distance to other, in metres (haversine).
		/// </summary>
		public double DistanceTo(Position other)
		{
			var lat1 = ToRadians(Latitude);
			var lat2 = ToRadians(other.Latitude);
			var dLat = lat2 - lat1;
			var dLon = ToRadians(other.Longitude - Longitude);
			var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
			        + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return 2 * EarthRadiusMeters * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		}

		private static double ToRadians(double degrees)
		{
			return degrees * Math.PI / 180;
		}

		public override string ToString()
		{
			return $"Lat:{Latitude} Lon:{Longitude} Acc:{Accuracy} at {Timestamp}";
		}
	}

	public class PositionEventArgs : EventArgs
	{
		public PositionEventArgs(Position position)
		{
			Position = position;
		}

		public Position Position { get; private set; }
	}

	public class PositionErrorEventArgs : EventArgs
	{
		public PositionErrorEventArgs(GeolocationError error)
		{
			Error = error;
		}

		public GeolocationError Error { get; private set; }

		public override string ToString()
		{
			return "GPS error: " + Error;
		}
	}

	/// <summary>
	/// Raised when the locator starts or stops listening.
	/// </summary>
	public class PositionStatusEventArgs : EventArgs
	{
		public PositionStatusEventArgs(bool isListening)
		{
			IsListening = isListening;
		}

		public bool IsListening { get; private set; }
	}
}
