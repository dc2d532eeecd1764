using System;
using System.Collections.Generic;
using System.Linq;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using EvviRel.AppBase.Utils.GPS;

namespace EvviRel.PlatformAndroid.Utilities.GPS
{
	/// <summary>
	/// Listens to every location provider at once for GPSAndroidLocator. A fix is passed on when
	/// it is the first one, more accurate than the last, or the last is older than the time period;
	/// when every provider is switched off an Unauthorized error is raised if positions are
	/// mandatory, PositionUnavailable otherwise.
	/// </summary>
	public class PositionTracker : Java.Lang.Object, ILocationListener
	{
		private readonly LocationManager manager;
		private readonly HashSet<string> activeProviders;
		private TimeSpan timePeriod;
		private Location lastLocation;

		public event EventHandler<PositionEventArgs> PositionChanged;
		public event EventHandler<PositionErrorEventArgs> PositionError;

		public bool Mandatory { get; set; }

		public PositionTracker(LocationManager manager, TimeSpan timePeriod, string[] providers)
		{
			this.manager = manager;
			this.timePeriod = timePeriod;
			activeProviders = new HashSet<string>(providers.Where(manager.IsProviderEnabled));
		}

		/// <summary>Sets the time period after which a less accurate fix replaces the last one.</summary>
		public void SetTimePeriod(TimeSpan timePeriod)
		{
			this.timePeriod = timePeriod;
		}

		public void OnLocationChanged(Location location)
		{
			if (location.Provider != null)
				activeProviders.Add(location.Provider);
			if (!IsBetter(location))
				return;
			lastLocation = location;
			PositionChanged?.Invoke(this, new PositionEventArgs(ToPosition(location)));
		}

		private bool IsBetter(Location location)
		{
			if (lastLocation == null)
				return true;
			if (TimeSpan.FromMilliseconds(location.Time - lastLocation.Time) > timePeriod)
				return true;
			return location.HasAccuracy && (!lastLocation.HasAccuracy || location.Accuracy <= lastLocation.Accuracy);
		}

		public void OnProviderDisabled(string provider)
		{
			activeProviders.Remove(provider);
			if (activeProviders.Count == 0)
				PositionError?.Invoke(this, new PositionErrorEventArgs(Mandatory ? GeolocationError.Unauthorized : GeolocationError.PositionUnavailable));
		}

		public void OnProviderEnabled(string provider)
		{
			activeProviders.Add(provider);
		}

		public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
		{
			if (status == Availability.Available)
				OnProviderEnabled(provider);
			else if (status == Availability.OutOfService)
				OnProviderDisabled(provider);
		}

		internal static Position ToPosition(Location location)
		{
			var position = new Position
			{
				Latitude = location.Latitude,
				Longitude = location.Longitude,
				Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(location.Time)
			};
			if (location.HasAccuracy)
				position.Accuracy = location.Accuracy;
			if (location.HasAltitude)
				position.Altitude = location.Altitude;
			if (location.HasBearing)
				position.Heading = location.Bearing;
			if (location.HasSpeed)
				position.Speed = location.Speed;
			return position;
		}
	}

	/// <summary>
	/// Waits for one fix from the enabled providers: the first one at least as accurate as asked,
	/// else, when the request is cancelled, the best one seen (null when there was none).
	/// </summary>
	public class GeolocationSingleListener : Java.Lang.Object, ILocationListener
	{
		private readonly LocationManager manager;
		private readonly object gate = new object();
		private float accuracy;
		private Location best;
		private Action<Position> callback;
		private readonly Action onFinished;

		public GeolocationSingleListener(LocationManager manager, Action onFinished)
		{
			this.manager = manager;
			this.onFinished = onFinished;
		}

		public void Start(System.Threading.CancellationToken ct, float accuracy, Action<Position> callback)
		{
			this.accuracy = accuracy;
			this.callback = callback;
			var providers = manager.GetProviders(true);
			if (providers.Count == 0)
			{
				Finish(null);
				return;
			}
			foreach (var provider in providers)
				manager.RequestLocationUpdates(provider, 0, 0, this, Looper.MainLooper);
			ct.Register(() => Finish(best));
		}

		private void Finish(Location location)
		{
			Action<Position> cb;
			lock (gate)
			{
				cb = callback;
				callback = null;
			}
			if (cb == null)
				return;
			manager.RemoveUpdates(this);
			cb(location == null ? null : PositionTracker.ToPosition(location));
			onFinished?.Invoke();
		}

		public void OnLocationChanged(Location location)
		{
			lock (gate)
			{
				if (best == null || (location.HasAccuracy && location.Accuracy < best.Accuracy))
					best = location;
			}
			if (location.HasAccuracy && location.Accuracy <= accuracy)
				Finish(location);
		}

		public void OnProviderDisabled(string provider)
		{
		}

		public void OnProviderEnabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
		{
		}
	}
}
